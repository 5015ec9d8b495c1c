using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Popup built from a prefab under the Canvas: preloads, OnStart, opening animation, OnShow;
/// Close animates out, then OnClose, onCloseEvent and destroy.
/// </summary>
public class BasePopUp : BasePageManager
{
    public RectTransform container;
    /// <summary>
    /// Graphics that take no raycasts while the popup animates.
    /// </summary>
    public Graphic[] animDisables = new Graphic[0];
    public UnityEvent onCloseEvent = new UnityEvent();

    private Transform m_anchor;

    /// <summary>
    /// The anchor is only where the opening animation starts and the closing one ends.
    /// </summary>
    public static T Show<T>(string prefab, Transform anchor = null) where T : BasePopUp
    {
        T popup = CreateOnCanvas(prefab).GetComponent<T>();
        popup.m_anchor = anchor;
        return popup;
    }

    public static Transform CreateOnCanvas(string prefab)
    {
        Transform go = Object.Instantiate<Transform>(Resources.Load<Transform>(prefab));
        go.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.localScale = Vector3.one;
        go.localPosition = Vector3.zero;
        return go;
    }

    private Transform Panel
    {
        get { return container ? container : transform; }
    }

    protected virtual IEnumerator Start()
    {
        ListenUnlocks();
        Transform panel = Panel;
        Vector3 scale = panel.localScale;
        Vector3 pos = panel.position;
        panel.localScale = Vector3.zero;
        yield return LoadAssets();
        OnStart();

        SetRaycasts(false);
        if (m_anchor)
        {
            panel.position = m_anchor.position;
            panel.DOMove(pos, 0.3f);
        }
        yield return panel.DOScale(scale, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        // A Close during the opening has taken over.
        if (!enabled)
            yield break;
        SetRaycasts(true);
        OnShow();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// Disables the popup at once, so clicks during the animation are ignored; a second Close does
    /// nothing.
    /// </summary>
    public virtual void Close()
    {
        if (!enabled)
            return;
        enabled = false;
        SetRaycasts(false);
        Transform panel = Panel;
        panel.DOKill();
        if (m_anchor)
            panel.DOMove(m_anchor.position, 0.25f);
        panel.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            OnClose();
            onCloseEvent.Invoke();
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Closes with onClosed added to onCloseEvent; ignored while already closing.
    /// </summary>
    protected void CloseThen(UnityAction onClosed)
    {
        if (!enabled)
            return;
        onCloseEvent.AddListener(onClosed);
        Close();
    }

    void SetRaycasts(bool on)
    {
        if (animDisables == null)
            return;
        foreach (Graphic g in animDisables)
        {
            if (g != null) g.raycastTarget = on;
        }
    }

    /// <summary>
    /// Unlocks every ToolIconButton under root, inactive ones included; a null root is ignored.
    /// </summary>
    protected void UnlockToolIcons(Transform root)
    {
        if (!root)
            return;
        foreach (ToolIconButton icon in root.GetComponentsInChildren<ToolIconButton>(true))
            icon.Unlock(false);
    }
}
