using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builders the scene and prefab layouts use in place of Unity's scene files.
public static class Layout
{
    // A new object under parent (null: scene root) with the given components.
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    // A new object holding a T; a UI object (RectTransform) when T is UI or the parent is.
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return (T)Make(name, typeof(T), parent);
    }

    // A new UI object (RectTransform) under parent.
    public static RectTransform UI(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, parent);
        RectTransform rt = go.AddComponent<RectTransform>();
        Place(rt, x, y);
        return rt;
    }

    // A button (with an Image) calling onClick, as a scene's OnClick list would.
    public static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        return Btn(UI(name, parent).gameObject, onClick);
    }

    // Makes an existing object a button: adds a Button (and an Image when it has no graphic).
    public static Button Btn(GameObject go, UnityAction onClick)
    {
        Button b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        Graphic(b);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static Button Btn(Component c, UnityAction onClick) { return Btn(c.gameObject, onClick); }

    // Puts a UI object at (x, y) canvas pixels.
    public static void Place(Component c, float x, float y, float w = 100, float h = 100)
    {
        RectTransform rt = (RectTransform)c.transform;
        rt.localPosition = new Vector3(x, y, 0);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
    }

    // Main Camera (orthographic), EventSystem and the Canvas (named and tagged); returns the canvas.
    public static Transform Scene()
    {
        Camera cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 5.68f;
        cam.transform.position = new Vector3(0, 0, -10);
        Add<EventSystem>("EventSystem");
        return Canvas(null);
    }

    // A canvas named and tagged "Canvas"; 100 UI pixels are one world unit, as the camera sees them.
    public static Transform Canvas(Transform parent)
    {
        RectTransform rt = UI("Canvas", parent);
        rt.gameObject.tag = "Canvas";
        rt.gameObject.AddComponent<Canvas>();
        rt.sizeDelta = new Vector2(768, 1136);
        if (parent == null) rt.localScale = new Vector3(0.01f, 0.01f, 1);
        return rt;
    }

    // A full-screen UI root (768 x 1136 canvas pixels).
    public static RectTransform Full(GameObject root)
    {
        RectTransform rt = root.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(768, 1136);
        return rt;
    }

    // The dimming mask behind a dialog; it takes the taps that miss the dialog.
    public static Image Mask(GameObject root)
    {
        Image mask = Add<Image>("mask", root.transform);
        Place(mask, 0, 0, 768, 1136);
        mask.color = new Color(0, 0, 0, 0.5f);
        return mask;
    }

    // A BasePopUp prefab: full-screen root, mask, then the animated panel "container"; every
    // graphic but the mask takes no taps while it animates.
    public static T Popup<T>(GameObject root) where T : BasePopUp
    {
        Full(root);
        root.AddComponent<AnimDisables>().mask = Mask(root);
        T p = root.AddComponent<T>();
        p.container = UI("container", root.transform);
        p.container.sizeDelta = new Vector2(640, 900);
        return p;
    }

    // A graphic T at (x, y) on the popup's panel, made a button calling onClick.
    public static T Button<T>(string name, BasePopUp p, float x, float y, UnityAction onClick) where T : Graphic
    {
        T g = Add<T>(name, p.container);
        Place(g, x, y);
        Btn(g, onClick);
        return g;
    }

    // Gives every still-empty Object-typed public or [SerializeField] field of c (up to
    // MonoBehaviour) a new child of parent (default: c's object) named after the field: a
    // component of the field's type, a GameObject, a Transform, or a placeholder asset.
    public static T Fill<T>(T c, Transform parent = null) where T : Component
    {
        parent = parent ?? c.transform;
        for (Type t = c.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                if (f.IsNotSerialized || f.IsInitOnly || !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if ((Object)f.GetValue(c) != null) continue;
                f.SetValue(c, Make(f.Name, f.FieldType, parent));
            }
        }
        return c;
    }

    static Object Make(string name, Type type, Transform parent)
    {
        if (type == typeof(GameObject)) return Obj(name, parent);
        if (!typeof(Component).IsAssignableFrom(type)) return Resources.Load(name, type);
        bool ui = parent is RectTransform || type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI";
        GameObject go = ui ? UI(name, parent).gameObject : Obj(name, parent);
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        Component c = go.AddComponent(Concrete(type));
        if (c is Selectable) Graphic((Selectable)c);
        return c;
    }

    // A selectable needs a graphic to be hit: an Image unless the object has one.
    static void Graphic(Selectable s)
    {
        if (s.GetComponent<Graphic>() == null) s.gameObject.AddComponent<Image>();
        s.targetGraphic = s.GetComponent<Graphic>();
    }

    static Type Concrete(Type t)
    {
        if (!t.IsAbstract) return t;
        if (t == typeof(Collider2D)) return typeof(BoxCollider2D);
        if (t == typeof(Graphic) || t == typeof(MaskableGraphic)) return typeof(Image);
        if (t == typeof(Renderer)) return typeof(SpriteRenderer);
        throw new ArgumentException("no concrete type for " + t);
    }

    // Adds to a page's or popup's preload list: sprites and textures by path.
    public static void Preload(BasePageManager p, string[] sprites, params string[] textures)
    {
        List<BasePageManager.Asset> list = new List<BasePageManager.Asset>(p.preLoadTextures ?? new BasePageManager.Asset[0]);
        foreach (string s in sprites ?? new string[0])
            list.Add(new BasePageManager.Asset { path = s, type = BasePageManager.AssetType.Sprite });
        foreach (string s in textures)
            list.Add(new BasePageManager.Asset { path = s, type = BasePageManager.AssetType.Texture2D });
        p.preLoadTextures = list.ToArray();
    }

    // The first object named name (or path a/b/c) under root, inactive ones included.
    public static Transform Child(Transform root, string path)
    {
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
        {
            if (t != root && Player.PathMatches(t, path)) return t;
        }
        return null;
    }
}

// Stands in for an animation clip's event: once the Animator on this object is playing (enabled
// and active), calls method on the object's scripts after time seconds.
public class ClipEvent : MonoBehaviour
{
    public string method;
    public float time;
    float m_Started = -1;

    void Update()
    {
        if (m_Started < 0 && GetComponent<Animator>() && GetComponent<Animator>().isActiveAndEnabled) m_Started = Time.time;
        if (m_Started >= 0 && Time.time - m_Started >= time)
        {
            enabled = false;
            SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// Stands in for a popup prefab's animDisables list: once the prefab is built, every graphic of the
// popup that takes raycasts, but its mask.
public class AnimDisables : MonoBehaviour
{
    public Graphic mask;

    void Awake()
    {
        GetComponent<BasePopUp>().animDisables = GetComponentsInChildren<Graphic>(true).Where(g => g != mask && g.raycastTarget).ToArray();
    }
}
