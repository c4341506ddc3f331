// Stand-in for UnityEngine.PlayerPrefs: int/float/string values kept in memory, loaded on first use from and saved
// (Save) to "PlayerPrefs.txt" (JSON) in Engine.PersistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            // A float read from the file is kept here, but this stub has no
                            // SetFloat or GetFloat, which Unity's PlayerPrefs provides, so such a
                            // value can only be seen through HasKey.
                            if (p.Value.Type == JTokenType.Integer) s_Values[p.Name] = (int)p.Value;
                            else if (p.Value.Type == JTokenType.Float) s_Values[p.Name] = (float)p.Value;
                            else if (p.Value.Type == JTokenType.String) s_Values[p.Name] = (string)p.Value;
                        }
                }
                catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + ex.Message); }
                return s_Values;
            }
        }

        internal static void Drop() { s_Values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
    }
}
