using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A draggable tool that can be locked behind a video or a purchase. A locked tool shows lockIcon,
/// cannot be dragged, and a touch opens the small store with a video unlock.
/// </summary>
public class BaseTool : MonoBehaviour, IPointerDownHandler
{
    public enum LockType
    {
        Free,
        Video,
        IAP
    }

    public LockType lockType = LockType.Free;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Level;
    public string id;
    public UGUIDrag drager;
    // Target areas, tested at the drag target's position.
    public Collider2D[] colliders;
    public GameObject lockIcon;
    public string startDragVoicePath;

    bool m_locked;
    bool m_touchEnable = true;

    public bool touchable { get { return m_touchEnable && !m_locked; } }

    protected virtual void Awake()
    {
        // The tool drags its own object; the field is only used when the object has no UGUIDrag.
        UGUIDrag own = GetComponent<UGUIDrag>();
        if (own)
            drager = own;
        if (drager)
        {
            drager.OnBeginDragAction += OnDragBegin;
            drager.OnEndDragAction += OnDragEnd;
        }
    }

    protected virtual void Start()
    {
        m_locked = lockType != LockType.Free && !UnlockManager.instance.GetToolUnlockStatus(this);
        if (lockIcon)
            lockIcon.SetActive(m_locked);
    }

    void OnDragBegin(UGUIDrag d, PointerEventData e)
    {
        if (!isActiveAndEnabled)
            return;
        if (!string.IsNullOrEmpty(startDragVoicePath))
            AudioManager.Instance.PlaySoundEffect(startDragVoicePath);
        OnToolBegin();
    }

    void OnDragEnd(UGUIDrag d, PointerEventData e)
    {
        if (isActiveAndEnabled)
            OnToolEnd();
    }

    protected virtual void OnToolBegin()
    {
    }

    protected virtual void OnToolEnd()
    {
    }

    public void Unlock()
    {
        m_locked = false;
        if (lockIcon)
            lockIcon.SetActive(false);
    }

    public void SetTouchEnable(bool enable)
    {
        m_touchEnable = enable;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_locked && m_touchEnable)
            ShowUnlockPopup(iapShopType, id, transform, () =>
            {
                UnlockManager.instance.SaveToolUnlock(this);
                Unlock();
            });
    }

    /// <summary>
    /// Opens the small store of the given kind; a finished video runs onUnlocked.
    /// </summary>
    public static void ShowUnlockPopup(IapPopUp.IapShopType shopType, string id, Transform anchor, System.Action onUnlocked)
    {
        if (IapPopUp.Instance != null)
            return;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        IapPopUp popup = BasePopUp.Show<IapPopUp>("MiniIapPopup", anchor);
        popup.shopType = shopType;
        popup.SetVideoUnlockCallback(id, onUnlocked);
    }

    /// <summary>
    /// The first of colliders (in list order) that holds the drag target's position, or null.
    /// </summary>
    protected Collider2D HitCollider()
    {
        if (!drager || colliders == null)
            return null;
        Collider2D[] hits = Physics2D.OverlapPointAll(drager.dragTarget.position);
        foreach (Collider2D c in colliders)
        {
            foreach (Collider2D h in hits)
            {
                if (c && h == c)
                    return c;
            }
        }
        return null;
    }

    /// <summary>
    /// While dragged over a collider, marks the cell (cellSize world units) under the drag target;
    /// true when that cell is new.
    /// </summary>
    protected bool Rub(System.Collections.Generic.HashSet<long> cells, float cellSize)
    {
        if (!drager || !drager.isDragging || !HitCollider())
            return false;
        Vector3 p = drager.dragTarget.position;
        return cells.Add(Mathf.FloorToInt(p.x / cellSize) * 100000L + Mathf.FloorToInt(p.y / cellSize));
    }
}
