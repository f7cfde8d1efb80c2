// Stand-in for the Unity engine's services: Time, Debug, Application (levels), PlayerPrefs, SystemInfo, WWW, Resources, Input, Screen, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Engine.Time; } }
        public static float deltaTime { get { return Engine.DeltaTime; } }
    }

    /// <summary>Logs go to standard output.</summary>
    public static class Debug
    {
        public static bool Quiet { get; set; }
        public static event Action<string> Logged;
        private static void Write(string prefix, object message)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            Logged?.Invoke(text);
            if (!Quiet) Console.WriteLine(text);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }


    public static class Application
    {
        public static string version { get; set; } = "1.0.3";
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>The folder named by the setting UNITY_PERSISTENT_DATA_PATH, else a folder under the system's temp folder.</summary>
        public static string dataPath { get { return persistentDataPath; } }
        /// <summary>
        /// The dataPath property above returns this same folder. In Unity, dataPath is the game's
        /// own data folder, separate from the persistent one.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "casino-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get { return Engine.LoadedLevel; } }
        public static void LoadLevel(string name) { Engine.RequestLevel(name, null); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.RequestLevel(name, op);
            return op;
        }

        /// <summary>Set once Quit is called; the host stops its loop.</summary>
        public static bool QuitRequested { get; internal set; }
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    /// <summary>Kept in memory and written to prefs.json under Application.persistentDataPath on Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                    loadedFrom = file;
                }
                return values;
            }
        }

        /// <summary>Forgets what is held in memory, so the next read comes from the file (a new start of the game).</summary>
        public static void Reload() { values = null; }

        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Values reach the file only through this call. Unity also writes PlayerPrefs to disk when
        /// the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
    }

    public static class SystemInfo
    {
        /// <summary>The setting UNITY_DEVICE_ID, else one id per machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? ("device-" + Environment.MachineName); }
        }
    }

    /// <summary>A real HTTP GET, done off the main thread; a coroutine that yields it waits until it is done.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private volatile bool done;
        private byte[] data = new byte[0];

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    data = await response.Content.ReadAsByteArrayAsync();
                }
                catch (Exception) { }
                finally { done = true; }
            });
        }

        public bool isDone { get { return done; } }
        public string text { get { return done ? System.Text.Encoding.UTF8.GetString(data) : string.Empty; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(data); }
        public void Dispose() { }
    }

    public static class Resources
    {
        /// <summary>Art and sound are not shipped: a named blank asset stands in.</summary>
        public static Object Load(string path) { return new AudioClip { name = Path.GetFileName(path) }; }
        /// <summary>
        /// A new blank asset is returned for any path, while Unity returns null when no asset
        /// exists at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new() { return new T { name = Path.GetFileName(path) }; }
        public static Object Load(string path, Type type) { var o = (Object)Activator.CreateInstance(type); o.name = Path.GetFileName(path); return o; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1
    }


    /// <summary>The host presses a key for one frame with Press; it is released (GetKeyUp) the next frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        public static void Press(KeyCode key) { down.Add(key); held.Add(key); }
        internal static void EndFrame() { up.Clear(); up.UnionWith(held); down.Clear(); held.Clear(); }
        internal static void Clear() { EndFrame(); up.Clear(); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
