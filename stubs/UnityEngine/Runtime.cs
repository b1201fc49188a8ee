// Part of the stand-in of the Unity engine (Debug, Application, PlayerPrefs, Input, Screen, Random), not the engine itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, and warnings and errors only get a text prefix; Unity
        /// writes them to its own log and console with a log type.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        /// <summary>
        /// Both paths default to folders under the working directory; Unity derives them from the
        /// platform and the product settings.
        /// </summary>
        static string s_Persistent = Path.Combine(Environment.CurrentDirectory, "persistent");
        static string s_Streaming = Path.Combine(Environment.CurrentDirectory, "streaming");

        /// <summary>Names the folders persistentDataPath and streamingAssetsPath give (created if missing).</summary>
        public static void SetDataPaths(string persistent, string streaming)
        {
            s_Persistent = Path.GetFullPath(persistent);
            s_Streaming = Path.GetFullPath(streaming);
            Directory.CreateDirectory(s_Persistent);
            PlayerPrefs.Forget();
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_Persistent);
                return s_Persistent;
            }
        }

        public static string streamingAssetsPath => s_Streaming;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The value is always LinuxPlayer here, whatever the machine; Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Values kept in persistentDataPath/playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, string[]> s_Values;

        internal static void Forget() => s_Values = null;

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                string file = Path.Combine(Application.persistentDataPath, FileName);
                s_Values = new Dictionary<string, string[]>();
                if (File.Exists(file))
                {
                    try { s_Values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) ?? s_Values; }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                }
                return s_Values;
            }
        }

        static void Set(string key, string kind, string value)
        {
            Values[key] = new[] { kind, value };
            Save();
        }

        static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));

        static string Get(string key, string kind) =>
            Values.TryGetValue(key, out string[] v) && v.Length == 2 && v[0] == kind ? v[1] : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => Get(key, "s") ?? "";
        public static int GetInt(string key) => int.TryParse(Get(key, "i"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(Get(key, "f"), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;

        public static void SetString(string key, string value) => Set(key, "s", value ?? "");
        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }

    public enum KeyCode
    {
        A = 97,
        D = 100,
        S = 115,
        W = 119,
    }

    /// <summary>No device: keys and mouse buttons are up unless the console layer sets them.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<int> s_Buttons = new HashSet<int>();

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetMouseButton(int button) => s_Buttons.Contains(button);

        /// <summary>Holds a key down (true) or releases it (false).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Keys.Add(key); else s_Keys.Remove(key);
        }

        /// <summary>Holds a mouse button down (true) or releases it (false).</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (down) s_Buttons.Add(button); else s_Buttons.Remove(button);
        }

        internal static void ResetAll()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return s_Random.Next(minInclusive, maxExclusive);
        }
    }
}
