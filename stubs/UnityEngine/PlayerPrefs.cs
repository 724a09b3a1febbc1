// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept in the file PlayerPrefs.json under persistentDataPath
// (written at each change).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, Entry> s_Values;
        private static string s_Path;

        private sealed class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }

        static PlayerPrefs()
        {
            Engine.Resetting += () => s_Values = null;
        }

        private static Dictionary<string, Entry> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Values == null || s_Path != path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? new Dictionary<string, Entry>()
                        : new Dictionary<string, Entry>();
                }
                return s_Values;
            }
        }

        private static void Set(string key, string type, string value)
        {
            Values[key] = new Entry { Type = type, Value = value };
            Save();
        }

        private static bool TryGet(string key, string type, out string value)
        {
            if (Values.TryGetValue(key, out var e) && e.Type == type)
            {
                value = e.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            TryGet(key, "int", out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) =>
            TryGet(key, "float", out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetString(string key, string value) => Set(key, "string", value ?? "");

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => TryGet(key, "string", out var v) ? v : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var values = Values;
            File.WriteAllText(s_Path, JsonSerializer.Serialize(values));
        }
    }
}
