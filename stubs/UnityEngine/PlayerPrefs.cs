// Stand-in for UnityEngine.PlayerPrefs: integers kept in PlayerPrefs.json in the data folder
// (Application.persistentDataPath), written on every change so they persist.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, int> s_values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, int>();
                }
                return s_values;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_lock)
            {
                int value;
                return Values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Unity writes prefs to disk only on Save or quit; this stub rewrites the file on every
        /// SetInt.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            lock (s_lock)
            {
                Values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }
    }
}
