// Stand-in for UnityEngine.PlayerPrefs (Unity engine API, not available here): kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Store _Store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (_Store == null)
                    _Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Options) : new Store();
                return _Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Each Set writes the whole file at once, where Unity keeps changes in memory until Save
        /// or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Data.Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Data.Strings[key] = value; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, Options));

        // Stand-in only: forget what is loaded, so the next call reads the file again (tests).
        public static void Reload() { _Store = null; }
    }
}
