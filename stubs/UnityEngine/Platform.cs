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
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Unknown = 42,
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
            set
            {
                s_persistentDataPath = value;
                PlayerPrefs.ResetCache();
            }
        }

        public static void SetPersistentDataPath(string path) { persistentDataPath = path; }

        public static string streamingAssetsPath
        {
            get { return s_streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { s_streamingAssetsPath = value; }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int loadedLevel { get { return 0; } }
        public static string loadedLevelName { get { return "Main"; } }

        public static void Quit() { PlayerLoop.QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_logCallback = handler; }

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

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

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

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save()
        {
            if (s_values != null) Write();
        }

        internal static void ResetCache() { s_values = null; }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3,
    }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 240f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        static string s_id;

        public static string deviceModel { get { return "StandIn Android Device"; } }
        public static string deviceName { get { return "standin"; } }
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (KOT49H)"; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static string graphicsDeviceName { get { return "StandIn GPU"; } }
        public static string processorType { get { return "ARMv7"; } }
        public static int processorCount { get { return 4; } }

        // Stable per machine and user.
        public static string deviceUniqueIdentifier
        {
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

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    // No real input: keys are down only when the host says so (for the next frame), no touches.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static int s_keysFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey { get { return KeysLive() && s_keysDown.Count > 0; } }
        public static bool anyKeyDown { get { return anyKey; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static string inputString { get { return string.Empty; } }
        public static bool imeIsSelected { get { return false; } }

        // The host presses a key: GetKeyDown is true for it during the next frame.
        public static void PressKey(KeyCode key)
        {
            if (!KeysLive()) s_keysDown.Clear();
            s_keysDown.Add(key);
            s_keysFrame = Time.frameCount + 1;
        }

        static bool KeysLive() { return s_keysFrame >= Time.frameCount; }

        public static bool GetKeyDown(KeyCode key) { return KeysLive() && s_keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException("No touches"); }

        internal static void ResetState()
        {
            s_keysDown.Clear();
            s_keysFrame = -1;
            touchCount = 0;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
        public static long spaceFree { get { return maximumAvailableDiskSpace; } }
        public static long spaceOccupied { get { return 0; } }
        public static bool CleanCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool MarkAsUsed(string url, int version) { return true; }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return new RaycastHit[0]; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }
}
