// Stand-in for Unity's PlayerPrefs: kept in a JSON file (PLAYERPREFS_FILE, or PlayerPrefs.json
// beside the program) so that a second start sees what the first one saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
        }

        // Each value is kept with its type: "i:", "f:" or "s:".
        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return data;
            }
        }

        static string Get(string key, string type)
        {
            return Data.TryGetValue(key, out string v) && v.StartsWith(type) ? v.Substring(2) : null;
        }

        static void Set(string key, string type, string value)
        {
            Data[key] = type + value;
            // Every Set rewrites the whole file at once, unlike Unity, which writes PlayerPrefs to
            // disk only on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }

        public static bool HasKey(string key) { return Data.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string v = Get(key, "f:");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }

        public static void SetInt(string key, int value) { Set(key, "i:", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:", value); }

        public static void DeleteAll()
        {
            Data.Clear();
            File.Delete(FilePath);
        }
    }
}
