// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, PlayerPrefs, Resources and
// SceneManager, with the enums they use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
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
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    // A fixed frame of 1/30 s; nothing scales time.
    public static class Time
    {
        private const float Step = 1f / 30f;
        private static int s_frameCount;

        public static float deltaTime { get { return Step; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float time { get { return s_frameCount * Step; } }
        public static float unscaledTime { get { return s_frameCount * Step; } }
        /// <summary>
        /// Counts fixed frame steps, like time, unlike Unity, where it is the real time elapsed
        /// since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_frameCount * Step; } }
        public static int frameCount { get { return s_frameCount; } }

        internal static void Advance()
        {
            s_frameCount++;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        // Set by the host (screen pixels).
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pending);
            s_pending.Clear();
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 720 by 1280 pixels here, whereas Unity reports the current screen
        /// or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This is WindowsPlayer whatever machine runs the code, whereas Unity reports the platform
        /// the game is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

        // From GAME_LANGUAGE (an enum name); English when unset or unknown.
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage lang;
                string value = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out lang) && !int.TryParse(value, out _))
                    return lang;
                return SystemLanguage.English;
            }
        }

        // GAME_DATA_DIR, or "save" under the current directory; created on use.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL to standard output, whereas Unity hands it to the system to
            // open.
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null)
                return;
            foreach (LogCallback h in handler.GetInvocationList())
            {
                try
                {
                    h(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[Exception] in logMessageReceived: " + e);
                }
            }
        }
    }

    // Printed to stderr, one line each, and raised through Application.logMessageReceived.
    public static class Debug
    {
        /// <summary>
        /// Always false here, whereas Unity returns true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            // Printed without the frames of the reflection call that ran the script.
            var sb = new StringBuilder();
            foreach (string line in exception.ToString().Split('\n'))
            {
                if (line.Contains("System.Reflection.") || line.Contains("InvokeStub_") || line.Contains("UnityEngine.EngineHost."))
                    continue;
                sb.Append(sb.Length == 0 ? "" : "\n").Append(line.TrimEnd('\r'));
            }
            Console.Error.WriteLine("[Exception] " + sb);
            Application.RaiseLog(exception.Message, exception.ToString(), LogType.Exception);
        }

        /// <summary>
        /// Draws nothing here, whereas Unity draws the ray in the Editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text.Replace("\r", "").Replace("\n", " | "));
            Application.RaiseLog(text, "", type);
        }
    }

    // A string store kept in a text file (key TAB value per line, escaped) under persistentDataPath.
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";
        private static Dictionary<string, string> s_values;
        private static string s_path;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_values == null || s_path != path)
                {
                    s_path = path;
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return s_values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            // Each change is written to the file at once, whereas Unity holds PlayerPrefs changes
            // in memory until PlayerPrefs.Save or until the application quits.
            Write();
        }

        private static void Write()
        {
            var sb = new StringBuilder();
            foreach (var pair in s_values)
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            string tmp = s_path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, s_path, true);
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }

    // Loads from the "Resources" folder beside the program: TextAsset from a text file, Sprite from a .png.
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string baseDir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Path.Combine(baseDir, path.Replace('/', Path.DirectorySeparatorChar));
            string key = typeof(T).Name + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached))
                return (T)cached;

            Object result = null;
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in TextExtensions)
                {
                    if (File.Exists(file + ext))
                    {
                        result = new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
                        break;
                    }
                }
            }
            if (result == null && typeof(T).IsAssignableFrom(typeof(Sprite)) && File.Exists(file + ".png"))
                result = new Sprite(Path.GetFileName(path));
            if (result == null)
                return null;
            s_cache[key] = result;
            return (T)result;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scenes the game can load are not in this project.
        public static void LoadScene(string sceneName)
        {
            System.Console.WriteLine("LoadScene " + sceneName + " (not in this project)");
        }
    }
}

namespace UnityEngine.UI
{
}

namespace UnityEngine.UI.Extensions
{
}
