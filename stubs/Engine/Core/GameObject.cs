// Stand-in for UnityEngine.GameObject: components, activation, hierarchy search and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;
        internal bool m_DontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null, false, false, true) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, Transform parent, bool rect, bool template, bool active)
        {
            m_Name = name ?? "";
            m_ActiveSelf = active;
            var t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            if (parent != null) t.Attach(parent);
            else if (template) m_IsTemplate = true;
            else Engine.AddRoot(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is stored here, whereas Unity only accepts layers 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and null becomes "Untagged", whereas Unity throws when the tag is
        /// not defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        /// <summary>
        /// This is a plain string comparison, whereas Unity logs an error when the compared tag is
        /// not defined.
        /// </summary>
        public bool CompareTag(string t) { return m_Tag == t; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                var g = this;
                while (true)
                {
                    if (!g.m_ActiveSelf) return false;
                    var p = g.m_Transform.m_Parent;
                    if (p == null) return !g.m_IsTemplate;
                    g = p.m_GameObject;
                }
            }
        }

        internal bool activeInTree
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// DisallowMultipleComponent is not checked here, so a second instance of such a type is
        /// added. Unity refuses to add it and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (m_Destroyed || type == null) return null;
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return EnsureRectTransform();
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName + " to " + name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            string ns = type.Namespace ?? "";
            if (ns.StartsWith("UnityEngine.UI") || ns.StartsWith("UnityEngine.EventSystems") || type.Name == "Canvas") EnsureRectTransform();
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            var b = c as Behaviour;
            if (b != null)
            {
                Engine.Register(b);
                Engine.UpdateState(b);
            }
            return c;
        }

        internal RectTransform EnsureRectTransform()
        {
            var old = m_Transform;
            var rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_AnchoredPosition = new Vector2(old.m_LocalPosition.x, old.m_LocalPosition.y);
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(this, includeInactive, results, false);
        }

        static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list, bool first)
        {
            if (!includeInactive && !go.activeInTree) return false;
            foreach (var c in go.m_Components)
                if (c is T)
                {
                    list.Add((T)(object)c);
                    if (first) return true;
                }
            foreach (var ch in go.m_Transform.m_Children)
                if (CollectInChildren(ch.m_GameObject, includeInactive, list, first) && first) return true;
            return false;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInTree) continue;
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInTree) list.AddRange(t.m_GameObject.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (var r in Engine.Roots())
                {
                    if (r.name != rootName || !r.activeInHierarchy) continue;
                    if (slash < 0) return r;
                    var t = r.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            return Engine.FindActive(name, 1);
        }

        /// <summary>
        /// A tag that is not defined simply gives an empty array in this stub, whereas Unity throws
        /// for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var g in Engine.Hierarchy()) if (g.m_Tag == tag && g.activeInHierarchy) list.Add(g);
            return list.ToArray();
        }

        public static GameObject FindWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Engine.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            var all = new List<GameObject>();
            Engine.Collect(this, all);
            foreach (var g in all) if (g.activeInHierarchy && Engine.Send(g, methodName, parameter)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        internal override string GetName() { return m_GameObject == null ? m_Name : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject == null) m_Name = value; else m_GameObject.name = value; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_EnabledState;
        internal bool m_Started;
        internal long m_EnableTick = -1;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && !m_Destroyed) Engine.UpdateState(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            return CoroutineRunner.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var e = Engine.Invoke(this, m, value) as IEnumerator;
            return e == null ? null : CoroutineRunner.Start(this, e, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { CoroutineRunner.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { CoroutineRunner.Stop(this, routine); }
        public void StopCoroutine(string methodName) { CoroutineRunner.Stop(this, methodName); }
        public void StopAllCoroutines() { CoroutineRunner.StopAll(this); }

        public void Invoke(string methodName, float time) { CoroutineRunner.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { CoroutineRunner.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { CoroutineRunner.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { CoroutineRunner.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return CoroutineRunner.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return CoroutineRunner.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
