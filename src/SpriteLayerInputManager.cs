using UnityEngine;

/// <summary>
/// Turns the pointer over 2D colliders into OnDown, OnMove, OnUp and then
/// OnClick (released over the pressed object) or OnClickNone, sent with SendMessage to the scripts
/// on its own GameObject.
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pressObject;
        public GameObject pointerOnObject;
        public Vector3 screenPosition;
    }

    // A press on UGUI (or during a UI drag) is left to the UI.
    public bool checkOnUGUI = true;

    TouchEvent m_event;

    void Update()
    {
        // A press and release within one frame still gives OnDown, then OnUp and the click.
        // Touches drive the mouse state too (the first finger), as on a phone.
        bool pressed = Input.GetMouseButton(0);
        Vector3 screen = Input.mousePosition;
        if (m_event == null && (pressed || Input.GetMouseButtonDown(0)))
        {
            if (checkOnUGUI && (InputUtil.isOnUI || InputUtil.CheckMouseOnUI()))
                return;
            m_event = new TouchEvent();
            m_event.screenPosition = screen;
            m_event.pressObject = m_event.pointerOnObject = Hit(screen);
            Send("OnDown", m_event);
        }
        else if (m_event != null && pressed)
        {
            m_event.screenPosition = screen;
            m_event.pointerOnObject = Hit(screen);
            Send("OnMove", m_event);
        }
        if (m_event != null && !pressed)
        {
            TouchEvent evt = m_event;
            m_event = null;
            evt.pointerOnObject = Hit(evt.screenPosition);
            Send("OnUp", evt);
            bool click = evt.pointerOnObject && evt.pointerOnObject == evt.pressObject;
            Send(click ? "OnClick" : "OnClickNone", evt);
        }
    }

    void OnDisable()
    {
        m_event = null;
    }

    /// <summary>
    /// The collider object under the point nearest the camera (lowest z), or null.
    /// </summary>
    GameObject Hit(Vector3 screen)
    {
        GameObject best = null;
        foreach (Collider2D c in Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(screen)))
        {
            if (!best || c.transform.position.z < best.transform.position.z)
                best = c.gameObject;
        }
        return best;
    }

    void Send(string message, TouchEvent evt)
    {
        gameObject.SendMessage(message, evt, SendMessageOptions.DontRequireReceiver);
    }
}
