// Stand-in for Unity's PlayerPrefs (UnityEngine): typed key/values kept in the JSON file Host.PrefsFile names.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // int, float or string per key; a Get of another type answers the default, as in Unity.
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key)
        {
            if (values.Remove(key)) Write();
        }
        public static void Save() => Write();

        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Unity keeps changes in memory and writes them on Save or when the application quits;
        /// here each Set, and each DeleteKey that removes a key, rewrites the whole file at once.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = value;
            Write();   // at once, so the prefs survive a crash
        }

        internal static void Load(string file)
        {
            values.Clear();
            // No file, or a blank one, is a first launch: nothing saved yet.
            if (file == null || !File.Exists(file) || File.ReadAllText(file).Trim().Length == 0) return;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                JsonElement e = p.Value;
                if (e.ValueKind == JsonValueKind.String) values[p.Name] = e.GetString();
                else if (e.ValueKind == JsonValueKind.Number)
                {
                    string raw = e.GetRawText();
                    bool isFloat = raw.Contains('.') || raw.Contains('e') || raw.Contains('E');
                    values[p.Name] = isFloat ? (object)e.GetSingle() : e.GetInt32();
                }
            }
        }

        // Ints as JSON integers, floats always with a decimal point, so the types come back as they went.
        static void Write()
        {
            string file = Host.PrefsFile;
            if (file == null) return;
            StringBuilder sb = new StringBuilder("{\n");
            int n = 0;
            foreach (KeyValuePair<string, object> kv in values)
            {
                string value = kv.Value switch
                {
                    int i => i.ToString(CultureInfo.InvariantCulture),
                    float f => FloatText(f),
                    _ => JsonSerializer.Serialize((string)kv.Value, Json),
                };
                sb.Append("  ").Append(JsonSerializer.Serialize(kv.Key, Json)).Append(": ").Append(value);
                sb.Append(++n < values.Count ? ",\n" : "\n");
            }
            sb.Append("}\n");
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            string temp = file + ".tmp";
            File.WriteAllText(temp, sb.ToString());
            File.Move(temp, file, true);
        }

        static string FloatText(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) f = 0f;
            string s = f.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains('.') || s.Contains('E') ? s : s + ".0";
        }
    }
}
