// Stand-in for Unity's PlayerPrefs: int, float and string values by key, kept in a JSON file (playerprefs.json)
// in the folder that the environment variable UNITY_PLAYERPREFS_DIR names, else ~/.local/share/EvviDor (or the
// temporary folder when there is no home). The file is read on first use and written at each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// The file's form: one table per kind of value, as Unity keeps the kinds apart.
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        /// The file the store was read from; another folder setting reads that folder's file.
        static string storePath;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    dir = string.IsNullOrEmpty(home) ? Path.Combine(Path.GetTempPath(), "EvviDor") : Path.Combine(home, ".local", "share", "EvviDor");
                }
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        static Store Values
        {
            get
            {
                if (store != null && storePath == FilePath) return store;
                store = null;
                storePath = FilePath;
                try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) when (e is IOException || e is JsonException) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
                return store ??= new Store();
            }
        }

        static void Write()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch (IOException e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
        }

        public static bool HasKey(string key) => Values.ints.ContainsKey(key) || Values.floats.ContainsKey(key) || Values.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.ints.Remove(key) | Values.floats.Remove(key) | Values.strings.Remove(key)) Write();
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(Values.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Values.floats, key, value);
        public static void SetString(string key, string value) => Set(Values.strings, key, value ?? "");

        /// A key holds one kind of value: setting it as one kind drops it as the others.
        static void Set<T>(Dictionary<string, T> table, string key, T value)
        {
            Values.ints.Remove(key);
            Values.floats.Remove(key);
            Values.strings.Remove(key);
            table[key] = value;
            Write();
        }
    }
}
