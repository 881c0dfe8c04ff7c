// Stand-in for the Unity engine: PlayerPrefs, Debug, SystemInfo, WWW and the inspector attributes. Not the engine; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Kept in PlayerPrefs.txt in Application.persistentDataPath, one key, type and value a line,
    /// tab-separated; loaded on first use and written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        internal static void EngineReset()
        {
            values = null;
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath ?? string.Empty, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = Load();
                return values;
            }
        }

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
                return loaded;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = parts[0];
                int i;
                float f;
                if (parts[1] == "int" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    loaded[key] = i;
                else if (parts[1] == "float" && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    loaded[key] = f;
            }
            return loaded;
        }

        private static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : "float";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
                text.Append(pair.Key).Append('\t').Append(type).Append('\t').Append(value).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, text.ToString(), new UTF8Encoding(false));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity writes prefs to disk on PlayerPrefs.Save or when the application quits, but
            // here each Set rewrites the whole file at once.
            Save();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message != null ? message.ToString() : "Null");
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
    }

    /// <summary>
    /// A real GET started at construction, on a fresh HttpClient with a 10 s timeout.
    /// </summary>
    public class WWW
    {
        private volatile bool done;
        private string m_Text = string.Empty;
        private string m_Error;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        private async Task Fetch(string url)
        {
            string body = string.Empty;
            string failure = null;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                            body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        else
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                body = string.Empty;
            }
            m_Text = failure == null ? body : string.Empty;
            m_Error = failure;
            done = true;
        }

        public bool isDone { get { return done; } }
        public string text { get { return done ? m_Text : string.Empty; } }
        public string error { get { return done ? m_Error : null; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
