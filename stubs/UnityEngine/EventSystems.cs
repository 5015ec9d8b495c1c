// Stand-in for UnityEngine.EventSystems: the event system, pointer event data, handler interfaces and their dispatch (the host names the object under the pointer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Carries host-named UI events to handler components: the static EventSystem keeps one
    /// PointerEventData from press to release, finds the receiving object from the given one
    /// upwards, and calls its enabled handlers, logging their exceptions. Raycast picks the hit
    /// object from RectTransform rects and Canvas sorting order.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>
    /// The event system argument is ignored here, while Unity's BaseEventData keeps it.
    /// </summary>
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
    }

    // current: the scene's active EventSystem, else a hidden one with no GameObject.
    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        static PointerEventData data;
        static bool overUI, releaseFrame;
        static GameObject entered;

        /// <summary>
        /// With no enabled EventSystem in the scene, Unity's EventSystem.current is null, while
        /// this stub returns the hidden fallback.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                foreach (var g in GameObject.All(true))
                    foreach (var c in g.components) if (c is EventSystem e && e.enabled && !e.destroyed) return e;
                return fallback ?? (fallback = new EventSystem());
            }
        }

        // True while a host UI press or drag that started on an object showing a raycast-target Graphic (it or a parent) is held, through the frame it ends.
        public bool IsPointerOverGameObject() { return overUI; }

        internal static void Clear() { fallback = null; data = null; entered = null; overUI = releaseFrame = false; }

        static bool ShowsGraphic(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent) if (UI.Graphic.BlocksRaycast(t.gameObject)) return true;
            return false;
        }

        static PointerEventData Data(GameObject go, Vector2 screen)
        {
            if (data == null) data = new PointerEventData(current) { position = screen, pressPosition = screen };
            data.delta = screen - data.position;
            data.position = screen;
            return data;
        }

        static bool Usable(Component c) { return !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        // First object from go upwards (active ones) with an enabled handler T, as ExecuteEvents.GetEventHandler.
        internal static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return null;
            for (var t = go.transform; t != null; t = t.parent)
                if (t.gameObject.components.Any(c => c is T && Usable(c))) return t.gameObject;
            return null;
        }

        // Calls f on every enabled handler T of go itself; true when there was one.
        internal static bool Execute<T>(GameObject go, Action<T> f) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
                if (c is T h && Usable(c))
                {
                    any = true;
                    try { f(h); } catch (Exception e) { Engine.Fail(e, c.GetType().Name + " " + typeof(T).Name); }
                }
            return any;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> f) where T : IEventSystemHandler
        {
            var h = Handler<T>(go);
            Execute(h, f);
            return h;
        }

        // What a UI raycast hits at the screen point: the top raycast-target Graphic whose rect holds it (a higher Canvas sortingOrder, then later in the hierarchy, is on top).
        internal static GameObject Raycast(Vector2 screen)
        {
            var cam = Camera.main;
            Vector3 w = cam != null ? cam.ScreenToWorldPoint(screen) : (Vector3)screen;
            GameObject best = null;
            int bestOrder = int.MinValue;
            foreach (var g in GameObject.All(true))
            {
                // No GraphicRaycaster is looked for on the Canvas, while Unity's UI raycast only
                // hits graphics under a Canvas that has one.
                if (!(g.transform is RectTransform rt) || !UI.Graphic.BlocksRaycast(g)) continue;
                if (rt.lossyScale.x == 0 || rt.lossyScale.y == 0) continue; // scaled to nothing: no area to hit
                var p = rt.InverseTransformPoint(new Vector3(w.x, w.y, rt.position.z));
                if (!rt.rect.Contains(new Vector2(p.x, p.y))) continue;
                Canvas top = null;
                for (var t = g.transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) { top = c; if (c.overrideSorting) break; }
                }
                int order = top != null ? top.sortingOrder : 0;
                if (order >= bestOrder) { best = g; bestOrder = order; }
            }
            return best;
        }

        internal static void BeginFrame() { if (releaseFrame) { overUI = false; releaseFrame = false; } }

        internal static void Down(GameObject go, Vector2 screen)
        {
            data = null;
            var d = Data(go, screen);
            d.pressPosition = screen;
            d.eligibleForClick = true;
            overUI = go != null && ShowsGraphic(go);
            releaseFrame = false;
            if (go != null && go.activeInHierarchy)
                for (var t = go.transform; t != null; t = t.parent) Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(d));
            entered = go;
            d.pointerPress = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(d)) ?? Handler<IPointerClickHandler>(go);
            d.pointerDrag = Handler<IDragHandler>(go);
        }

        internal static void Up(GameObject go, Vector2 screen)
        {
            bool fresh = data == null;
            var d = Data(go, screen);
            Execute<IPointerUpHandler>(fresh ? Handler<IPointerUpHandler>(go) : d.pointerPress, h => h.OnPointerUp(d));
            if (entered != null && entered.activeInHierarchy)
                for (var t = entered.transform; t != null; t = t.parent) Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(d));
            entered = null;
            releaseFrame = true;
        }

        internal static void Click(GameObject go, Vector2 screen)
        {
            bool fresh = data == null;
            var d = Data(go, screen);
            var h = Handler<IPointerClickHandler>(go);
            if (h != null && (fresh || d.pointerPress == h && d.eligibleForClick))
            {
                Execute<IPointerClickHandler>(h, x => x.OnPointerClick(d));
            }
            d.eligibleForClick = false;
            d.pointerPress = null;
            releaseFrame = true;
        }

        internal static void BeginDrag(GameObject go, Vector2 screen)
        {
            var d = Data(go, screen);
            // An object with only IBeginDragHandler can become the drag target in this stub, while
            // Unity picks the drag target from IDragHandler alone, so such an object gets no
            // OnBeginDrag there.
            d.pointerDrag = Handler<IDragHandler>(go) ?? Handler<IBeginDragHandler>(go);
            if (d.pointerDrag == null) return;
            if (go != null && ShowsGraphic(go)) overUI = true;
            Execute<IBeginDragHandler>(d.pointerDrag, h => h.OnBeginDrag(d));
            d.dragging = true;
            if (d.pointerPress != null && d.pointerPress != d.pointerDrag)
            {
                Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
                d.eligibleForClick = false;
                d.pointerPress = null;
            }
        }

        internal static void Drag(GameObject go, Vector2 screen)
        {
            var d = Data(go, screen);
            if (d.dragging && d.pointerDrag != null) Execute<IDragHandler>(d.pointerDrag, h => h.OnDrag(d));
        }

        internal static void EndDrag(GameObject go, Vector2 screen)
        {
            var d = Data(go, screen);
            if (!d.dragging || d.pointerDrag == null) return;
            Execute<IEndDragHandler>(d.pointerDrag, h => h.OnEndDrag(d));
            d.dragging = false;
            d.pointerDrag = null;
            d.eligibleForClick = false;
            releaseFrame = true;
        }
    }
}
