// Engine stand-in: Application, Debug, PlayerPrefs (JSON file), Screen, SystemInfo, Input,
// Caching and Physics, with plain Android-like values.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert and Exception; this stub defines only these three values.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_persistentDataPath;
        static string s_streamingAssetsPath;
        internal static LogCallback s_logCallback;

        // Where PlayerPrefs and the game's files live; the host and tests set their own folder.
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                    s_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin", "persistent");
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            // Settable in this stub, and setting it drops the PlayerPrefs cache so prefs reload
            // from the new folder; Unity's persistentDataPath is read-only.
            set
            {
                s_persistentDataPath = value;
                PlayerPrefs.ResetCache();
            }
        }

        public static string streamingAssetsPath
        {
            get { return s_streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { s_streamingAssetsPath = value; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { PlayerLoop.QuitRequested = true; }

        /// <summary>
        /// Only logs the URL here; Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

        internal static void ResetState()
        {
            s_logCallback = null;
            targetFrameRate = -1;
        }
    }

    public static class Debug
    {
        // The host may turn the console echo off and read messages through RegisterLogCallback.
        public static bool writeToConsole = true;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        static readonly object s_lock = new object();

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (writeToConsole)
            {
                lock (s_lock)
                {
                    if (type == LogType.Log) Console.WriteLine(text);
                    else Console.Error.WriteLine((type == LogType.Warning ? "[warning] " : "[error] ") + text);
                }
            }
            Application.LogCallback cb = Application.s_logCallback;
            if (cb != null)
            {
                string stack = type == LogType.Log || type == LogType.Warning ? string.Empty : new StackTrace(2, false).ToString();
                try { cb(text, stack, type); }
                catch (Exception e) { Console.Error.WriteLine("[log callback] " + e); }
            }
        }
    }

    // PlayerPrefs in a JSON file (PlayerPrefs.json) under Application.persistentDataPath, loaded on
    // first use and written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null) Load();
                return s_values;
            }
        }

        static void Load()
        {
            s_values = new Dictionary<string, object>();
            string file = FilePath;
            if (!File.Exists(file)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement e = p.Value;
                        string t = e.GetProperty("t").GetString();
                        JsonElement v = e.GetProperty("v");
                        if (t == "i") s_values[p.Name] = v.GetInt32();
                        else if (t == "f") s_values[p.Name] = v.GetSingle();
                        else s_values[p.Name] = v.GetString();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + ex.Message);
            }
        }

        static void Write()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (KeyValuePair<string, object> kv in s_values)
                        {
                            w.WriteStartObject(kv.Key);
                            if (kv.Value is int) { w.WriteString("t", "i"); w.WriteNumber("v", (int)kv.Value); }
                            else if (kv.Value is float) { w.WriteString("t", "f"); w.WriteNumber("v", (float)kv.Value); }
                            else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    File.WriteAllBytes(FilePath, ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("PlayerPrefs: cannot write: " + ex.Message);
            }
        }

        /// <summary>
        /// Every change rewrites the whole file at once; Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void Save()
        {
            if (s_values != null) Write();
        }

        internal static void ResetCache() { s_values = null; }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    /// <summary>
    /// Fixed, settable values; Unity's width, height and dpi are read-only and come from the
    /// device.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 240f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        static string s_id;

        public static string deviceModel { get { return "StandIn Android Device"; } }
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (KOT49H)"; } }

        // Stable per machine and user.
        public static string deviceUniqueIdentifier
        {
            // Hashed from the machine and user names here; Unity gives an identifier of the device
            // itself.
            get
            {
                if (s_id == null)
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in h) sb.Append(b.ToString("x2"));
                        s_id = sb.ToString();
                    }
                }
                return s_id;
            }
        }
    }

    // No real input: no key is down, no touches.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Settable here, unlike Unity's read-only touchCount, and it stays 0 unless set.
        /// </summary>
        public static int touchCount { get; set; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        internal static void ResetState()
        {
            touchCount = 0;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        /// <summary>
        /// Returns true without deleting anything; Unity's CleanCache removes cached downloads.
        /// </summary>
        public static bool CleanCache() { return true; }
        /// <summary>
        /// Always false, so no bundle ever counts as cached.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool MarkAsUsed(string url, int version) { return true; }
    }

    public static class Physics
    {
        // A ray from the UI camera runs along z: it hits the enabled box colliders of active objects
        // whose box (around the object's world position, scaled as it is) holds the ray's x and y.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            // Ignores the ray's direction and length and checks only BoxColliders; Unity casts
            // along the ray against every collider type.
            var hits = new List<RaycastHit>();
            foreach (Object o in Engine.FindObjects(typeof(BoxCollider), false))
            {
                var box = (BoxCollider)o;
                Vector3 center = box.transform.TransformPoint(box.center);
                Vector3 size = Vector3.Scale(box.transform.lossyScale, box.size);
                if (box.enabled && Math.Abs(ray.origin.x - center.x) <= Math.Abs(size.x) / 2f && Math.Abs(ray.origin.y - center.y) <= Math.Abs(size.y) / 2f)
                    hits.Add(new RaycastHit { collider = box });
            }
            return hits.ToArray();
        }
        // A ray along z from origin crosses those of them whose box reaches the ray's run within distance.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
        {
            float end = origin.z + direction.normalized.z * distance;
            return Array.FindAll(RaycastAll(new Ray(origin, direction)), hit =>
            {
                var box = (BoxCollider)hit.collider;
                float z = box.transform.TransformPoint(box.center).z, half = Math.Abs(box.transform.lossyScale.z * box.size.z) / 2f;
                return z + half >= Math.Min(origin.z, end) && z - half <= Math.Max(origin.z, end);
            });
        }
    }

    /// <summary>
    /// Carries only the collider; Unity's RaycastHit also gives point, normal and distance.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }
}
