// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Resources, Debug,
// TextAsset and the attributes. Unity's documented behaviour, only the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        /// <summary>
        /// The default fixed step is one frame (1/60 s), unlike Unity's default of 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = FrameLength;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static float fixedAccumulator;
        internal static float levelLoadTime;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedAccumulator = levelLoadTime = 0f;
            fixedDeltaTime = FrameLength;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            // Unlike Unity, which measures each frame's real duration, every frame here lasts
            // exactly 1/60 s, so unscaled time and realtimeSinceStartup advance by fixed steps
            // rather than wall-clock time.
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }
    }

    public enum KeyCode { None = 0, Space = 32, A = 97, D = 100, F = 102, R = 114, S = 115, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Input fed by the host, one state a frame: a held pointer (mouse button 0 and one touch) and keys.</summary>
    public static class Input
    {
        internal struct FrameInput
        {
            public Vector2? pointer;
            public KeyCode key;
        }

        private static readonly Queue<FrameInput> queued = new Queue<FrameInput>();
        private static Vector2? pointer, previousPointer;
        private static KeyCode keyDown, keyUp, keyHeld;
        private static Vector3 lastMouse;

        internal static void Reset()
        {
            queued.Clear();
            pointer = previousPointer = null;
            keyDown = keyUp = keyHeld = KeyCode.None;
            lastMouse = Vector3.zero;
        }

        internal static void Enqueue(Vector2? held, KeyCode key = KeyCode.None)
        {
            queued.Enqueue(new FrameInput { pointer = held, key = key });
        }

        internal static bool Busy { get { return queued.Count > 0; } }

        internal static void NextFrame()
        {
            previousPointer = pointer;
            FrameInput next = queued.Count > 0 ? queued.Dequeue() : new FrameInput();
            pointer = next.pointer;
            keyDown = next.key != KeyCode.None && keyHeld != next.key ? next.key : KeyCode.None;
            keyUp = keyHeld != KeyCode.None && keyHeld != next.key ? keyHeld : KeyCode.None;
            keyHeld = next.key;
            if (pointer.HasValue) { lastMouse = pointer.Value; }
        }

        public static Vector3 mousePosition { get { return lastMouse; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pointer.HasValue && !previousPointer.HasValue; }
        public static bool GetMouseButton(int button) { return button == 0 && pointer.HasValue; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !pointer.HasValue && previousPointer.HasValue; }
        public static bool GetKeyDown(KeyCode key) { return keyDown == key && key != KeyCode.None; }
        public static bool GetKeyUp(KeyCode key) { return keyUp == key && key != KeyCode.None; }
        /// <summary>
        /// The pointer doubles as one touch, so a held mouse also counts as a touch; in Unity the
        /// mouse gives no touches.
        /// </summary>
        public static int touchCount { get { return pointer.HasValue || previousPointer.HasValue ? 1 : 0; } }

        /// <summary>
        /// The index is ignored; any index returns the single touch, where Unity throws for an
        /// index at or past touchCount.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            if (touchCount == 0) { throw new ArgumentException("Index out of bounds."); }
            Vector2 at = pointer ?? previousPointer.Value;
            TouchPhase phase = !previousPointer.HasValue ? TouchPhase.Began : !pointer.HasValue ? TouchPhase.Ended
                : (previousPointer.Value - pointer.Value).magnitude == 0f ? TouchPhase.Stationary : TouchPhase.Moved;
            return new Touch { position = at, deltaPosition = previousPointer.HasValue ? at - previousPointer.Value : Vector2.zero, phase = phase, tapCount = 1 };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1920 by 1080, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum RuntimePlatform { LinuxEditor = 16, Android = 11, IPhonePlayer = 8 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unity picks a platform folder; here it comes from an environment variable, or a
                // folder under the user's home, and is created on each read.
                string path = Environment.GetEnvironmentVariable("GARROVIO_DATA");
                if (string.IsNullOrEmpty(path)) { path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garrovio"); }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The host plays the game as the editor's play mode does (its back key is Escape).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxEditor; } }
        /// <summary>
        /// Always true, unlike a Unity build, where it is false.
        /// </summary>
        public static bool isEditor { get { return true; } }

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application.OpenURL] " + url); }

        public static void Quit()
        {
            Debug.Log("[Application.Quit]");
            Engine.quitRequested = true;
        }
    }

    /// <summary>Saved to PlayerPrefs.json in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reset() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        /// <summary>
        /// Every value is stored as text, so a numeric string set with SetString also reads back
        /// through GetInt, which Unity's separate typed storage does not allow.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// Only Save writes the file; Unity also saves PlayerPrefs when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public class TextAsset : Object
    {
        private readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    /// <summary>Loads text assets from the Resources folder beside the program; a path names a file without its extension.</summary>
    public static class Resources
    {
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        private static TextAsset Read(string file)
        {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public static Object Load(string path) { return Load<TextAsset>(path); }

        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.GetDirectoryName(Path.Combine(Root, path));
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(folder)) { return null; }
            string file = Directory.GetFiles(folder).OrderBy(f => f).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
            // Every file is read as a TextAsset, so asking for any other type gives null, where
            // Unity loads sprites, clips and the like.
            return file == null ? null : Read(file) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) { return new T[0]; }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(Read).OfType<T>().ToArray();
        }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the Player and the tests point it where they read.</summary>
        public static TextWriter Output = Console.Out;

        private static void Write(string prefix, object message) { Output.WriteLine(prefix + message); }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public class UnityException : Exception { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;
        public RequireComponent(Type type) { Types = new[] { type }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
