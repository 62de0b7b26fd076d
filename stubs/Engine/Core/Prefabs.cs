// Stand-in for Unity's prefab/scene serialisation: prefab view files (.prefab.json), placeholders for unset references, Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Serialized
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static bool IsCore(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] r;
                if (s_Fields.TryGetValue(type, out r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; !IsCore(t); t = t.BaseType)
                    foreach (var f in t.GetFields(Declared)) if (IsSerializedField(f)) list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Name == "UnityEventBase" || (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent"))) return true;
            return false;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsSerializableType(Type t, int depth = 0)
        {
            if (depth > 8 || typeof(Delegate).IsAssignableFrom(t) || IsUnityEvent(t)) return false;
            // Every value type counts as serialisable here, while Unity serialises a custom struct
            // only when it is marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and nested lists pass here through the recursion, unlike Unity, which
            // does not serialise them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType || typeof(IEnumerable).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                Type found;
                if (s_Types.TryGetValue(name, out found)) return found;
                var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
                if (!asms.Any(a => a.GetName().Name == "Program"))
                {
                    try { asms.Add(Assembly.Load("Program")); } catch (Exception) { }
                }
                var ordered = asms.OrderBy(a => a.GetName().Name == "Program" ? 0 : a == typeof(Object).Assembly ? 1 : 2);
                foreach (var a in ordered)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    found = types.Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                        .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
                    if (found != null) break;
                }
                if (found != null) s_Types[name] = found;
                return found;
            }
        }

        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            lock (s_Concrete)
            {
                Type r;
                if (s_Concrete.TryGetValue(t, out r)) return r;
                r = t.Assembly.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x) && typeof(Component).IsAssignableFrom(x))
                    .OrderBy(x => x.Namespace == t.Namespace ? 0 : 1).ThenBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
                return s_Concrete[t] = r;
            }
        }

        internal static MemberInfo FindMember(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Declared);
                if (f != null && !f.IsStatic) return f;
                var p = t.GetProperty(name, Declared);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        internal static Type MemberType(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }

        internal static void SetMember(object target, MemberInfo m, object value)
        {
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value);
        }
    }

    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> pose)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, null, map);
            copy.m_Name = src.m_Name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
            var t = copy.m_Transform;
            t.Attach(parent);
            if (pose != null)
            {
                t.position = pose.Item1;
                t.rotation = pose.Item2;
            }
            else if (parent == null || worldStays)
            {
                t.position = src.m_Transform.position;
                t.rotation = src.m_Transform.rotation;
            }
            Engine.Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.m_Name, parent, src.m_Transform is RectTransform, parent == null, src.m_ActiveSelf);
            g.layer = src.layer;
            g.tag = src.tag;
            g.hideFlags = src.hideFlags;
            map[src] = g;
            map[src.m_Transform] = g.m_Transform;
            CopyTransform(src.m_Transform, g.m_Transform);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc;
                try
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    continue;
                }
                nc.m_GameObject = g;
                nc.hideFlags = c.hideFlags;
                g.m_Components.Add(nc);
                map[c] = nc;
                var b = nc as Behaviour;
                if (b != null)
                {
                    b.m_Enabled = ((Behaviour)c).m_Enabled;
                    Engine.Register(b);
                }
            }
            foreach (var ch in src.m_Transform.m_Children) CopyTree(ch.m_GameObject, g.m_Transform, map);
            return g;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalPosition = s.m_LocalPosition;
            d.m_LocalRotation = s.m_LocalRotation;
            d.m_LocalScale = s.m_LocalScale;
            d.m_EulerHint = s.m_EulerHint;
            d.m_EulerHintValid = s.m_EulerHintValid;
            var sr = s as RectTransform;
            var dr = d as RectTransform;
            if (sr != null && dr != null)
            {
                dr.m_AnchoredPosition = sr.m_AnchoredPosition;
                dr.m_SizeDelta = sr.m_SizeDelta;
                dr.m_AnchorMin = sr.m_AnchorMin;
                dr.m_AnchorMax = sr.m_AnchorMax;
                dr.m_Pivot = sr.m_Pivot;
            }
        }

        static readonly Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>> s_CopyFields = new Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>>();

        static List<KeyValuePair<FieldInfo, bool>> CopyFields(Type type)
        {
            List<KeyValuePair<FieldInfo, bool>> list;
            if (s_CopyFields.TryGetValue(type, out list)) return list;
            list = new List<KeyValuePair<FieldInfo, bool>>();
            for (var t = type; !Serialized.IsCore(t); t = t.BaseType)
            {
                bool standIn = Serialized.IsStandIn(t);
                foreach (var f in t.GetFields(Declared))
                {
                    // UnityEvent fields are not copied at all, so a clone keeps whatever its
                    // constructor set, unlike Unity, which copies the event's persistent
                    // listeners.
                    if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType) || Serialized.IsUnityEvent(f.FieldType)) continue;
                    // For classes declared in this stub assembly every declared field is copied,
                    // private and unserialised ones included, while Unity's Instantiate copies
                    // only serialised data; other classes follow the serialisation rules above.
                    if (!standIn && (!Serialized.IsSerializedField(f) || !Serialized.IsSerializableType(f.FieldType))) continue;
                    list.Add(new KeyValuePair<FieldInfo, bool>(f, standIn));
                }
            }
            return s_CopyFields[type] = list;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var p in CopyFields(src.GetType()))
            {
                try
                {
                    p.Key.SetValue(dst, CopyValue(p.Key.GetValue(src), map, p.Value, 0));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Instantiate: could not copy " + p.Key.DeclaringType.Name + "." + p.Key.Name + ": " + e.Message);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool standIn, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if ((object)o != null)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || depth > 8) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, standIn, depth + 1), i);
                return n;
            }
            if (Serialized.IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) n.Add(CopyValue(e, map, standIn, depth + 1));
                return n;
            }
            if (Serialized.IsUnityEvent(t)) return v;
            if (standIn)
            {
                if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var n = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in (IDictionary)v) n[CopyValue(e.Key, map, true, depth + 1)] = CopyValue(e.Value, map, true, depth + 1);
                    return n;
                }
                // Serializable objects held by stub-assembly components get only a shallow copy
                // here, so their own reference fields stay shared with the original, whereas Unity
                // deep-copies serialised nested objects.
                if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable)) return s_MemberwiseClone.Invoke(v, null);
                return v;
            }
            if (!Serialized.IsSerializableType(t)) return v;
            object copy;
            try
            {
                copy = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return s_MemberwiseClone.Invoke(v, null);
            }
            foreach (var f in Serialized.SerializedFields(t))
                if (Serialized.IsSerializableType(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
            return copy;
        }
    }

    internal static class Placeholders
    {
        static readonly HashSet<string> s_AssetTypes = new HashSet<string>
        {
            "Material", "Texture", "Texture2D", "Sprite", "AudioClip", "AnimationClip", "Shader", "Font", "Mesh", "RenderTexture", "TextAsset"
        };

        /// <summary>
        /// Unset GameObject and component fields get new child objects here, down to three levels,
        /// and known asset fields get a blank asset, whereas Unity leaves missing references null;
        /// null strings, arrays and lists become empty, as Unity's serialiser also makes them.
        /// </summary>
        internal static void Fill(GameObject go, int depth)
        {
            var children = go.m_Transform.m_Children.ToArray();
            foreach (var c in go.m_Components.ToArray())
                if (!(c is Transform) && !c.m_Destroyed) FillComponent(c, depth);
            foreach (var ch in children) Fill(ch.m_GameObject, depth);
        }

        static void FillComponent(Component c, int depth)
        {
            foreach (var f in Serialized.SerializedFields(c.GetType()))
            {
                var ft = f.FieldType;
                object v;
                try { v = f.GetValue(c); } catch (Exception) { continue; }
                if (v != null && !(v is Object && (Object)v == null)) continue;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (Serialized.IsList(ft)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft == typeof(GameObject))
                {
                    if (depth >= 3) continue;
                    f.SetValue(c, new GameObject(f.Name, c.transform, true, false, true));
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (depth >= 3) continue;
                    var ct = Serialized.Concrete(ft);
                    if (ct == null) continue;
                    var g = new GameObject(f.Name, c.transform, true, false, false);
                    Component comp = typeof(Transform).IsAssignableFrom(ct) ? g.m_Transform : g.AddComponent(ct);
                    if (comp == null)
                    {
                        Engine.DestroyNow(g);
                        continue;
                    }
                    f.SetValue(c, comp);
                    Fill(g, depth + 1);
                    g.SetActive(true);
                }
                else if (typeof(Object).IsAssignableFrom(ft) && s_AssetTypes.Contains(ft.Name))
                {
                    var a = BlankAsset(ft, f.Name);
                    if (a != null) f.SetValue(c, a);
                }
            }
        }

        internal static Object BlankAsset(Type t, string name)
        {
            Object a = null;
            try
            {
                if (t.Name == "Texture" || t.Name == "Texture2D") a = new Texture2D(2, 2);
                else if (t == typeof(Sprite)) a = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
                else if (t == typeof(AudioClip)) a = AudioClip.Blank(name);
                else if (t == typeof(TextAsset)) a = new TextAsset(new byte[0]);
                else
                {
                    foreach (var ctor in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(x => x.GetParameters().Length))
                    {
                        var ps = ctor.GetParameters();
                        var args = new object[ps.Length];
                        for (int i = 0; i < ps.Length; i++)
                        {
                            var pt = ps[i].ParameterType;
                            if (pt == typeof(int)) args[i] = 2;
                            else if (pt.Name == "Shader") args[i] = pt.GetMethod("Find", new[] { typeof(string) })?.Invoke(null, new object[] { "Standard" });
                            else if (pt == typeof(string)) args[i] = name;
                            else args[i] = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                        }
                        try
                        {
                            a = (Object)ctor.Invoke(args);
                            break;
                        }
                        catch (Exception) { }
                    }
                    if ((object)a == null) a = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Placeholder " + t.Name + " " + name + ": " + e.Message);
                return null;
            }
            if ((object)a != null) a.name = name;
            return a;
        }
    }

    internal static class PrefabLoader
    {
        internal static GameObject Load(string file, string name)
        {
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + file + ": " + e.Message);
                return null;
            }
            var go = BuildNode(root, null, name, file);
            Placeholders.Fill(go, 0);
            return go;
        }

        static GameObject BuildNode(JObject node, Transform parent, string defaultName, string file)
        {
            string name = (string)node["name"] ?? defaultName;
            bool active = node["active"] == null || (bool)node["active"];
            var go = new GameObject(name, parent, true, parent == null, active);
            var comps = node["components"] as JArray;
            if (comps != null)
                foreach (var c in comps)
                {
                    var t = Serialized.FindType((string)c);
                    if (t == null) Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": unknown component " + c);
                    else if (!typeof(Transform).IsAssignableFrom(t) || t == typeof(RectTransform)) go.AddComponent(t);
                }
            var children = node["children"] as JArray;
            if (children != null)
                foreach (var ch in children.OfType<JObject>()) BuildNode(ch, go.m_Transform, "GameObject", file);
            var values = node["values"] as JObject;
            if (values != null)
                foreach (var p in values.Properties())
                {
                    object target;
                    MemberInfo m;
                    if (!Resolve(go, p.Name, file, out target, out m)) continue;
                    try
                    {
                        Serialized.SetMember(target, m, ConvertValue(p.Value, Serialized.MemberType(m)));
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": value " + p.Name + ": " + e.Message);
                    }
                }
            var refs = node["refs"] as JObject;
            if (refs != null)
                foreach (var p in refs.Properties())
                {
                    object target;
                    MemberInfo m;
                    if (!Resolve(go, p.Name, file, out target, out m)) continue;
                    string field = p.Name.Substring(p.Name.IndexOf('.') + 1);
                    var mt = Serialized.MemberType(m);
                    if (p.Value is JArray)
                    {
                        Type et = mt.IsArray ? mt.GetElementType() : Serialized.IsList(mt) ? mt.GetGenericArguments()[0] : null;
                        if (et == null) continue;
                        var items = new List<object>();
                        foreach (var item in (JArray)p.Value) items.Add(RefValue(go, item, field, et, file));
                        if (mt.IsArray)
                        {
                            var arr = Array.CreateInstance(et, items.Count);
                            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                            Serialized.SetMember(target, m, arr);
                        }
                        else
                        {
                            var list = (IList)Activator.CreateInstance(mt);
                            foreach (var i in items) list.Add(i);
                            Serialized.SetMember(target, m, list);
                        }
                    }
                    else Serialized.SetMember(target, m, RefValue(go, p.Value, field, mt, file));
                }
            return go;
        }

        static object RefValue(GameObject go, JToken token, string field, Type type, string file)
        {
            GameObject g = null;
            if (token is JObject) g = BuildNode((JObject)token, go.m_Transform, field, file);
            else if (token.Type == JTokenType.String)
            {
                var t = go.m_Transform.Find((string)token);
                if (t == null) Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": no child " + token + " for " + field);
                else g = t.m_GameObject;
            }
            if (g == null) return null;
            if (type == typeof(GameObject)) return g;
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? g.EnsureRectTransform() : g.m_Transform;
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            var c = g.GetComponent(type);
            if (c == null)
            {
                var ct = Serialized.Concrete(type);
                if (ct != null) c = g.AddComponent(ct);
            }
            return c;
        }

        static bool Resolve(GameObject go, string key, string file, out object target, out MemberInfo member)
        {
            target = null;
            member = null;
            int dot = key.IndexOf('.');
            if (dot < 0) return false;
            string comp = key.Substring(0, dot), name = key.Substring(dot + 1);
            if (comp == "GameObject") target = go;
            else if (comp == "Transform" || comp == "RectTransform") target = go.m_Transform;
            else
            {
                foreach (var c in go.m_Components)
                    if (c.GetType().Name == comp || c.GetType().FullName == comp) { target = c; break; }
                if (target == null)
                {
                    var t = Serialized.FindType(comp);
                    if (t != null) target = go.AddComponent(t);
                }
            }
            if (target != null) member = Serialized.FindMember(target.GetType(), name);
            if (target == null || member == null)
            {
                Debug.LogWarning("Prefab " + Path.GetFileName(file) + ": cannot resolve " + key);
                return false;
            }
            return true;
        }

        static float F(JToken t) { return t.Value<float>(); }

        internal static object ConvertValue(JToken tok, Type t)
        {
            if (tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (tok.Type == JTokenType.String)
                {
                    string s = ((string)tok).TrimStart('#');
                    Func<int, float> h = i => s.Length >= i + 2 ? int.Parse(s.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
                    c = new Color(h(0), h(2), h(4), h(6));
                }
                else
                {
                    var a = (JArray)tok;
                    c = new Color(F(a[0]), F(a[1]), F(a[2]), a.Count > 3 ? F(a[3]) : 1f);
                }
                if (t == typeof(Color32)) return (Color32)c;
                return c;
            }
            if (tok is JArray)
            {
                var a = (JArray)tok;
                if (t == typeof(Vector2)) return new Vector2(F(a[0]), F(a[1]));
                if (t == typeof(Vector3)) return new Vector3(F(a[0]), F(a[1]), a.Count > 2 ? F(a[2]) : 0f);
                if (t == typeof(Vector4)) return new Vector4(F(a[0]), F(a[1]), F(a[2]), a.Count > 3 ? F(a[3]) : 0f);
                if (t == typeof(Rect)) return new Rect(F(a[0]), F(a[1]), F(a[2]), F(a[3]));
                if (t == typeof(Quaternion)) return a.Count == 4 ? new Quaternion(F(a[0]), F(a[1]), F(a[2]), F(a[3])) : Quaternion.Euler(F(a[0]), F(a[1]), F(a[2]));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(t.GetElementType(), a.Count);
                    for (int i = 0; i < a.Count; i++) arr.SetValue(ConvertValue(a[i], t.GetElementType()), i);
                    return arr;
                }
                if (Serialized.IsList(t))
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var i in a) list.Add(ConvertValue(i, t.GetGenericArguments()[0]));
                    return list;
                }
            }
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, tok.Value<long>());
            if (typeof(Object).IsAssignableFrom(t) && tok.Type == JTokenType.String)
            {
                Object asset = Resources.Load((string)tok, t);
                if (asset == null && (asset = Placeholders.BlankAsset(t, (string)tok)) != null) asset.name = (string)tok;
                return asset;
            }
            return tok.ToObject(t);
        }
    }
}
