using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from a reset engine and game, a fresh data folder and a seeded Random, with the
    /// scene the example builds.
    /// </summary>
    public abstract class Game : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "orb-tests-" + Guid.NewGuid().ToString("N"));

        protected Game()
        {
            // The remote ads flag is asked of a closed local port unless a test serves it: no outside address is called.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
            Restart();
        }

        /// <summary>
        /// The static fields of the game and the plug-ins as they are at process start, before any test runs.
        /// </summary>
        private static readonly List<(FieldInfo, object)> initialStatics = Snapshot();

        private static List<(FieldInfo, object)> Snapshot()
        {
            List<(FieldInfo, object)> fields = new List<(FieldInfo, object)>();
            HashSet<Type> seen = new HashSet<Type>();
            foreach (Assembly assembly in new[] { typeof(LevelManager).Assembly, typeof(PluginHost).Assembly })
            {
                foreach (Type type in assembly.GetTypes())
                {
                    for (Type t = type; t != null && t.Assembly == assembly && !t.ContainsGenericParameters && seen.Add(t); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (!f.IsLiteral && !f.IsInitOnly)
                                fields.Add((f, f.GetValue(null)));
                        }
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// A new start of the program on the same data folder: the game's and plug-ins' static state is
        /// set back as at process start, with fresh copies of its collections.
        /// </summary>
        protected void Restart()
        {
            foreach ((FieldInfo field, object value) in initialStatics)
            {
                object fresh = value;
                if (value is Array)
                    fresh = ((Array)value).Clone();
                else if (value is IEnumerable && value.GetType().IsGenericType)
                    fresh = Activator.CreateInstance(value.GetType(), value);
                field.SetValue(null, fresh);
            }
            Scene.Load(DataPath, 1);
        }

        public void Dispose()
        {
            Assert.Empty(EngineHost.Errors);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }

        protected static void Frames(int count)
        {
            Program.Frames(count);
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after max frames.
        /// </summary>
        protected static void FramesUntil(Func<bool> condition, int max = 3000)
        {
            for (int i = 0; i < max && !condition(); i++)
                Frames(1);
            Assert.True(condition(), "condition not met within " + max + " frames");
        }

        protected static void Tap()
        {
            EngineHost.SetTouch(true);
            Frames(2);
            EngineHost.SetTouch(false);
            Frames(2);
        }

        protected static GrappleMoon Moon { get { return LevelManager.Instance.moon; } }

        protected static MenuBase Screen(UIMenus menu)
        {
            return UIStateManager.GetMenu(menu);
        }

        /// <summary>
        /// Waits for the screen to be open, then presses its button.
        /// </summary>
        protected static void Click(string method)
        {
            FramesUntil(() => Screen(UIStateManager.CurrentMenu).State == ScreenState.Open);
            Assert.True(Program.Click(method), method);
        }

        /// <summary>
        /// From load: the main menu is open and StartLevel pressed; the tutorial is passed and the orb is
        /// flying above 40.
        /// </summary>
        protected void Play()
        {
            Click("StartLevel");
            FramesUntil(() => UIStateManager.CurrentMenu == UIMenus.GameScreen && !UIStateManager.Transitioning);
            if (PlayerPrefs.GetInt("tutorial", 0) == 0)
            {
                FramesUntil(() => Moon.Paused);
                Frames(40);
                Tap();
                FramesUntil(() => !Moon.Paused);
                Frames(20);
            }
        }
    }
}
