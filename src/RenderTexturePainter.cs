using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints on the CPU into renderTexture (shown through canvasMat): a round brush paints or erases,
/// and where it painted the canvas shows the current sourceTexture (white when none), a new source
/// from the next frame; ClickDraw's stamps keep their colours. No shader runs. The canvas covers
/// the RectTransform's rect, or width/100 x height/100 local units on a plain transform (100 canvas
/// pixels a unit).
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public int width = 256;
    public int height = 256;
    // Brush diameter in canvas pixels at brushScale 1.
    public float brushSize = 48;
    public float brushScale = 1;
    public Texture2D sourceTexture;
    // When set, paint lands only where this texture is not transparent.
    public Texture maskTexture;
    public bool isErase;
    [HideInInspector] public RenderTexture renderTexture;
    [HideInInspector] public Material canvasMat;
    [HideInInspector] public Material penMat;
    [HideInInspector] public bool isInited;

    // Painters by canvas, so ClickDraw can stamp one painter's canvas onto another.
    static readonly List<RenderTexturePainter> s_painters = new List<RenderTexturePainter>();
    Texture2D m_buffer;
    Color32[] m_pixels;
    bool[] m_painted;
    // Painted by the brush: the pixel follows the source; m_pixels holds it in m_shownSource.
    bool[] m_showsSource;
    Texture2D m_shownSource;
    bool m_stroke;
    Vector2 m_last;

    public void Init()
    {
        renderTexture = new RenderTexture(width, height, 0);
        m_buffer = new Texture2D(width, height, TextureFormat.ARGB32, false);
        m_pixels = new Color32[width * height];
        m_painted = new bool[width * height];
        m_showsSource = new bool[width * height];
        canvasMat = new Material(Shader.Find("Painter/Canvas"));
        canvasMat.mainTexture = renderTexture;
        penMat = new Material(Shader.Find("Painter/Pen"));
        Renderer r = GetComponent<Renderer>();
        if (r)
            r.material = canvasMat;
        s_painters.RemoveAll(p => !p);
        if (!s_painters.Contains(this))
            s_painters.Add(this);
        isInited = true;
        Push();
    }

    /// <summary>
    /// Stamps the brush at the screen point, joined to the previous point of the stroke.
    /// </summary>
    public void Drawing(Vector3 screenPos)
    {
        if (!isInited)
            return;
        Vector2 p = ToCanvas(screenPos, Camera.main);
        float r = Mathf.Max(0.5f, brushSize * brushScale * 0.5f);
        int steps = m_stroke ? Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(m_last, p) / (r * 0.5f))) : 1;
        for (int i = 1; i <= steps; i++)
        {
            Vector2 c = m_stroke ? Vector2.Lerp(m_last, p, (float)i / steps) : p;
            for (int y = Mathf.Max(0, (int)(c.y - r)); y <= Mathf.Min(height - 1, (int)(c.y + r)); y++)
            {
                for (int x = Mathf.Max(0, (int)(c.x - r)); x <= Mathf.Min(width - 1, (int)(c.x + r)); x++)
                {
                    if ((x - c.x) * (x - c.x) + (y - c.y) * (y - c.y) <= r * r)
                        Paint(x, y, isErase);
                }
            }
        }
        m_stroke = true;
        m_last = p;
        Push();
    }

    /// <summary>
    /// Ends the stroke: the next Drawing starts a new one.
    /// </summary>
    public void EndDraw()
    {
        m_stroke = false;
    }

    /// <summary>
    /// Stamps material's texture (another painter's canvas, or a Texture2D) into target (a painter's
    /// canvas), centred on screenPos as seen by cam and scaled by scale; alpha blended over.
    /// </summary>
    public void ClickDraw(Vector3 screenPos, Camera cam, RenderTexture target, float scale, Material material)
    {
        RenderTexturePainter dst = s_painters.Find(p => p && p.isInited && p.renderTexture == target);
        if (!dst || material == null || scale <= 0)
            return;
        RenderTexturePainter src = s_painters.Find(p => p && p.isInited && p.canvasMat == material);
        Color32[] sp;
        bool[] sm = null;
        int sw, sh;
        if (src)
        {
            sp = src.m_pixels;
            sm = src.m_painted;
            sw = src.width;
            sh = src.height;
        }
        else
        {
            Texture2D tex = material.mainTexture as Texture2D;
            if (!tex)
                return;
            sp = tex.GetPixels32();
            sw = tex.width;
            sh = tex.height;
        }
        Vector2 c = dst.ToCanvas(screenPos, cam);
        int x0 = Mathf.RoundToInt(c.x - sw * scale / 2), y0 = Mathf.RoundToInt(c.y - sh * scale / 2);
        for (int y = Mathf.Max(0, y0); y < Mathf.Min(dst.height, y0 + (int)(sh * scale)); y++)
        {
            for (int x = Mathf.Max(0, x0); x < Mathf.Min(dst.width, x0 + (int)(sw * scale)); x++)
            {
                int s = Mathf.Min(sh - 1, (int)((y - y0) / scale)) * sw + Mathf.Min(sw - 1, (int)((x - x0) / scale));
                if (sm != null ? !sm[s] : sp[s].a == 0)
                    continue;
                int i = y * dst.width + x;
                Color a = sp[s], b = dst.m_pixels[i];
                Color o = Color.Lerp(b, a, a.a);
                o.a = a.a + b.a * (1 - a.a);
                dst.m_pixels[i] = o;
                dst.m_painted[i] = true;
                dst.m_showsSource[i] = false;
            }
        }
        dst.Push();
    }

    public void ClearCanvas()
    {
        if (!isInited)
            return;
        Array.Clear(m_pixels, 0, m_pixels.Length);
        Array.Clear(m_painted, 0, m_painted.Length);
        Array.Clear(m_showsSource, 0, m_showsSource.Length);
        Push();
    }

    /// <summary>
    /// Back to the state after Init: empty, no stroke, painting (not erasing).
    /// </summary>
    public void ResetCanvas()
    {
        isErase = false;
        m_stroke = false;
        ClearCanvas();
    }

    /// <summary>
    /// Fills the whole canvas as if painted everywhere.
    /// </summary>
    public void ShowScribbleComplete()
    {
        if (!isInited)
            return;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
                Paint(x, y, false);
        }
        Push();
    }

    /// <summary>
    /// The share of the canvas painted so far, 0 to 1.
    /// </summary>
    public float PaintedRatio()
    {
        if (!isInited)
            return 0;
        int n = 0;
        foreach (bool b in m_painted)
        {
            if (b)
                n++;
        }
        return (float)n / m_painted.Length;
    }

    Vector2 ToCanvas(Vector3 screenPos, Camera cam)
    {
        Vector3 local = transform.InverseTransformPoint((cam ? cam : Camera.main).ScreenToWorldPoint(screenPos));
        RectTransform rt = transform as RectTransform;
        Rect rect = rt ? rt.rect : new Rect(-width / 200f, -height / 200f, width / 100f, height / 100f);
        return new Vector2((local.x - rect.x) / rect.width * width, (local.y - rect.y) / rect.height * height);
    }

    void Paint(int x, int y, bool erase)
    {
        Texture2D mask = maskTexture as Texture2D;
        if (mask && mask.width > 0 && mask.GetPixel(x * mask.width / width, y * mask.height / height).a <= 0)
            return;
        int i = y * width + x;
        m_painted[i] = m_showsSource[i] = !erase;
        m_pixels[i] = erase ? new Color32(0, 0, 0, 0) : SourceAt(x, y);
    }

    Color32 SourceAt(int x, int y)
    {
        if (sourceTexture && sourceTexture.width > 0)
            return sourceTexture.GetPixel(x * sourceTexture.width / width, y * sourceTexture.height / height);
        return new Color32(255, 255, 255, 255);
    }

    void Push()
    {
        m_buffer.SetPixels32(m_pixels);
        m_buffer.Apply();
        Graphics.Blit(m_buffer, renderTexture);
    }

    // A source set after painting shows from the next frame, in every pixel the brush painted.
    void Update()
    {
        if (!isInited || sourceTexture == m_shownSource)
            return;
        m_shownSource = sourceTexture;
        for (int i = 0; i < m_pixels.Length; i++)
        {
            if (m_showsSource[i])
                m_pixels[i] = SourceAt(i % width, i / width);
        }
        Push();
    }

    void OnDestroy()
    {
        s_painters.Remove(this);
    }
}
