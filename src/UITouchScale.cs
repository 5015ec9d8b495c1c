using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shrinks its button while pressed. The button on the same object is interactable only while this
/// component is enabled, so disabling it also stops the clicks.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float pressScale = 0.9f;

    Vector3 m_scale;
    bool m_pressed;
    Tween m_tween;

    void Awake()
    {
        m_scale = transform.localScale;
    }

    void OnEnable()
    {
        SetInteractable(true);
    }

    void OnDisable()
    {
        SetInteractable(false);
        if (m_pressed)
            ScaleTo(m_scale);
    }

    void SetInteractable(bool on)
    {
        Button button = GetComponent<Button>();
        if (button)
            button.interactable = on;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!m_pressed)
            ScaleTo(m_scale * pressScale);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_pressed)
            ScaleTo(m_scale);
    }

    void ScaleTo(Vector3 scale)
    {
        m_pressed = scale != m_scale;
        if (m_tween != null)
            m_tween.Kill();
        m_tween = transform.DOScale(scale, 0.1f);
    }
}
