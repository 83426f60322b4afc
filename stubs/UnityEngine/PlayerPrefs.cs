// Stand-in for the engine's PlayerPrefs: a JSON file in the data folder, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get {
                string file = Path.Combine (Application.persistentDataPath, "prefs.json");
                // The store is read again whenever persistentDataPath names another folder, so
                // each data folder keeps its own prefs.json; Unity does not tie PlayerPrefs to
                // persistentDataPath.
                if (loadedFrom != file) {
                    loadedFrom = file;
                    values = File.Exists (file) ? JsonConvert.DeserializeObject<Dictionary<string, object>> (File.ReadAllText (file)) : new Dictionary<string, object> ();
                }
                return values;
            }
        }

        public static int GetInt (string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue (key, out v) && v is long ? (int)(long)v : defaultValue;
        }

        public static void SetInt (string key, int value)
        {
            Values [key] = (long)value;
            Save ();
        }

        public static string GetString (string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue (key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetString (string key, string value)
        {
            Values [key] = value;
            Save ();
        }

        public static bool HasKey (string key)
        {
            return Values.ContainsKey (key);
        }

        public static void DeleteKey (string key)
        {
            Values.Remove (key);
            Save ();
        }

        public static void Save ()
        {
            File.WriteAllText (loadedFrom ?? Path.Combine (Application.persistentDataPath, "prefs.json"), JsonConvert.SerializeObject (Values));
        }
    }
}
