// Stand-in for Unity's PlayerPrefs: typed key/value prefs in memory, loaded from and saved to the JSON file the host names.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
        static Store store = new Store();
        static string file;

        /// <summary>Host hook: load the prefs in <paramref name="path"/> (if it exists) and make Save() write there.</summary>
        internal static void UseFile(string path)
        {
            file = path;
            store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) ?? new Store() : new Store();
            store.ints ??= new Dictionary<string, int>();
            store.strings ??= new Dictionary<string, string>();
        }

        /// <summary>Host hook: forget every pref and the file (the file on disk is left as it is).</summary>
        internal static void Clear()
        {
            store = new Store();
            file = null;
        }

        static void Remove(string key)
        {
            store.ints.Remove(key);
            store.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); store.strings[key] = value ?? ""; }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => store.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => store.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => store.ints.ContainsKey(key) || store.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Remove(key);
        public static void DeleteAll() => store = new Store();

        /// <summary>Writes the prefs to the host's file; without one they live in memory only.</summary>
        public static void Save()
        {
            if (file == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(store, options));
            File.Move(tmp, file, true);
        }
    }
}
