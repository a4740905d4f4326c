// Stand-ins for Unity's runtime services: Time, Input (its state set by the host), PlayerPrefs
// (in memory, or kept in a file that the host names), Debug (standard output), Application, Screen (a plain display), Cursor,
// QualitySettings, Gizmos (draws nothing) and SceneManager (loads from the host's scene list).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float frameTime = 1f / 60f;
        static float scale = 1f;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime => frameTime;
        /// <summary>
        /// Fixed at 0.02 and read-only here, whereas in Unity 0.02 is only the default and the
        /// property can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// deltaTime is a fixed 1/60 s times the scale, or 0.02 inside a fixed step, however long
        /// the frame really takes, where Unity measures each frame.
        /// </summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameTime * scale;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        internal static void BeginFrame()
        {
            unscaledTime += frameTime;
            time += frameTime * scale;
        }
        internal static void Reset() { time = 0; unscaledTime = 0; scale = 1f; inFixedStep = false; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, bool> pending = new Dictionary<string, bool>();
        static readonly HashSet<string> keysPending = new HashSet<string>(), keysDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = new string[0];

        /// <summary>Host: presses or releases a button; GetButtonDown/Up see it in the next frame only.</summary>
        public static void SetButton(string name, bool pressed) => pending[name] = pressed;
        /// <summary>Host: a key that is down for the next frame.</summary>
        public static void PressKey(string key) => keysPending.Add(key.ToLowerInvariant());
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetJoystickNames(params string[] names) => joysticks = names;

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear(); keysDown.Clear();
            foreach (var p in pending)
            {
                if (p.Value && held.Add(p.Key)) down.Add(p.Key);
                if (!p.Value && held.Remove(p.Key)) up.Add(p.Key);
            }
            pending.Clear();
            keysDown.UnionWith(keysPending);
            keysPending.Clear();
        }
        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pending.Clear(); keysPending.Clear(); keysDown.Clear(); axes.Clear();
            joysticks = new string[0];
        }

        /// <summary>
        /// A button that was never set gives false here, whereas Unity throws for a name missing
        /// from its input settings.
        /// </summary>
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetButtonUp(string name) => up.Contains(name);
        /// <summary>
        /// The host's value comes back at once, without the smoothing of Unity's GetAxis, and a
        /// name that was never set gives 0 here, where Unity throws.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static string[] GetJoystickNames() => joysticks.ToArray();
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string file;
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (prefs.Remove(key)) Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }

        /// <summary>The file is written only when a value changes, not on every repeated set.</summary>
        static void Set(string key, object value)
        {
            if (prefs.TryGetValue(key, out object old) && old.Equals(value)) return;
            prefs[key] = value;
            Save();
        }

        /// <summary>Writes every pref to the host's file, a line each: type, key and value, split by tabs.</summary>
        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, prefs.Select(p => (p.Value is int ? "int" : "float") + "\t" + p.Key + "\t"
                + ((IFormattable)p.Value).ToString(null, CultureInfo.InvariantCulture)));
        }

        /// <summary>Host: reads the prefs from this file, if it exists, and keeps every change in it.</summary>
        public static void UseFile(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            foreach (string[] line in File.ReadAllLines(path).Select(l => l.Split('\t')))
                prefs[line[1]] = line[0] == "int" ? (object)int.Parse(line[2], CultureInfo.InvariantCulture) : float.Parse(line[2], CultureInfo.InvariantCulture);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Any editor run reports WindowsEditor here whatever the operating system, unlike Unity.
        /// </summary>
        public static RuntimePlatform platform => Host.isEditor ? RuntimePlatform.WindowsEditor
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static void Quit() => Host.quitRequested = true;
    }

    public static class Screen
    {
        public static readonly Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Draws nothing, where Unity draws a wire box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene once the frame ends; a name not in the build's list loads nothing.</summary>
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.RequestLoad(sceneName);
            return new AsyncOperation();
        }
        public static Scene GetActiveScene() =>
            new Scene { name = Host.activeScene };
    }
}
