// Engine stand-in: Resources (text files under the Resources folder, prefabs built from the game's
// classes, blank textures and clips), TextAsset and a blank AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        static string s_root;
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        // The Resources folder (default: "Resources" next to the program).
        public static string root
        {
            get { return s_root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_root = value; s_cache.Clear(); }
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // (1) a file named path (any extension) -> TextAsset; (2) a texture path or type -> a blank
        // Texture2D; "sound/..." or AudioClip -> a blank clip; (3) otherwise a prefab GameObject
        // built from the class the path names (PrefabBuilder), cached per path. "Config/..." and
        // TextAsset requests with no file give null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            Type want = systemTypeInstance == typeof(Object) ? null : systemTypeInstance;
            string key = path + "|" + (want == null ? "" : want.FullName);
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;

            Object result = null;
            string file = FindFile(path);
            if (file != null && (want == null || want.IsAssignableFrom(typeof(TextAsset))))
            {
                result = TextAsset.FromFile(file, PrefabBuilder.LastPart(path));
            }
            else if (want != null && typeof(TextAsset).IsAssignableFrom(want))
            {
                result = null;
            }
            else if (want == null && path.StartsWith("Config/", StringComparison.Ordinal))
            {
                result = null;
            }
            else if (want != null && typeof(Texture).IsAssignableFrom(want) || want == null && IsTexturePath(path))
            {
                result = new Texture2D(4, 4) { name = PrefabBuilder.LastPart(path) };
            }
            else if (want != null && typeof(AudioClip).IsAssignableFrom(want) || want == null && path.StartsWith("sound/", StringComparison.OrdinalIgnoreCase))
            {
                result = new AudioClip { name = PrefabBuilder.LastPart(path) };
            }
            else if (want == null || want.IsAssignableFrom(typeof(GameObject)))
            {
                result = PrefabBuilder.BuildAsset(PrefabBuilder.LastPart(path), PrefabBuilder.TypeForPath(path));
            }
            else if (typeof(Component).IsAssignableFrom(want))
            {
                GameObject go = PrefabBuilder.BuildAsset(PrefabBuilder.LastPart(path), PrefabBuilder.TypeForPath(path));
                result = go.GetComponent(want);
            }
            if (result != null) s_cache[key] = result;
            return result;
        }

        static bool IsTexturePath(string path)
        {
            return path.StartsWith("Common/Image/", StringComparison.Ordinal)
                || path.StartsWith("Common/Textures/", StringComparison.Ordinal)
                || path.StartsWith("Mask/", StringComparison.Ordinal)
                || path.Contains("/Textures/") || path.Contains("/Texture/");
        }

        /// <summary>
        /// Reads loose files from disk under root; Unity loads from assets built into the player.
        /// </summary>
        static string FindFile(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar)) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string exact = Path.Combine(dir, name);
            string found = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) != name) continue;
                if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
                found = f;
                break;
            }
            if (found == null && File.Exists(exact)) found = exact;
            return found;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), true)) list.Add((T)o);
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Returns at once and frees nothing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { s_cache.Clear(); }
    }

    public class TextAsset : Object
    {
        string m_text;
        byte[] m_bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_text = text ?? string.Empty;
        }

        internal static TextAsset FromFile(string file, string name)
        {
            TextAsset t = new TextAsset();
            t.m_bytes = File.ReadAllBytes(file);
            t.m_text = null;
            t.name = name;
            return t;
        }

        public string text
        {
            get
            {
                if (m_text == null)
                {
                    byte[] b = m_bytes;
                    int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                    m_text = Encoding.UTF8.GetString(b, skip, b.Length - skip);
                }
                return m_text;
            }
        }

        public override string ToString() { return text; }
    }

    // A blank bundle: named objects are blank placeholders; LoadAll lists a piece's root only.
    public class AssetBundle : Object
    {
        internal string m_url = string.Empty;
        Object m_mainAsset;
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        internal AssetBundle() { }

        internal AssetBundle(string url)
        {
            m_url = url ?? string.Empty;
            string last = m_url;
            int q = last.IndexOf('?');
            if (q >= 0) last = last.Substring(0, q);
            last = PrefabBuilder.LastPart(last);
            int dot = last.IndexOf('.');
            name = dot > 0 ? last.Substring(0, dot) : last;
        }

        // A clip for sound bundles, else a blank texture.
        public Object mainAsset
        {
            get
            {
                if (m_mainAsset == null)
                {
                    string u = m_url.ToLowerInvariant();
                    if (u.Contains("sound") || u.Contains("/bgm") || u.Contains("/se/"))
                        m_mainAsset = new AudioClip { name = name };
                    else
                        m_mainAsset = new Texture2D(4, 4) { name = name };
                }
                return m_mainAsset;
            }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(GameObject));
        }

        /// <summary>
        /// Any name gives a new blank object of the type; Unity's AssetBundle.Load returns null for
        /// a name the bundle does not hold.
        /// </summary>
        public Object Load(string name, Type type)
        {
            if (type == null) type = typeof(GameObject);
            string key = name + "|" + type.FullName;
            Object o;
            if (m_loaded.TryGetValue(key, out o) && o != null) return o;
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject go = new GameObject(name, true);
                go.m_built = true;
                o = go;
            }
            else if (typeof(Texture).IsAssignableFrom(type)) o = new Texture2D(4, 4) { name = name };
            else if (typeof(AudioClip).IsAssignableFrom(type)) o = new AudioClip { name = name };
            else if (typeof(TextAsset).IsAssignableFrom(type)) o = new TextAsset { name = name };
            else if (typeof(Material).IsAssignableFrom(type)) o = new Material((Shader)null) { name = name };
            else o = null;
            if (o != null) m_loaded[key] = o;
            return o;
        }

        // A piece bundle (unit/unit_N, monster/monster_N) holds its SpriteStudio animation root,
        // named as the piece (the file name without its CRC), a monster also its field runner
        // (monster_N_r_ssa); other bundles list nothing.
        public Object[] LoadAll()
        {
            Match m = Regex.Match(m_url, @"/(?:unit|monster)/((?:unit|monster)_\d+)_\d+\.");
            if (!m.Success) return new Object[0];
            var roots = new List<Object>();
            foreach (string n in m.Groups[1].Value.StartsWith("monster") ? new[] { m.Groups[1].Value, m.Groups[1].Value + "_r_ssa" } : new[] { m.Groups[1].Value })
            {
                GameObject root = (GameObject)Load(n, typeof(GameObject));
                root.GetComponent<Script_SpriteStudio_PartsRoot>();
                roots.Add(root);
            }
            return roots.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_loaded.Values) Engine.DestroyNow(o);
                m_loaded.Clear();
            }
        }
    }
}
