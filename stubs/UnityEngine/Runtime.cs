// Stand-in for the Unity engine's static services: simulated Time, Debug (printed and kept),
// Application, PlayerPrefs (a JSON file under persistentDataPath), Screen and Gizmos (no drawing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 0.02f;
        private static float _time, _realtime;

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Every frame lasts a fixed 0.02 s here, scaled by timeScale, unlike Unity, where
        /// deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => FrameLength * timeScale;

        public static float time => _time;

        /// <summary>
        /// This only grows through Advance, by a fixed 0.02 s each call and regardless of
        /// timeScale, unlike Unity, where it follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup => _realtime;

        internal static void Advance()
        {
            _time += deltaTime;
            _realtime += FrameLength;
        }

        internal static void Reset()
        {
            _time = _realtime = 0;
            timeScale = 1;
        }
    }

    public static class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartup;
    }

    public static class Debug
    {
        internal static readonly List<string> Lines = new List<string>();

        private static void Write(string kind, object message)
        {
            var line = kind + message;
            Lines.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write(string.Empty, message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class Application
    {
        internal static bool QuitRequested;

        public static bool isEditor => false;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => QuitRequested = true;

        /// <summary>
        /// This only logs the address and opens nothing, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _file;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || _file != file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(_file, JsonSerializer.Serialize(_values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;

        public static void SetInt(string key, int value) => Set(key, value);

        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;

        public static void SetString(string key, string value) => Set(key, value);

        internal static void Reset() => _values = null;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 here, unlike Unity, where it is the real
        /// display or window size.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
