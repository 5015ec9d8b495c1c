// Stand-in for the Unity player loop: the host API (scenes, prefabs, frames, input, UI events) and the runtime behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the player loop from the host side: Run steps fixed frames, and each Frame walks the
    /// shared static lists (live behaviours, coroutines, invokes, delayed destroys) in Unity's
    /// callback order, then loads a scene requested during it. Scenes and prefabs are registered as
    /// build callbacks, and building counts nested builds so that Refresh and Sync hold back Awake
    /// and OnEnable until a layout is complete. Instantiate either rebuilds a registered prefab and
    /// picks out the matching object, or clones a live hierarchy and copies fields by reflection,
    /// remapping references into the copy. Reset empties every list and static cache but keeps
    /// registrations.
    /// </summary>
    public static class Engine
    {
        // Every line a person would see or hear; tests swap it.
        public static Action<string> Print = Console.WriteLine;
        // Raised by Reset after every object is gone, for static state elsewhere.
        public static event Action Resetting;
        // Once a frame after the Update calls and coroutines, before LateUpdate (DOTween hooks it).
        public static event Action Updating;

        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> live = new List<Behaviour>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly Queue<Action> uiQueue = new Queue<Action>();
        internal static int building;
        internal static string pendingScene;

        // Registers the layout of a scene; build creates its objects (new GameObject, AddComponent, set fields).
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        // Registers the layout of a prefab; build fills the given root (already named after the prefab).
        public static void RegisterPrefab(string name, Action<GameObject> build) { prefabs[name] = build; templates.Remove(name); }

        // Runs seconds of frames (at least one).
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds * 30));
            for (int i = 0; i < n; i++) Frame();
        }

        // One frame of 1/30 s: input, UI events, Start, Update, Updating (tweens, as DOTween updates among the Updates), coroutines and invokes, LateUpdate, end of frame.
        public static void Frame()
        {
            Time.Advance();
            Input.Advance();
            EventSystem.BeginFrame();
            while (uiQueue.Count > 0) uiQueue.Dequeue()();
            foreach (var b in live.ToArray())
                if (!b.destroyed && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    var m = Magic(b.GetType(), "Start");
                    if (m == null) continue;
                    object r = Call(b, m, null);
                    if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            Each("Update");
            Updating?.Invoke();
            double now = Time.timeD;
            foreach (var r in routines.ToArray())
                if (!r.done && r.Due(now)) r.Step();
            foreach (var iv in invokes.ToArray())
                for (int k = 0; k < 100 && !iv.cancelled && iv.due <= now + 1e-6; k++)
                {
                    if (iv.rate > 0) iv.due += iv.rate; else iv.cancelled = true;
                    var m = Method(iv.owner.GetType(), iv.name, 0);
                    // An invoke whose method name is not found is skipped silently in this stub,
                    // while Unity logs an error that the method couldn't be called.
                    if (m != null) Call(iv.owner, m, null);
                }
            invokes.RemoveAll(i => i.cancelled);
            Each("LateUpdate");
            foreach (var r in routines.ToArray())
                if (!r.done && r.wait == Routine.EndOfFrame) r.Step();
            routines.RemoveAll(r => r.done);
            for (int pass = 0; pass < 10 && doomed.Count > 0; pass++)
            {
                var due = doomed.Where(d => d.Value <= Time.timeD + 1e-6).ToList();
                if (due.Count == 0) break;
                doomed.RemoveAll(d => d.Value <= Time.timeD + 1e-6);
                foreach (var d in due) Kill(d.Key);
            }
            live.RemoveAll(b => b.destroyed);
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadNow(s);
            }
        }

        static void Each(string name)
        {
            foreach (var b in live.ToArray())
            {
                if (b.destroyed || !b.started || !b.isActiveAndEnabled) continue;
                var m = Magic(b.GetType(), name);
                if (m != null) Call(b, m, null);
            }
        }

        // Destroys every object (DontDestroyOnLoad ones too), clears time, input, PlayerPrefs cache; raises Resetting; keeps registrations.
        public static void Reset()
        {
            pendingScene = null;
            for (int pass = 0; pass < 5 && roots.Count > 0; pass++)
                foreach (var r in roots.ToArray()) Kill(r);
            roots.Clear();
            foreach (var t in templates.Values) t.destroyed = true;
            templates.Clear();
            live.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); uiQueue.Clear();
            building = 0;
            Resources.cache.Clear();
            SceneManager.active = "";
            Time.Clear();
            Input.Clear();
            EventSystem.Clear();
            PlayerPrefs.Drop();
            Assets.ResetStatics();
            Resetting?.Invoke();
        }

        // Raw pointer (mouse button 0, and touch 0 on a phone), seen by Input from the next Frame.
        public static void PointerDown(Vector2 screen) { Input.SetPointer(screen, true); }
        public static void PointerMove(Vector2 screen) { Input.SetPointer(screen, Input.pointerDown); }
        public static void PointerUp() { Input.SetPointer(Input.pointerPos, false); }
        // Explicit touches, finger ids 0..n-1, from the next Frame (phases Began/Moved/Stationary, Ended when lifted); the mouse follows touch 0; empty = none; PointerDown/Move/Up go back to the pointer.
        public static void SetTouches(params Vector2[] screen) { Input.SetTouches(screen); }
        // GetKeyDown(key) true during the next Frame only.
        public static void KeyDown(KeyCode key) { Input.PressKey(key); }

        // UI events as Unity's EventSystem sends them, queued and dispatched at the next Frame right after Input is updated.
        // Down/Up/Click go to the first active object from go upwards with an enabled handler (ExecuteEvents.ExecuteHierarchy);
        // drags go to the first object from go upwards that handles IDragHandler. One PointerEventData lives from down to up.
        public static void UIPointerDown(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.Down(go, screen)); }
        public static void UIPointerUp(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.Up(go, screen)); }
        public static void UIClick(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.Click(go, screen)); }
        public static void UIBeginDrag(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.BeginDrag(go, screen)); }
        public static void UIDrag(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.Drag(go, screen)); }
        public static void UIEndDrag(GameObject go, Vector2 screen) { uiQueue.Enqueue(() => EventSystem.EndDrag(go, screen)); }

        // The object a UI raycast at that screen point hits (see EventSystem.Raycast), or null.
        public static GameObject RaycastUI(Vector2 screen) { return EventSystem.Raycast(screen); }
        // Root objects of the loaded scene and DontDestroyOnLoad ones, in hierarchy order.
        public static IEnumerable<GameObject> Roots() { return roots.Where(g => !g.destroyed).ToArray(); }
        // The PlayerPrefs as saved, sorted by key.
        public static IEnumerable<KeyValuePair<string, object>> Prefs() { return PlayerPrefs.Data.OrderBy(p => p.Key, StringComparer.Ordinal).ToArray(); }

        // ---- runtime ----

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) { Print("no scene layout: " + name); return; }
            foreach (var r in roots.ToArray()) if (!r.ddol) Kill(r);
            SceneManager.active = name;
            Build(build);
            Print("scene loaded: " + name);
            foreach (var r in roots.ToArray()) Refresh(r);
        }

        internal static void Build(Action build)
        {
            building++;
            try { build(); }
            catch (Exception e) { Fail(e, "layout"); }
            finally { building--; }
        }

        internal static GameObject Template(string name)
        {
            if (templates.TryGetValue(name, out var t) && !t.destroyed) return t;
            if (!prefabs.TryGetValue(name, out var build)) return null;
            t = new GameObject(name) { template = true };
            roots.Remove(t);
            templates[name] = t;
            Build(() => build(t));
            return t;
        }

        internal static GameObject BuildPrefab(string name)
        {
            var g = new GameObject(name);
            Build(() => prefabs[name](g));
            g.name = name + "(Clone)";
            Print("prefab: " + name);
            return g;
        }

        internal static void Destroy(Object o, float delay)
        {
            if (o == null || (o is GameObject g && g.template)) return;
            doomed.Add(new KeyValuePair<Object, double>(o, Time.timeD + Math.Max(0, delay)));
        }

        internal static void Kill(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                Teardown(g);
                MarkDestroyed(g);
                if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
                roots.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored in this stub, while Unity logs an
                // error that a Transform can't be destroyed and the GameObject should be destroyed
                // instead.
                if (c is Transform) return;
                Finish(c);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Teardown(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Finish(c);
            foreach (var t in g.transform.children.ToArray()) Teardown(t.gameObject);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var t in g.transform.children) MarkDestroyed(t.gameObject);
        }

        static void Finish(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (b.onEnabled) { b.onEnabled = false; CallMagic(b, "OnDisable"); }
            StopAll(b);
            if (b.awoken) { b.awoken = false; CallMagic(b, "OnDestroy"); }
        }

        internal static void StopAll(Behaviour b)
        {
            foreach (var r in routines) if (r.owner == b) r.Finish();
            foreach (var i in invokes) if (i.owner == b) i.cancelled = true;
        }

        // Brings the awake/enabled state of every behaviour in go's hierarchy in line with where it now is.
        internal static void Refresh(GameObject go)
        {
            if (building > 0 || go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) Sync(b);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Sync(Behaviour b)
        {
            if (building > 0 || b.destroyed || b.go == null) return;
            bool active = b.go.activeInHierarchy && b.go.InScene;
            if (active && !b.awoken)
            {
                b.awoken = true;
                live.Add(b);
                CallMagic(b, "Awake");
                if (b.destroyed) return;
                active = b.go.activeInHierarchy && b.go.InScene;
            }
            bool on = active && b.enabled;
            if (on && !b.onEnabled) { b.onEnabled = true; CallMagic(b, "OnEnable"); }
            else if (!on && b.onEnabled) { b.onEnabled = false; CallMagic(b, "OnDisable"); }
            if (!active && !b.destroyed) StopAll(b);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        // The most-derived instance method of that name (any access) taking argc parameters, or -1 for any count.
        internal static MethodInfo Method(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && (argc < 0 || x.GetParameters().Length == argc));
                if (m != null) break;
            }
            return methodCache[key] = m;
        }

        internal static MethodInfo Magic(Type type, string name) { return Method(type, name, 0); }

        internal static void CallMagic(Behaviour b, string name)
        {
            var m = Magic(b.GetType(), name);
            if (m != null) Call(b, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Fail(e.InnerException, m.DeclaringType.Name + "." + m.Name); }
            catch (ArgumentException e) { Fail(e, m.DeclaringType.Name + "." + m.Name); }
            return null;
        }

        // An exception in game code is logged and the frame goes on, as in Unity.
        internal static void Fail(Exception e, string where)
        {
            Print("log: exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, bool stays, bool place = false, Vector3 pos = default, Quaternion rot = default) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original is GameObject og ? og : original is Component oc ? oc.go : null;
            if (srcGo == null) return (T)CloneAsset(original);
            var root = srcGo.transform.root.gameObject;
            GameObject copy;
            Object result;
            building++;
            try
            {
                if (root.template)
                {
                    var fresh = BuildPrefab(root.name);
                    var path = new List<int>();
                    for (var t = srcGo.transform; t != root.transform; t = t.parentT) path.Insert(0, t.GetSiblingIndex());
                    var tg = fresh.transform;
                    foreach (int i in path) tg = tg.GetChild(i);
                    copy = srcGo == root ? fresh : tg.gameObject;
                    if (copy != fresh) copy.transform.SetParent(null, false);
                    if (copy != fresh) { Kill(fresh); copy.name = srcGo.name + "(Clone)"; }
                    result = original is Component c ? Same(c, copy) : copy;
                }
                else
                {
                    var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                    copy = CloneTree(srcGo, null, map);
                    foreach (var kv in map.ToArray())
                        if (kv.Key is Component sc && !(sc is Transform)) CopyFields((Component)kv.Value, sc, map);
                    copy.name = srcGo.name + "(Clone)";
                    result = (Object)map[original];
                }
                if (parent != null) copy.transform.SetParent(parent, stays);
                if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
            }
            finally { building--; }
            if (building == 0) Refresh(copy);
            return (T)result;
        }

        static Component Same(Component c, GameObject copy)
        {
            var list = c.go.components.Where(x => x.GetType() == c.GetType()).ToList();
            var other = copy.components.Where(x => x.GetType() == c.GetType()).ToList();
            int i = list.IndexOf(c);
            return i >= 0 && i < other.Count ? other[i] : null;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            g.activeSelf = src.activeSelf;
            map[src] = g;
            foreach (var c in src.components)
            {
                Component cc;
                if (c is Transform st)
                {
                    var t = (Transform)st.CloneRaw();
                    t.children = new List<Transform>();
                    t.parentT = null;
                    g.transform = t;
                    cc = t;
                }
                else cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = g;
                cc.destroyed = false;
                g.components.Add(cc);
                map[c] = cc;
            }
            if (parent != null) { roots.Remove(g); g.transform.parentT = parent; parent.children.Add(g.transform); }
            foreach (var ch in src.transform.children) CloneTree(ch.gameObject, g.transform, map);
            return g;
        }

        static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        // Unity copies serialized fields; the engine's own types here are copied whole. References into the copy are remapped.
        static void CopyFields(Component dst, Component src, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabledRaw;
            for (var t = src.GetType(); !core.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsLiteral || f.IsInitOnly && t.Assembly != typeof(Object).Assembly) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map, engine));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType
                || t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Remap(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out var nt)
                    ? Delegate.CreateDelegate(t, nt, x.Method, false) ?? x : x).ToArray());
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(a.GetValue(i), map, engine), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var x in (IList)v) nl.Add(Remap(x, map, engine));
                return nl;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            if (!(t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false))) return engine ? v : null;
            var copy = cloneMethod.Invoke(v, null);
            map[v] = copy;
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(All))
                    if (!f.IsLiteral) f.SetValue(copy, Remap(f.GetValue(v), map, true));
            return copy;
        }

        static readonly MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        static Object CloneAsset(Object o)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var c = (Object)o.CloneRaw();
            c.destroyed = false;
            for (var bt = o.GetType(); bt != typeof(Object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(All))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(c, Remap(f.GetValue(o), map, true));
            c.name = o.name + "(Clone)";
            return c;
        }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerator yields are pushed) and what it waits for.
    internal sealed class Routine
    {
        internal const int Frame = 0, Seconds = 1, EndOfFrame = 2, Other = 3;
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string name;
        internal Coroutine handle;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int wait, frame;
        internal double until;
        internal Coroutine waitFor;
        internal bool done;

        internal bool Due(double now)
        {
            switch (wait)
            {
                case Frame: return Time.frameCount >= frame;
                case Seconds: return now + 1e-6 >= until;
                case Other: return waitFor.done;
                default: return false;
            }
        }

        internal void Finish() { done = true; handle.done = true; }

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed) { Finish(); return; }
                if (stack.Count == 0)
                {
                    Finish();
                    foreach (var r in Engine.routines.ToArray())
                        if (!r.done && r.wait == Other && r.waitFor == handle) r.Step();
                    return;
                }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Fail(e, owner.GetType().Name + " coroutine"); Finish(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                waitFor = null;
                switch (y)
                {
                    case WaitForSeconds w: wait = Seconds; until = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: wait = EndOfFrame; return;
                    case Coroutine c: if (c.done) continue; wait = Other; waitFor = c; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: wait = Frame; frame = Time.frameCount + 1; return;
                }
            }
        }
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour owner;
        internal string name;
        internal double due;
        internal float rate;
        internal bool cancelled;
    }
}
