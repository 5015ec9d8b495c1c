using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// While its drag is held over one of its colliders, records currentCollider and raises onHover
/// every frame; leaving it raises onHoverOut, and the end of the drag raises onToolEnd.
/// </summary>
public class CollisionTriggerTool : BaseTool
{
    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent<CollisionTriggerTool> onHoverOut = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent onToolEnd = new UnityEvent();

    Collider2D m_currentCollider;
    bool m_over;

    public Collider2D currentCollider { get { return m_currentCollider; } }

    /// <summary>
    /// Turns dragging off (stopping the current drag where it is) or on, leaving UGUIDrag enabled.
    /// </summary>
    public void SetDragEnable(bool enable)
    {
        if (drager)
            drager.dragEnable = enable;
    }

    void Update()
    {
        Collider2D hit = drager && drager.isDragging ? HitCollider() : null;
        // Leaving a collider (for none or for another one) raises the hover-out first.
        if (m_over && hit != m_currentCollider)
        {
            m_over = false;
            onHoverOut.Invoke(this);
        }
        if (hit)
        {
            m_currentCollider = hit;
            m_over = true;
            onHover.Invoke(this);
        }
    }

    protected override void OnToolEnd()
    {
        onToolEnd.Invoke();
    }
}
