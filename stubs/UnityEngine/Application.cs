// Stand-in for the Unity engine (UnityEngine.Application, PlayerPrefs, Screen, SleepTimeout, Network):
// the app's folders, quitting (a flag the player loop reads), preferences kept in a file, a fixed
// 1920x1080 screen and this machine's address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        static string BaseDir => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>The game data folder: env UNITY_DATAPATH, else "Data" beside the program.</summary>
        public static string dataPath =>
            (Environment.GetEnvironmentVariable("UNITY_DATAPATH") ?? Path.Combine(BaseDir, "Data")).Replace('\\', '/');

        /// <summary>Where the app keeps its own files: "PersistentData" beside the program.</summary>
        public static string persistentDataPath => Path.Combine(BaseDir, "PersistentData").Replace('\\', '/');

        /// <summary>Set by Quit(); the player loop ends when it sees it (PlayerLoop.Reset clears it).</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() => QuitRequested = true;

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    /// <summary>
    /// Preferences in a text file (env UNITY_PLAYERPREFS, else PlayerPrefs.txt in
    /// Application.persistentDataPath), read on first use and written on each change and on Save.
    /// A line is "type TAB key TAB value" (type s, i or f), with \, TAB and line breaks escaped.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, KeyValuePair<char, string>> values;

        static string FilePath =>
            Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        /// <summary>PlayerLoop.Reset: forgets what is in memory; the file is read again on next use.</summary>
        internal static void ResetForEngine() { lock (gate) values = null; }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, KeyValuePair<char, string>>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                            values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                    }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, char type, string value)
        {
            lock (gate) { Values[key] = new KeyValuePair<char, string>(type, value); Save(); }
        }

        static string Get(string key, char type)
        {
            lock (gate) return Values.TryGetValue(key, out var v) && v.Key == type ? v.Value : null;
        }

        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Save(); } }

        public static void Save()
        {
            lock (gate)
            {
                var path = FilePath;
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllLines(path, Values.Select(kv => kv.Value.Key + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value.Value)), new UTF8Encoding(false));
            }
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public static class Network
    {
        /// <summary>This machine: its first IPv4 address on an interface that is up, else 127.0.0.1.</summary>
        public static NetworkPlayer player
        {
            get
            {
                string ip = "127.0.0.1";
                try
                {
                    ip = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                        .Select(a => a.Address)
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? ip;
                }
                catch (Exception) { }
                return new NetworkPlayer { ipAddress = ip };
            }
        }
    }
}
