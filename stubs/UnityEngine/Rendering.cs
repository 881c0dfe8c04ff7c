// Stand-in for the Unity engine: shaders, materials, textures, renderers, cameras, GL and Graphics; pixels are kept, nothing is drawn. Not the engine; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        RGBA32,
        RGB24
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        Default
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit,
        Forward,
        DeferredLighting
    }

    public class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name)
        {
            // Any name gives a new shader in this stub, whereas Unity's Shader.Find returns null
            // for a shader it cannot find.
            return new Shader { name = name };
        }
    }

    /// <summary>
    /// Named colour, float and texture tables; a colour never set reads white.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        // The shader is named after the first quoted string of the source, e.g. Shader "Lines/Colored Blended" {...}.
        public Material(string shaderSource)
        {
            string shaderName = string.Empty;
            int open = shaderSource != null ? shaderSource.IndexOf('"') : -1;
            int close = open >= 0 ? shaderSource.IndexOf('"', open + 1) : -1;
            if (close > open)
                shaderName = shaderSource.Substring(open + 1, close - open - 1);
            shader = Shader.Find(shaderName);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float f;
            return floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            textures[propertyName] = value;
        }

        public Vector2 GetTextureScale(string propertyName)
        {
            Vector2 v;
            return scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 value)
        {
            offsets[propertyName] = value;
        }

        public bool SetPass(int pass)
        {
            // Nothing is activated and the answer is always true; in Unity SetPass readies that
            // shader pass for the GL drawing that follows.
            return true;
        }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;

        protected Texture() { }

        public int width { get; protected set; }
        public int height { get; protected set; }

        // Pixels are RGBA bytes, bottom row first, as the engine keeps them.
        internal static void Put(byte[] pixels, int index, Color c)
        {
            pixels[index] = ToByte(c.r);
            pixels[index + 1] = ToByte(c.g);
            pixels[index + 2] = ToByte(c.b);
            pixels[index + 3] = ToByte(c.a);
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round((f < 0f ? 0f : f > 1f ? 1f : f) * 255f);
        }
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            // Format and mipmap are ignored: every texture keeps four bytes a pixel, even RGB24,
            // which Unity stores in three, and no mip levels exist.
            pixels = new byte[width * height * 4];
        }

        /// <summary>
        /// Copies the source rectangle of RenderTexture.active to (destX, destY); without an active or
        /// written render texture the rectangle reads transparent black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            byte[] from = rt != null ? rt.pixels : null;
            int sx0 = (int)source.x;
            int sy0 = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                int sy = sy0 + j;
                int dy = destY + j;
                if (dy < 0 || dy >= height)
                    continue;
                for (int i = 0; i < w; i++)
                {
                    int sx = sx0 + i;
                    int dx = destX + i;
                    if (dx < 0 || dx >= width)
                        continue;
                    int d = (dy * width + dx) * 4;
                    bool inside = from != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                    if (inside)
                        Buffer.BlockCopy(from, (sy * rt.width + sx) * 4, pixels, d, 4);
                    else
                        Array.Clear(pixels, d, 4);
                }
            }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            // PNG rows run top-down, the texture's bottom-up.
            int stride = width * 4;
            byte[] flipped = new byte[pixels.Length];
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(pixels, y * stride, flipped, (height - 1 - y) * stride, stride);
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(flipped, width, height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Its pixel memory is allocated only when something first writes to it; until then it reads
    /// transparent black.
    /// </summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public bool useMipMap;

        [NonSerialized] internal byte[] pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create()
        {
            return true;
        }

        internal byte[] WritablePixels()
        {
            if (pixels == null)
                pixels = new byte[width * height * 4];
            return pixels;
        }

        internal void Fill(Color c)
        {
            byte[] p = WritablePixels();
            if (p.Length == 0)
                return;
            Put(p, 0, c);
            for (int filled = 4; filled < p.Length; filled *= 2)
                Buffer.BlockCopy(p, 0, p, filled, Math.Min(filled, p.Length - filled));
        }

        // Nearest-pixel copy of the whole of source over the whole of this.
        internal void CopyFrom(RenderTexture source)
        {
            if (source.pixels == null)
            {
                if (pixels != null)
                    Array.Clear(pixels, 0, pixels.Length);
                return;
            }
            byte[] p = WritablePixels();
            if (source.width == width && source.height == height)
            {
                Buffer.BlockCopy(source.pixels, 0, p, 0, p.Length);
                return;
            }
            for (int y = 0; y < height; y++)
            {
                int sy = y * source.height / height;
                for (int x = 0; x < width; x++)
                {
                    int sx = x * source.width / width;
                    Buffer.BlockCopy(source.pixels, (sy * source.width + sx) * 4, p, (y * width + x) * 4, 4);
                }
            }
        }
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are dropped, so the sprite refers to nothing, unlike
            // Unity's sprite, which keeps them.
            return new Sprite();
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                    m_Mesh = new Mesh();
                return m_Mesh;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;

        // A one-unit sprite around the object, scaled as the object is.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            // A negative index is ignored and a too-large one grows the array, whereas Unity
            // reports an out-of-range index against positionCount and sets nothing.
            if (index < 0)
                return;
            if (index >= positions.Length)
                Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
    }

    /// <summary>
    /// Remembers where its object has been over the last <c>time</c> seconds; a negative time clears that.
    /// </summary>
    public class TrailRenderer : Renderer
    {
        private struct Point
        {
            public Vector3 position;
            public float time;
        }

        private float m_Time = 5f;
        [NonSerialized] private List<Point> points = new List<Point>();

        public float time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
                if (value < 0f)
                    points.Clear();
            }
        }

        internal override void OnEngineFrame()
        {
            if (m_Time < 0f)
            {
                points.Clear();
                return;
            }
            float now = Time.time;
            points.Add(new Point { position = transform.position, time = now });
            int old = 0;
            while (old < points.Count && now - points[old].time > m_Time)
                old++;
            if (old > 0)
                points.RemoveRange(0, old);
        }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.position, Vector3.zero);
                foreach (Point p in points)
                    b.Encapsulate(p.position);
                return b;
            }
        }
    }

    /// <summary>
    /// Plays for <c>duration</c> seconds from Play, then counts as stopped.
    /// </summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;

        [NonSerialized] private bool played;
        [NonSerialized] private float startTime;

        public bool isStopped { get { return !played || Time.time - startTime >= duration; } }

        public void Play(bool withChildren = true)
        {
            played = true;
            startTime = Time.time;
            if (!withChildren)
                return;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
            {
                if (child != this)
                    child.Play(false);
            }
        }
    }

    /// <summary>
    /// No animation is played.
    /// </summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic;
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public int cullingMask = -1;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public float depth;

        /// <summary>
        /// Always based on the screen size, while Unity uses the target texture's size when the
        /// camera renders into one.
        /// </summary>
        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }

        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            orthographic = other.orthographic;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            targetTexture = other.targetTexture;
            rect = other.rect;
            cullingMask = other.cullingMask;
            renderingPath = other.renderingPath;
            depth = other.depth;
        }

        // Only the clear is done: SolidColor and Skybox fill the target texture with the background colour.
        public void Render()
        {
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
                targetTexture.Fill(backgroundColor);
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
            // The replacement shader and tag are ignored, so this only clears like Render.
            Render();
        }
    }

    /// <summary>
    /// Immediate-mode drawing: the vertices of the last Begin/End batch are kept, nothing is drawn.
    /// </summary>
    public static class GL
    {
        public const int QUADS = 7;

        internal static List<Vector3> lastBatch = new List<Vector3>();
        private static List<Vector3> batch = new List<Vector3>();

        public static void Begin(int mode)
        {
            // The mode is ignored, so every batch is kept as plain vertices whatever primitive was
            // asked for.
            batch.Clear();
        }

        public static void End()
        {
            List<Vector3> done = batch;
            batch = lastBatch;
            lastBatch = done;
        }

        public static void Vertex(Vector3 v)
        {
            batch.Add(v);
        }

        /// <summary>
        /// Colours are dropped, and the matrix calls below keep no stack, unlike Unity's GL.
        /// </summary>
        public static void Color(Color c)
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }
    }

    public static class Graphics
    {
        // Copies source over dest (nothing to draw the material with); the material's _MainTex is set to source.
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            if (mat != null)
                mat.SetTexture("_MainTex", source);
            if (source != null && dest != null)
                dest.CopyFrom(source);
        }
    }
}
