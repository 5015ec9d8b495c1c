/*
 * Animates a progress bar. Setting progress clamps it to 0–1, slides the marker to 335×p and
 * resizes the fill.
 */
using DG.Tweening;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{

    public RectTransform bar;
    public RectTransform lights;
    public RectTransform probar;

    const float Light_POS = 270f;
    const float BAR_POS = 335f;
    const float MIN_Pro = 30f;
    const float MAX_pro = 306f;

    private float m_Progress;
    public float progress {
        get {
            return m_Progress;
        }
        set {
            m_Progress = value;
            m_Progress = Mathf.Clamp01(m_Progress);
            bar.DOKill();
            bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f);
            // Fill width is 306×p+15, minus 15 when above 153, then clamped to 30–306. For
            // example, p 0 gives 30, p 0.5 gives 168 and then 153, and p 1 gives 306.
            float target = MAX_pro * m_Progress + 15f;
            if (target > 153f)
            {
                target -= 15;
            }
            Vector2 size = new Vector2(Mathf.Clamp(target, MIN_Pro, MAX_pro), probar.sizeDelta.y);
            probar.DOSizeDelta(size, 0.15f);
        }
    }

}
