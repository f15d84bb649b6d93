// Stand-in for UnityEngine.PlayerPrefs: string preferences kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads the file on first access and writes it on Save; strings only, with none of Unity's
    /// Int, Float or Delete methods.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                return prefs;
            }
        }

        public static void SetString(string key, string value) => Prefs[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void Save()
        {
            Dictionary<string, string> p = Prefs;
            File.WriteAllText(file, JsonSerializer.Serialize(p));
        }

        internal static void SaveIfLoaded()
        {
            if (prefs != null) Save();
        }

        // World reset: unsaved changes dropped; the next use reads the file under the then-current persistentDataPath.
        internal static void ResetState()
        {
            prefs = null;
        }
    }
}
