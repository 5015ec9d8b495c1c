// Stand-in for Unity's runtime services: Time, Screen, Application, Debug, PlayerPrefs, Resources, WWW, SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // Simulated: each Engine.Frame is 1/30 s.
    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static double timeD;
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get { return Step; } }
        /// <summary>
        /// No timeScale exists here, so this equals deltaTime; in Unity the two differ once
        /// Time.timeScale is changed.
        /// </summary>
        public static float unscaledDeltaTime { get { return Step; } }
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; timeD = frameCount * (double)Step; }
        internal static void Clear() { frameCount = 0; timeD = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed, where Unity reports the actual window or device resolution;
        /// Camera's screen mapping uses them.
        /// </summary>
        public static int width { get { return 768; } }
        public static int height { get { return 1136; } }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        // UNITY_PLATFORM (a RuntimePlatform name), Android by default.
        public static RuntimePlatform platform
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android; }
        }
        public static bool isEditor { get { return false; } }
        // PERSISTENT_DATA_PATH, or a folder under the user's local application data.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityGame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) { Engine.Print("open url: " + url); }
        /// <summary>
        /// Only prints; Unity's player would exit here.
        /// </summary>
        public static void Quit() { Engine.Print("quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("log: " + message); }
        /// <summary>
        /// Warnings and errors print with the same "log:" prefix as plain logs, unlike Unity's
        /// separate log types.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
    }

    // Kept in prefs.txt under Application.persistentDataPath ("key<TAB>i|f|s<TAB>value", escaped); read lazily, written on each change and on Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        internal static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (var line in System.IO.File.ReadAllLines(File))
                    {
                        var f = line.Split('\t');
                        if (f.Length != 3) continue;
                        string k = Unescape(f[0]), v = Unescape(f[2]);
                        var inv = CultureInfo.InvariantCulture;
                        if (f[1] == "i" && int.TryParse(v, NumberStyles.Integer, inv, out int i)) data[k] = i;
                        else if (f[1] == "f" && float.TryParse(v, NumberStyles.Float, inv, out float x)) data[k] = x;
                        else if (f[1] == "s") data[k] = v;
                    }
                return data;
            }
        }
        internal static void Drop() { data = null; }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        public static void Save()
        {
            var lines = Data.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => Escape(p.Key) + "\t"
                + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + Escape(p.Value is float fl ? fl.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            System.IO.File.WriteAllLines(File, lines);
        }

        /// <summary>
        /// Every Set rewrites the whole file at once; Unity holds changes in memory until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0); }
        public static float GetFloat(string key, float defaultValue) { return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
    }

    // A registered prefab's template (the same object each time, not in the scene), else a blank asset named after the path.
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance;
            var prefab = Engine.Template(path);
            if (prefab != null)
            {
                if (t.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(t)) return prefab.GetComponent(t);
            }
            if (cache.TryGetValue((path, t), out var o) && o != null) return o;
            // Unity returns null for a path with no asset; here Assets.Placeholder supplies one,
            // so a missing resource is null only if Placeholder gives null.
            o = Assets.Placeholder(t, path);
            if (o != null) cache[(path, t)] = o;
            return o;
        }
    }

    // Reads the file at once (file:// URL or a plain path); a missing file sets error.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }
        public WWW(string url)
        {
            this.url = url;
            string p = url ?? "";
            if (p.StartsWith("file://")) p = Uri.UnescapeDataString(p.Substring(7));
            if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
            // Reading is synchronous and local: a web URL is read as a file path rather than
            // downloaded as Unity does, and isDone is true at once.
            try { bytes = System.IO.File.ReadAllBytes(p); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                bytes = new byte[0];
                error = "Cannot open " + url + ": " + (e is FileNotFoundException || e is DirectoryNotFoundException ? "not found" : e.Message);
            }
        }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        // A new Texture2D holding the bytes each time, as Unity.
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (bytes.Length > 0) t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    // The swap happens at the end of the frame: objects not kept by DontDestroyOnLoad are destroyed, the layout is built and woken.
    public static class SceneManager
    {
        internal static string active = "";
        public static Scene GetActiveScene() { return new Scene { name = active }; }
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
