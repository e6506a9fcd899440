// Stand-in for the Unity engine: time, the phone's screen and touch input, the application,
// the log, the saved preferences and the shipped resources.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // A fixed step per frame (Engine.FrameStep).
    public static class Time
    {
        public static float time => (float)Engine.Now;
        /// <summary>
        /// Gives the same value as time in this stub, unlike Unity, where it counts from the last
        /// scene load.
        /// </summary>
        public static float timeSinceLevelLoad => (float)Engine.Now;
        public static float deltaTime => Engine.FrameStep;
    }

    // A phone held upright.
    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public enum SystemLanguage { English, French, Spanish }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");
        /// <summary>
        /// Always English here, unlike Unity, which reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isEditor => false;

        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Only writes the address to the console, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
    }

    public static class Debug
    {
        /// <summary>
        /// Goes to standard error here, unlike Unity, which writes to its console and player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    // One finger, which is also the mouse (button 0). The back key reads as Escape.
    public static class Input
    {
        internal enum Kind { Down, Move, Up }

        static readonly Queue<(Kind kind, Vector2 at, bool onUI)> events = new Queue<(Kind, Vector2, bool)>();
        static Vector2 at;
        static TouchPhase phase;
        internal static bool down, up, pressed, touching, overUI, back, pendingBack;

        internal static void Queue(Kind kind, Vector2 position, bool onUI) => events.Enqueue((kind, position, onUI));

        internal static void Clear()
        {
            events.Clear();
            at = Vector2.zero;
            down = up = pressed = touching = overUI = back = pendingBack = false;
        }

        // Takes at most one down or up per frame, so a quick tap still lasts a frame; the lifted
        // touch is seen, as Ended, during the frame of the lift.
        internal static void Update()
        {
            down = up = false;
            back = pendingBack;
            pendingBack = false;
            if (!pressed) touching = overUI = false;
            Vector2 before = at;
            while (events.Count > 0)
            {
                (Kind kind, Vector2 position, bool onUI) = events.Peek();
                if ((kind != Kind.Move && (down || up)) || (kind == Kind.Move && up)) break;
                events.Dequeue();
                if (kind == Kind.Down && !pressed)
                {
                    pressed = down = touching = true;
                    overUI = onUI;
                    at = position;
                }
                else if (kind == Kind.Up && pressed)
                {
                    pressed = false;
                    up = true;
                }
                else if (kind == Kind.Move && pressed) at = position;
            }
            phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : at != before ? TouchPhase.Moved : TouchPhase.Stationary;
        }

        public static int touchCount => touching ? 1 : 0;
        public static Touch[] touches => touching ? new[] { GetTouch(0) } : new Touch[0];

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touching) throw new ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = at, phase = phase };
        }

        public static Vector3 mousePosition => at;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Escape && back;
    }

    // Kept in PlayerPrefs.txt in Application.persistentDataPath, one entry a line:
    // type (i, f or s), key and value, separated by tabs, with \\, \t, \n, \r and \uXXXX escapes.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> entries;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Entries => entries ??= Load();

        internal static void Drop() => entries = null;

        public static bool HasKey(string key) => Entries.ContainsKey(key);
        public static void DeleteKey(string key) => Entries.Remove(key);

        public static int GetInt(string key, int defaultValue = 0) =>
            Entries.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Entries.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Entries.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Entries[key] = value;
        public static void SetFloat(string key, float value) => Entries[key] = value;
        public static void SetString(string key, string value) => Entries[key] = value ?? "";

        public static void Save()
        {
            if (entries == null) return;
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> e in entries)
            {
                string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
                string value = e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(e.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            string temporary = FilePath + ".tmp";
            File.WriteAllText(temporary, text.ToString());
            File.Move(temporary, FilePath, true);
        }

        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return result;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                result[key] = parts[0] switch
                {
                    "i" => int.Parse(value, CultureInfo.InvariantCulture),
                    "f" => float.Parse(value, CultureInfo.InvariantCulture),
                    _ => value
                };
            }
            return result;
        }

        static string Escape(string s)
        {
            StringBuilder b = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\') b.Append("\\\\");
                else if (c == '\t') b.Append("\\t");
                else if (c == '\n') b.Append("\\n");
                else if (c == '\r') b.Append("\\r");
                else if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
                else b.Append(c);
            }
            return b.ToString();
        }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                if (c == 't') b.Append('\t');
                else if (c == 'n') b.Append('\n');
                else if (c == 'r') b.Append('\r');
                else if (c == 'u' && i + 4 < s.Length) { b.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
                else b.Append(c);
            }
            return b.ToString();
        }
    }

    // Reads Resources/<path>.png beside the game into a Sprite or Texture2D of the picture's size,
    // named after the file; null where there is none.
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
                // Any type other than Sprite or Texture2D gives null even when the file exists,
                // unlike Unity, which loads assets of other types too.
                if (File.Exists(file) && (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D)))
                {
                    byte[] png = File.ReadAllBytes(file);
                    int width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
                    string name = Path.GetFileName(path);
                    asset = typeof(T) == typeof(Sprite) ? new Sprite(name, width, height) : new Texture2D(width, height, TextureFormat.RGB24, false) { name = name };
                }
                loaded[key] = asset;
            }
            return asset as T;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees the asset's memory; the cache above
        /// goes on holding and returning the same object.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
