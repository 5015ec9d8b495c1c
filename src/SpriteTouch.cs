using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A press on this object's own 2D collider raises onDown; the release that follows raises onUp.
/// </summary>
public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onUp = new UnityEvent();

    bool m_isDown;

    void Update()
    {
        if (!m_isDown && Input.GetMouseButtonDown(0) && !InputUtil.isOnUI)
        {
            foreach (Collider2D c in Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition)))
            {
                if (c.gameObject == gameObject)
                {
                    m_isDown = true;
                    onDown.Invoke();
                    break;
                }
            }
        }
        if (m_isDown && !Input.GetMouseButton(0))
        {
            m_isDown = false;
            onUp.Invoke();
        }
    }

    void OnDisable()
    {
        m_isDown = false;
    }
}
