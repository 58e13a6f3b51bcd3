// Stand-in for Unity's services: log, screen, prefs, time, resources (a prefab's copy is built anew), textures, scenes.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SnakeBalls")).FullName;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        /// <summary>
        /// Values live only in memory, unlike Unity, which saves PlayerPrefs to disk across runs.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var value) ? (int)value : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var value) ? (string)value : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Time
    {
        public static float timeScale = 1, time, deltaTime, unscaledDeltaTime;
    }

    public static class Mathf
    {
        public static int Abs(int value) => System.Math.Abs(value);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool loading;

        public static void Add(string path, System.Func<Object> make)
        {
            assets[path] = Make(make);
            assets[path].maker = make;
        }

        internal static Object Copy(Object asset) => Make(asset.maker);

        static Object Make(System.Func<Object> make)
        {
            loading = true;
            var asset = make();
            loading = false;
            return asset;
        }

        public static T Load<T>(string path) where T : Object => assets.GetValueOrDefault(path) as T;
        public static Object Load(string path) => Load<Object>(path);
    }

    public class Texture2D : Object
    {
        readonly int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Encodes a black image of the texture's size; Unity's version encodes the texture's real
        /// pixels.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, stream, 75);
            return stream.ToArray();
        }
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
        public static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Loads at once, unlike Unity, whose LoadScene finishes on the next frame; the old roots
        /// are already destroyed when this returns.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var root in Transform.roots.ToArray())
            {
                Object.Destroy(root.gameObject);
            }
            active.name = sceneName;
            scenes[sceneName]();
        }
    }
}
