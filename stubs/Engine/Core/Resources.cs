// Stand-in for UnityEngine.Resources: loads text, images, audio placeholders and prefab views from Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        enum Kind { Prefab, Image, Audio, Text }

        static Dictionary<string, List<string>> s_Index;
        static string s_IndexRoot;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly object s_Lock = new object();

        static string Root { get { return Path.Combine(Engine.AssetsPath, "Resources"); } }

        static Kind KindOf(string file)
        {
            string f = file.ToLowerInvariant();
            if (f.EndsWith(".prefab.json")) return Kind.Prefab;
            string ext = Path.GetExtension(f);
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" || ext == ".bmp") return Kind.Image;
            if (ext == ".wav" || ext == ".ogg" || ext == ".mp3") return Kind.Audio;
            // Any extension not listed above loads as a TextAsset holding the file's raw bytes,
            // whereas Unity imports only its known text extensions and .bytes as TextAsset.
            return Kind.Text;
        }

        static string Key(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

        static string AssetName(string file)
        {
            string n = Path.GetFileName(file);
            if (n.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)) return n.Substring(0, n.Length - 12);
            return Path.GetFileNameWithoutExtension(n);
        }

        static Dictionary<string, List<string>> Index()
        {
            string root = Root;
            if (s_Index != null && s_IndexRoot == root) return s_Index;
            var index = new Dictionary<string, List<string>>();
            if (Directory.Exists(root))
                foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                    string dir = Path.GetDirectoryName(rel).Replace('\\', '/');
                    string key = Key((dir.Length > 0 ? dir + "/" : "") + AssetName(f));
                    List<string> list;
                    if (!index.TryGetValue(key, out list)) index[key] = list = new List<string>();
                    list.Add(f);
                }
            s_IndexRoot = root;
            return s_Index = index;
        }

        internal static void ClearCache()
        {
            lock (s_Lock)
            {
                foreach (var o in s_Cache.Values)
                    if (o is GameObject) Engine.DestroyNow(o);
                s_Cache.Clear();
                s_Index = null;
            }
        }

        static Object LoadFile(string file, Kind kind, bool sprite)
        {
            string key = (sprite ? "sprite|" : kind + "|") + file;
            Object o;
            if (s_Cache.TryGetValue(key, out o) && o != null) return o;
            string name = AssetName(file);
            switch (kind)
            {
                case Kind.Prefab:
                    o = PrefabLoader.Load(file, name);
                    break;
                case Kind.Image:
                    if (sprite)
                    {
                        var tex = (Texture2D)LoadFile(file, Kind.Image, false);
                        if (tex == null) return null;
                        // The sprite always covers the whole texture with a centred pivot, and no
                        // import settings are read, unlike Unity, where the sprite mode, rect and
                        // pivot come from the texture's import settings.
                        var s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        s.name = name;
                        o = s;
                    }
                    else
                    {
                        var tex = Texture2D.LoadFromFile(file);
                        if (tex != null) tex.name = name;
                        o = tex;
                    }
                    break;
                case Kind.Audio:
                    o = AudioClip.Blank(name);
                    break;
                default:
                    var ta = new TextAsset(File.ReadAllBytes(file));
                    ta.name = name;
                    o = ta;
                    break;
            }
            if ((object)o != null) s_Cache[key] = o;
            return o;
        }

        static Object LoadTyped(string file, Type type)
        {
            Kind kind = KindOf(file);
            if (type == null || type == typeof(Object)) return LoadFile(file, kind, false);
            if (type == typeof(Sprite)) return kind == Kind.Image ? LoadFile(file, kind, true) : null;
            if (typeof(Texture).IsAssignableFrom(type)) return kind == Kind.Image ? LoadFile(file, kind, false) : null;
            if (type == typeof(TextAsset)) return kind == Kind.Text ? LoadFile(file, kind, false) : null;
            if (type == typeof(AudioClip)) return kind == Kind.Audio ? LoadFile(file, kind, false) : null;
            if (type == typeof(GameObject)) return kind == Kind.Prefab ? LoadFile(file, kind, false) : null;
            if (typeof(Component).IsAssignableFrom(type) && kind == Kind.Prefab)
            {
                var go = (GameObject)LoadFile(file, kind, false);
                return go == null ? null : go.GetComponent(type);
            }
            var any = LoadFile(file, kind, false);
            return type.IsInstanceOfType(any) ? any : null;
        }

        static int Preference(string file)
        {
            switch (KindOf(file))
            {
                case Kind.Prefab: return 0;
                case Kind.Image: return 1;
                case Kind.Text: return 2;
                default: return 3;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            lock (s_Lock)
            {
                List<string> files;
                if (!Index().TryGetValue(Key(path), out files)) return null;
                foreach (var f in files.OrderBy(Preference))
                {
                    var o = LoadTyped(f, systemTypeInstance);
                    if ((object)o != null) return o;
                }
                return null;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            lock (s_Lock)
            {
                string key = Key(path ?? "");
                var result = new List<Object>();
                foreach (var pair in Index().OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    if (key.Length > 0 && pair.Key != key && !pair.Key.StartsWith(key + "/")) continue;
                    foreach (var f in pair.Value)
                    {
                        var o = LoadTyped(f, systemTypeInstance);
                        if ((object)o != null) result.Add(o);
                    }
                }
                var array = (Object[])Array.CreateInstance(systemTypeInstance ?? typeof(Object), result.Count);
                for (int i = 0; i < result.Count; i++) array[i] = result[i];
                return array;
            }
        }

        /// <summary>
        /// Releases nothing: the cache and every object in it are kept, whereas Unity unloads
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        /// <summary>
        /// Only forgets the cache entries holding this object, so the next Load builds a new one.
        /// Nothing is freed, and GameObjects are accepted, whereas Unity refuses to unload
        /// GameObjects and components this way.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            lock (s_Lock)
                foreach (var k in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(k);
        }
    }
}
