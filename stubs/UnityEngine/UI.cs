// Stand-in for UnityEngine.UI: Graphic, Image, RawImage, Text, Selectable, Button, Toggle, mesh effects and VertexHelper.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMat;
        Material mat;
        Color col = Color.white;
        public virtual Color color { get => col; set { col = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public static Material defaultGraphicMaterial => defaultMat ?? (defaultMat = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
        public virtual Material material { get => mat ?? defaultGraphicMaterial; set => mat = value; }
        public virtual Texture mainTexture => null;
        float crAlpha = 1;
        Coroutine fade;
        // The alpha of the graphic's CanvasRenderer, which CrossFadeAlpha drives (shown alpha = color.a * canvasAlpha).
        public float canvasAlpha => crAlpha;
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (fade != null) StopCoroutine(fade);
            fade = null;
            if (duration <= 0 || !gameObject.activeInHierarchy) crAlpha = alpha;
            else fade = StartCoroutine(Fade(crAlpha, alpha, duration, ignoreTimeScale));
        }
        IEnumerator Fade(float from, float to, float duration, bool unscaled)
        {
            for (float t = 0; t < duration;)
            {
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                crAlpha = Mathf.Lerp(from, to, t / duration);
                yield return null;
            }
        }
        /// <summary>
        /// These dirty marks do nothing in this stub, where Unity queues the graphic on its canvas
        /// for a layout, mesh or material rebuild.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }

        // True when go shows an active, enabled raycast target that no CanvasGroup above lets through.
        internal static bool BlocksRaycast(GameObject go)
        {
            foreach (var g in go.GetComponents<Graphic>())
                if (g.isActiveAndEnabled && g.raycastTarget && CanvasGroup.Allows(go, c => c.blocksRaycasts)) return true;
            return false;
        }

        // The mesh is not drawn; it is built on request: the graphic's own quads, then its enabled mesh effects.
        public List<UIVertex> vertexStream
        {
            get
            {
                var vh = new VertexHelper();
                OnPopulateMesh(vh);
                foreach (var m in GetComponents<IMeshModifier>())
                    if (!(m is Behaviour b) || b.enabled) m.ModifyMesh(vh);
                var list = new List<UIVertex>();
                vh.GetUIVertexStream(list);
                return list;
            }
        }
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform != null ? rectTransform.rect : new Rect(-50, -50, 100, 100);
            vh.AddQuad(r.xMin, r.yMax, r.xMax, r.yMin, color);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        Sprite sprite_, override_;
        float fill = 1;
        public Sprite sprite { get => sprite_; set { sprite_ = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => override_ ?? sprite_; set => override_ = value; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // The 100 is the canvas reference pixels per unit, fixed in this stub, where Unity's
            // Image reads it from its canvas.
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) * (100f / s.pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
        public override void SetNativeSize()
        {
            if (texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string text_ = "";
        public virtual string text { get => text_; set { text_ = value ?? ""; SetVerticesDirty(); } }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1;
        public bool supportRichText { get; set; } = true;

        // One quad per visible character, set left to right on one line.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, fontSize);
            // Each glyph is a box 0.6 × fontSize wide on a single line, with no font, wrapping,
            // alignment or rich-text parsing; Unity lays text out from its assigned font.
            float w = fontSize * 0.6f, x = r.xMin, top = r.center.y + fontSize * 0.5f;
            foreach (char c in text_)
            {
                if (!char.IsWhiteSpace(c)) vh.AddQuad(x, top, x + w, top - fontSize, color);
                x += w;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        // interactable, and no enabled CanvasGroup above turns interaction off
        public virtual bool IsInteractable() => interactable && CanvasGroup.Allows(gameObject, g => g.interactable);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// This stub ignores which pointer button clicked, where Unity's Button reacts only to the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>
        /// Setting isOn here does not fade graphic in or out, which Unity's Toggle does.
        /// </summary>
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(on); } }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected BaseMeshEffect() { }
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1;
        public static UIVertex simpleVert => new UIVertex { normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = Color.white };
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
        public void AddVert(UIVertex v) { verts.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            var v = UIVertex.simpleVert; v.position = position; v.color = color; v.uv0 = uv0; verts.Add(v);
        }
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] q)
        {
            int n = verts.Count;
            verts.AddRange(q);
            AddTriangle(n, n + 1, n + 2); AddTriangle(n + 2, n + 3, n);
        }
        // Corners top-left, top-right, bottom-right, bottom-left.
        internal void AddQuad(float l, float t, float r, float b, Color c)
        {
            int n = verts.Count;
            AddVert(new Vector3(l, t), c, new Vector2(0, 1)); AddVert(new Vector3(r, t), c, new Vector2(1, 1));
            AddVert(new Vector3(r, b), c, new Vector2(1, 0)); AddVert(new Vector3(l, b), c, new Vector2(0, 0));
            AddTriangle(n, n + 1, n + 2); AddTriangle(n + 2, n + 3, n);
        }
        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            int n = verts.Count;
            verts.AddRange(stream);
            for (int i = 0; i < stream.Count; i++) indices.Add(n + i);
        }
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
        public void Dispose() { Clear(); }
    }
}
