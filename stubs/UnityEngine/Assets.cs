// Engine stand-in: blank assets (Texture, Texture2D, Material, Shader, AudioClip,
// ScriptableObject); they hold plain values and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width = 4;
        internal int m_height = 4;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }
    }

    public class Shader : Object
    {
        internal Shader() { }

        /// <summary>
        /// Always returns a new Shader with the given name. Unity's Shader.Find gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name ?? string.Empty;
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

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
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object and calls no Awake or OnEnable, which Unity's CreateInstance
        /// does call.
        /// </summary>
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
