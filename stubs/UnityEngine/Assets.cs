// Engine stand-in: blank assets (Texture, Texture2D, Material, Shader, AudioClip, Mesh, Font,
// ScriptableObject); they hold plain values and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Texture : Object
    {
        internal int m_width = 4;
        internal int m_height = 4;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get { return 1; } }

        Color[] Pixels
        {
            get
            {
                if (m_pixels == null || m_pixels.Length != m_width * m_height) m_pixels = new Color[Math.Max(0, m_width * m_height)];
                return m_pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return Color.clear;
            return Pixels[y * m_width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            Pixels[y * m_width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_width = width; m_height = height; m_pixels = null; return true; }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return new byte[0]; }

        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
    }

    public class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name ?? string.Empty;
            return s;
        }

        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 3000; } }
        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();

        internal Material() { shader = Shader.Find(string.Empty); }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? string.Empty : shader.name;
        }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, Texture> kv in source.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, float> kv in source.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Color> kv in source.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Vector4> kv in source.m_vectors) m_vectors[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return m_floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetVector(string propertyName, Vector4 vector) { m_vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { Vector4 v; return m_vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public bool HasProperty(string propertyName)
        {
            return m_textures.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName) || m_colors.ContainsKey(propertyName) || m_vectors.ContainsKey(propertyName);
        }
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
        public void SetTextureScale(string propertyName, Vector2 scale) { }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (KeyValuePair<string, Texture> kv in mat.m_textures) m_textures[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, float> kv in mat.m_floats) m_floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Color> kv in mat.m_colors) m_colors[kv.Key] = kv.Value;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get { return 0; } }
        public int channels { get { return 2; } }
        public int frequency { get { return 44100; } }
        public bool isReadyToPlay { get { return true; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
