// Stand-in for UnityEngine.PlayerPrefs, kept in <persistentDataPath>/playerprefs.json (loaded lazily, written by Save).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Calls take this lock and work from any thread, unlike Unity, which allows PlayerPrefs
        /// only on the main thread.
        /// </summary>
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Data;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Unload()
        {
            lock (s_Lock) s_Data = null;
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                var data = new Dictionary<string, object>();
                string file = FilePath;
                if (File.Exists(file))
                {
                    try
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer) data[p.Name] = p.Value.Value<int>();
                            else if (p.Value.Type == JTokenType.Float) data[p.Name] = p.Value.Value<float>();
                            else data[p.Name] = p.Value.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                    }
                }
                return s_Data = data;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                object v;
                return key != null && Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            lock (s_Lock) Data[key] = value;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key)
        {
            lock (s_Lock) return key != null && Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock) Data.Remove(key);
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                s_Data = new Dictionary<string, object>();
                if (File.Exists(FilePath)) File.Delete(FilePath);
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                var o = new JObject();
                foreach (var p in Data) o[p.Key] = JToken.FromObject(p.Value);
                string file = FilePath, tmp = file + ".tmp";
                File.WriteAllText(tmp, o.ToString(Formatting.Indented));
                File.Move(tmp, file, true);
            }
        }
    }
}
