// Stand-in for the Unity engine, written for this project: the application, time, input, logging,
// PlayerPrefs and scene loading. The host sets the data folder, the network state and the input of
// each frame; PlayerPrefs are kept in a file in the data folder, so saves outlive the run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = "";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; }
        /// <summary>Set by Quit; the host's frame loop ends.</summary>
        public static bool quitting { get; internal set; }
        public static void Quit() => quitting = true;
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime => timeScale / 30;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        var key = System.Uri.UnescapeDataString(parts[1]);
                        values[key] = parts[0] == "i" ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                            : parts[0] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture)
                            : (object)System.Uri.UnescapeDataString(parts[2]);
                    }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
                System.Uri.EscapeDataString(p.Key) + "\t" + (p.Value is string s ? System.Uri.EscapeDataString(s)
                    : ((System.IFormattable)p.Value).ToString("R", CultureInfo.InvariantCulture))));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }

    public enum KeyCode { None = 0, Escape = 27, Alpha2 = 50, E = 101, Q = 113, R = 114 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host sets what the user does in each frame before the frame runs.</summary>
    public static class Input
    {
        private static readonly bool[] held = new bool[3], wasHeld = new bool[3], next = new bool[3];
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>Host: holds or lets go of a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool down) => next[button] = down;
        /// <summary>Host: a key or button pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void PressButton(string name) => buttons.Add(name);
        public static void SetAxis(string name, float value) => axes[name] = value;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !wasHeld[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && wasHeld[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetButtonDown(string name) => buttons.Contains(name);
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                wasHeld[i] = held[i];
                held[i] = next[i];
            }
        }

        /// <summary>Key and button presses last one frame.</summary>
        internal static void EndFrame()
        {
            keys.Clear();
            buttons.Clear();
        }

        internal static void Reset()
        {
            System.Array.Clear(held, 0, 3);
            System.Array.Clear(wasHeld, 0, 3);
            System.Array.Clear(next, 0, 3);
            EndFrame();
            axes.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame, after every other object is destroyed.</summary>
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.RequestScene(sceneBuildIndex);
    }
}
