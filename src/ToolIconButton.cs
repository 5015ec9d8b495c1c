using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// An item icon of a second bar. A tap on an unlocked icon raises onClick with the icon's
/// GameObject; on a locked one (lockIcon shown) it opens the small store for a video unlock.
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public enum LockType
    {
        Free,
        Video,
        IAP
    }

    public LockType lockType = LockType.Free;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public string id;
    public GameObject lockIcon;
    public UnityEvent<GameObject> onClick = new UnityEvent<GameObject>();

    bool m_locked;

    void Start()
    {
        m_locked = lockType != LockType.Free && !UnlockManager.instance.GetSideIconUnlockStatus(this);
        if (lockIcon)
            lockIcon.SetActive(m_locked);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_locked)
            BaseTool.ShowUnlockPopup(iapShopType, id, transform, () => Unlock(true));
        else
            onClick.Invoke(gameObject);
    }

    /// <summary>
    /// Removes the lock; save records a video unlock under id for 24 hours.
    /// </summary>
    public void Unlock(bool save)
    {
        m_locked = false;
        if (lockIcon)
            lockIcon.SetActive(false);
        if (save)
            UnlockManager.instance.SaveSideIconUnlock(this);
    }
}
