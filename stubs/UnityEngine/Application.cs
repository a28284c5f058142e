// Stand-in for Unity's Application, Debug, Time, PlayerPrefs, Gizmos, Canvas and inspector attributes (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".torrarex");

        /// <summary>
        /// Unity's persistentDataPath is read-only and points to a per-product folder. Here it can
        /// be set, it defaults to a folder under the user profile, and every read creates that
        /// folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        public static string streamingAssetsPath => Path.Combine(StandIn.Engine.DataRoot, "StreamingAssets");
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// This is always false here, unlike Unity, where it is true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>
        /// This only logs the URL, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        public static void Quit()
        {
            StandIn.Engine.Invoke(Loop.Quit);
            Environment.Exit(0);
        }
    }

    public static class Debug
    {
        static readonly object gate = new();

        public static void Log(object message)
        {
            lock (gate)
            {
                Console.Out.WriteLine(message?.ToString());
                Console.Out.Flush();
            }
        }

        /// <summary>
        /// Warnings and errors are printed as plain lines with no severity marker, unlike Unity's
        /// console, which flags them separately.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception exception) => Log(exception);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        /// <summary>
        /// Prefs are kept in a JSON file under persistentDataPath rather than Unity's platform
        /// store. The file is reloaded whenever that path changes.
        /// </summary>
        static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || file != path)
                {
                    file = path;
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int d = 0) => Values.TryGetValue(key, out var v) && v is long or int ? Convert.ToInt32(v) : d;
        public static string GetString(string key, string d = "") => Values.TryGetValue(key, out var v) && v is string s ? s : d;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        /// <summary>
        /// Each set or delete writes the whole file at once, whereas Unity writes prefs on Save or
        /// when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            lock (Values)
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }

    // Gizmos are drawn by the editor only; the stand-in keeps the settings and draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public sealed class Canvas : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        public readonly bool showAlpha, hdr;

        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
            this.showAlpha = showAlpha;
            this.hdr = hdr;
        }
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
    }
}
