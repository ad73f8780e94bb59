// Plain stand-in for the Unity engine (Application, PlayerPrefs, Debug), not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_DIR, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                // Unity picks a fixed folder for each platform; this stub uses the GAME_DATA_DIR
                // environment variable or a folder under the user's home instead, and creates it
                // on every read.
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teamgame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath => AppContext.BaseDirectory;
        /// <summary>
        /// This is always LinuxPlayer and isEditor is always false, whatever the process actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static event Action<string, string, LogType> logMessageReceived;
        /// <summary>
        /// The stack-trace argument is always an empty string here, where Unity passes the trace.
        /// </summary>
        internal static void Logged(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        /// <summary>Ends the host's loop after the frame, with OnApplicationQuit sent to every behaviour.</summary>
        public static void Quit() { Debug.Log("[Application] Quit"); PlayerLoop.Shutdown(); }
        /// <summary>
        /// This only logs the address, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the log goes; the host prints it, a test may collect it.</summary>
        public static Action<LogType, string> Sink = (type, text) => Console.WriteLine((type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ") + text);
        static void Write(LogType type, object message) { var text = message?.ToString() ?? "Null"; Sink?.Invoke(type, text); Application.Logged(text, type); }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e?.ToString());
        public static bool isDebugBuild => true;
    }

    /// <summary>Real PlayerPrefs, kept in a file (prefs.txt) under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        /// <summary>
        /// Every set or delete rewrites the file at once. Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
    }
}
