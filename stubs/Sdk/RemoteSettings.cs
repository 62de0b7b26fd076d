// Stand-in for UnityEngine.RemoteSettings (Unity Analytics remote settings): values from stubs/RemoteConfig/remote_settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static Dictionary<string, string> values;
        static string configFile;
        static UpdatedEventHandler updated;
        static int firedGeneration = -1;
        static bool pending;

        public static event UpdatedEventHandler Updated
        {
            // Only the first subscription in an SdkPump generation posts a firing, which runs the
            // handlers present then; the real event fires after each server fetch.
            add { updated += value; ScheduleUpdate(); }
            remove { updated -= value; }
        }

        public static string ConfigFile
        {
            get
            {
                if (configFile == null)
                {
                    string env = Environment.GetEnvironmentVariable("PROGRAM_REMOTE_CONFIG");
                    configFile = !string.IsNullOrEmpty(env) ? env : FindDefault();
                }
                return configFile;
            }
        }

        public static void SetConfigFile(string path)
        {
            configFile = path;
            values = null;
        }

        static string FindDefault()
        {
            try
            {
                string p = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Engine.AssetsPath).TrimEnd('/', '\\')), "stubs", "RemoteConfig", "remote_settings.json");
                if (File.Exists(p)) return p;
            }
            catch (Exception) { }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "stubs", "RemoteConfig", "remote_settings.json");
                    if (File.Exists(p)) return p;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "stubs", "RemoteConfig", "remote_settings.json");
        }

        static Dictionary<string, string> Values
        {
            get
            {
                // Read once from the local JSON file, non-string values kept as compact JSON text,
                // instead of fetched from the server; SetConfigFile clears this cache.
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(ConfigFile))
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(ConfigFile)).Properties())
                        {
                            values[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("RemoteSettings: no settings file at " + ConfigFile);
                    }
                }
                return values;
            }
        }

        static void ScheduleUpdate()
        {
            int gen = Stubs.SdkPump.Generation;
            if (pending && firedGeneration == gen) return;
            pending = true;
            Stubs.SdkPump.Post(() =>
            {
                if (updated != null) updated();
            });
            firedGeneration = Stubs.SdkPump.Generation;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }
    }
}
