using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Drags dragTarget (its own transform unless set) to the pointer's world point. A release sends
/// it back to where the drag began; BackPosition does the same from code and ends the drag.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform dragTarget;
    public float backDuration = 0.3f;
    // Scene bindings: the drag begins (e.g. OntoolTouch, Tool1Begin) and the return tween ends.
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onTweenOver = new UnityEvent();

    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    bool m_dragEnable = true;
    // m_held: a drag began here and the pointer is still down; m_dragging: the target follows it.
    bool m_held;
    bool m_dragging;
    Vector3 m_home;
    Tween m_back;

    public bool isDragging { get { return m_dragging; } }

    /// <summary>
    /// Off stops the current drag where it is (no return) and refuses new ones.
    /// </summary>
    public bool dragEnable
    {
        get { return m_dragEnable; }
        set
        {
            m_dragEnable = value;
            if (!value)
                m_dragging = false;
        }
    }

    void Awake()
    {
        if (!dragTarget)
            dragTarget = transform;
        m_home = dragTarget.localPosition;
    }

    bool CanDrag()
    {
        if (!isActiveAndEnabled || !m_dragEnable)
            return false;
        // A locked or untouchable tool on this object keeps it in place.
        foreach (BaseTool tool in GetComponents<BaseTool>())
        {
            if (!tool.touchable)
                return false;
        }
        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (m_held || !CanDrag())
            return;
        // Grabbing the tool while it returns keeps the old home.
        if (m_back != null)
        {
            m_back.Kill();
            m_back = null;
        }
        else
        {
            m_home = dragTarget.localPosition;
        }
        m_held = m_dragging = true;
        InputUtil.isOnUI = true;
        onBeginDrag.Invoke();
        if (OnBeginDragAction != null)
            OnBeginDragAction(this, eventData);
        Follow(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_dragging)
            return;
        Follow(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_held)
            return;
        bool dragging = m_dragging;
        Release();
        if (OnEndDragAction != null)
            OnEndDragAction(this, eventData);
        if (dragging)
            BackPosition();
    }

    void Follow(PointerEventData eventData)
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(eventData.position);
        p.z = dragTarget.position.z;
        dragTarget.position = p;
    }

    void Release()
    {
        m_held = m_dragging = false;
        InputUtil.isOnUI = false;
    }

    /// <summary>
    /// Ends the drag and tweens the target home, then raises OnTweenOverAction.
    /// </summary>
    public void BackPosition()
    {
        m_dragging = false;
        if (m_back != null)
            m_back.Kill();
        m_back = dragTarget.DOLocalMove(m_home, backDuration).OnComplete(() =>
        {
            m_back = null;
            onTweenOver.Invoke();
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        });
    }

    void OnDisable()
    {
        if (m_held)
            Release();
    }

    void OnDestroy()
    {
        OnDisable();
    }
}
