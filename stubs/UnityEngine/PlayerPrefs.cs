// Stand-in for UnityEngine.PlayerPrefs: kept in memory, saved as JSON in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store s_Store;
        static readonly object s_Lock = new object();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (s_Store == null)
                {
                    string path = FilePath;
                    s_Store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { lock (s_Lock) return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (s_Lock) return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (s_Lock) return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { lock (s_Lock) { DeleteKey(key); Data.ints[key] = value; } }
        public static void SetFloat(string key, float value) { lock (s_Lock) { DeleteKey(key); Data.floats[key] = value; } }
        public static void SetString(string key, string value) { lock (s_Lock) { DeleteKey(key); Data.strings[key] = value ?? ""; } }

        public static bool HasKey(string key)
        {
            lock (s_Lock) return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
            }
        }

        /// <summary>Drops what is in memory; the next access reads persistentDataPath again.</summary>
        public static void Reset() { lock (s_Lock) s_Store = null; }
    }
}
