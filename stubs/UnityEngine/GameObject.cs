// Stand-in for UnityEngine.GameObject: active state, tag, layer, components, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template, ddol;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) { transform = new Transform { go = this }; this.components.Add(transform); }
            Engine.roots.Add(this);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for a value
        /// outside that range.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return active; } internal set { active = value; } }
        public bool activeInHierarchy { get { return active && (transform.parentT == null || transform.parentT.go.activeInHierarchy); } }
        internal bool InScene { get { var r = transform.root.go; return !r.template && !r.destroyed; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) Engine.Sync(b);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (var t in g.transform.children) Collect(t.go, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                if (t.go.activeInHierarchy)
                    foreach (var c in t.go.components) if (c is T r && !c.destroyed) return r;
            return default(T);
        }

        // Calls the method of that name (any access) on every MonoBehaviour of this object, with the value when it takes one.
        public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options); }
        void Send(string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = false;
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = Engine.Method(c.GetType(), name, 1) ?? Engine.Method(c.GetType(), name, 0);
                if (m == null) continue;
                found = true;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { hasValue ? value : null } : null);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Scene objects in hierarchy order (templates of prefabs left out).
        internal static IEnumerable<GameObject> All(bool activeOnly)
        {
            var stack = new Stack<Transform>();
            foreach (var r in Engine.roots.ToArray().Reverse()) if (!r.destroyed && !r.template) stack.Push(r.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (activeOnly && !t.go.activeSelf) continue;
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // Active object by name, or by path "a/b/c" (each a child of the one before; a leading "/" means a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            if (rooted) parts = parts.Skip(1).ToArray();
            string last = parts[parts.Length - 1];
            foreach (var g in All(true))
            {
                if (g.name != last) continue;
                var t = g.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--) { t = t.parentT; if (t == null || t.go.name != parts[i]) break; }
                if (i < 0 && (!rooted || t.parentT == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives null here, the same as a defined tag that no active object
        /// carries. Unity instead throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return All(true).FirstOrDefault(g => g.tag == tag); }
    }
}
