// Stand-in for the Unity engine's value types and static services (vectors, time, input, screen, prefs, log),
// with only the members that the game's scripts and the start program use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { return min >= max ? min : random.Next(min, max); }
        /// <summary>
        /// Gives a value from min up to but never reaching max, because NextDouble stays below 1;
        /// Unity's float Range can also return max itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    static class CodePages
    {
        /// <summary>GB2312 and the other code pages, as the engine's runtime has them.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to the process console rather than Unity's log; LogError and LogException differ
        /// only by the prefix they add.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>Stand-in member: set by Quit; the start program ends its loop on it.</summary>
        public static bool quitRequested;

        /// <summary>The folder that holds dorvinixData/; settable in the stand-in.</summary>
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/');

        /// <summary>
        /// Unity closes the player here; this stub only sets the flag and returns, so the calling
        /// code keeps running.
        /// </summary>
        public static void Quit() { quitRequested = true; }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadAsync(name); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 728;
        /// <summary>The display's modes, lowest first; settable in the stand-in.</summary>
        public static Resolution[] resolutions = { new Resolution { width = 1920, height = 1080 } };

        /// <summary>
        /// The full-screen argument is ignored in this stub; Unity also switches full-screen mode
        /// with this call.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }
    }

    public static class QualitySettings
    {
        static int level = 4;

        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    /// <summary>Prefs kept in a text file, one "key TAB value" a line, written at every change.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static string loadedFrom;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> p in prefs) lines.Add(p.Key + "\t" + p.Value);
            // The whole file is rewritten on every Set, whereas Unity keeps changes in memory and
            // writes them on Save or on quit.
            File.WriteAllLines(path, lines);
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static int GetInt(string key) { return HasKey(key) ? int.Parse(prefs[key], CultureInfo.InvariantCulture) : 0; }
        public static float GetFloat(string key) { return HasKey(key) ? float.Parse(prefs[key], CultureInfo.InvariantCulture) : 0f; }
        public static string GetString(string key) { return HasKey(key) ? prefs[key] : ""; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>Holds what the start program or a test injects for the next frame.</summary>
    public static class Input
    {
        static bool mouseHeld;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Only "Fire1" is known, and it stays true for every frame the left button is held;
        /// Unity's GetButtonDown is true only in the frame of the press and throws for a button
        /// name that is not set up.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && mouseHeld; }

        /// <summary>Stand-in member: the left button pressed at a screen point for one frame.</summary>
        public static void Press(Vector3 screenPosition)
        {
            mouseHeld = true;
            mousePosition = screenPosition;
        }

        /// <summary>Stand-in member: a key pressed for one frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        internal static void Clear()
        {
            mouseHeld = false;
            keys.Clear();
        }
    }
}
