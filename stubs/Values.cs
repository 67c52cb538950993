// Stand-in for the Unity engine (not the engine itself): values, input, settings and JSON,
// holding only the members that src/ calls.
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 back => new Vector3(0, 0, -1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    // Only the identity rotation is used here.
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color red => new Color(1, 0, 0);

        public static Color cyan => new Color(0, 1, 1);

        public static Color magenta => new Color(1, 0, 1);

        public override string ToString() => $"RGB({r}, {g}, {b})";
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);

        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        Escape
    }

    // The host sets the input: an axis holds until changed, a key is down for one frame.
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new();
        public static readonly HashSet<KeyCode> keysDown = new();

        /// <summary>
        /// Returns the set value at once, whereas Unity's key-driven axes ramp toward it over time.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    // The values live in one file in the working directory, written by Save.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static readonly Dictionary<string, string> unsaved = new();

        static Dictionary<string, string> Values()
        {
            var values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
            foreach (var pair in unsaved) values[pair.Key] = pair.Value;
            return values;
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);

        public static string GetString(string key) => Values().GetValueOrDefault(key, "");

        public static void SetString(string key, string value) => unsaved[key] = value;

        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(Values()));
            unsaved.Clear();
        }
    }

    // Public fields, as the engine's serializer takes them.
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are written too, and private [SerializeField] fields are not, unlike
        /// Unity's JsonUtility.
        /// </summary>
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
