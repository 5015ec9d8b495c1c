/*
 * Covers a locked map scene with a dimming mask and a pulsing lock button, and opens the mini
 * level shop so the player can unlock it by video or purchase. The lock goes away when a video
 * unlock saves the scene or when event_unlock_level is dispatched. After that, the removed
 * callback runs and the object is destroyed.
 */
using System.Collections;
using DG.Tweening;
using PluginsAdapterConfigure;
using UnityEngine;
using UnityEngine.UI;

public class ScenLockedController : MonoBehaviour
{
    public static ScenLockedController Instance;
    private Tween m_yoyoTween;
    public Image mask;
    public Transform lockBtn;
    [HideInInspector]
    public string unlockId;

    public System.Action removed;
    private Vector3 m_LockSc;

    private IEnumerator Start()
    {
        (this.transform as RectTransform).offsetMin = new Vector2(0, 0);
        (this.transform as RectTransform).offsetMax = new Vector2(0, 0);

        Instance = this;

        // The prefab's lock scale is kept so that the pop-in and the 1.1× pulse are based on it.
        m_LockSc = lockBtn.localScale;
        mask.color = new Color(0, 0, 0, 0);
        lockBtn.localScale = Vector3.zero;
        this.lockBtn.GetComponent<Button>().enabled = false;
        yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();
        yield return lockBtn.DOScale(m_LockSc, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

        m_yoyoTween = this.lockBtn.transform.DOScale(m_LockSc * 1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(0.25f);
        this.ShowVideoAlert();

        this.lockBtn.GetComponent<Button>().enabled = true;
        // The unlock listener is added only after the pulse tween exists, since Remove kills that
        // tween.
        Messenger.AddListener("event_unlock_level", this.Remove);
    }

    private void ShowVideoAlert()
    {
        var go = Instantiate<Transform>(Resources.Load<Transform>("MiniIapPopup"));
        go.SetParent(this.transform.parent);
        go.localScale = Vector3.one;
        go.localPosition = Vector3.zero;
        IapPopUp popup = go.GetComponent<IapPopUp>();
        // Full_Level makes the mini shop show the level button and hide the content button.
        popup.shopType = IapPopUp.IapShopType.Full_Level;
        popup.SetVideoUnlockCallback(unlockId, OnUnlock);
    }

    private void OnUnlock()
    {
        UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
        this.Remove();
    }

    public void OnClickMap()
    {
        Loading.Create("MapPage", 0);
    }

    public void OnClickLock()
    {
        if (!this.enabled)
            return;

        // A null tween means the intro has not finished or the lock is already being removed.
        if (m_yoyoTween == null)
            return;

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        ShowVideoAlert();
    }

    public void Remove()
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
        Messenger.RemoveListener("event_unlock_level", this.Remove);
        // Disabling makes OnClickLock ignore clicks during the fade-out.
        this.enabled = false;

        m_yoyoTween.Kill();
        m_yoyoTween = null;
        lockBtn.GetComponent<Button>().interactable = false;
        lockBtn.DOScale(0, 0.4f).SetEase(Ease.InBack);
        // The mask starts fading 0.3 s in, while the lock shrinks over 0.4 s. removed runs before
        // the object is destroyed and Instance is cleared.
        mask.DOFade(0, 0.25f).SetDelay(0.3f).OnComplete(() =>
        {
            if (removed != null)
            {
                removed();
            }
            Destroy(this.gameObject);
            Instance = null;
        });
    }
}
