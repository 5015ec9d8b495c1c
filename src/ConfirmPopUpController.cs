using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/No dialog. Show reveals the container's child named after the key ("reset", "endgame"),
/// and the answer is called back after the close animation.
/// </summary>
public class ConfirmPopUpController : MonoBehaviour
{
    /// <summary>
    /// Set while a dialog exists, so dialogs never stack.
    /// </summary>
    public static ConfirmPopUpController instance;
    public Image mask;
    public RectTransform container;

    private System.Action<bool> m_callBack;

    private void Awake()
    {
        instance = this;
        Color col = mask.color;
        col.a = 0f;
        mask.color = col;
        container.localScale = Vector3.zero;
    }

    public static ConfirmPopUpController CreateAlert()
    {
        return BasePopUp.CreateOnCanvas("ConfirmPopUp").GetComponent<ConfirmPopUpController>();
    }

    public void Show(string key, System.Action<bool> callBack)
    {
        container.Find(key).gameObject.SetActive(true);
        m_callBack = callBack;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);
    }

    public void OnClickYes()
    {
        Close(true);
    }

    public void OnClickNo()
    {
        Close(false);
    }

    private void Close(bool result)
    {
        // Disabled at once, so further clicks during the close animation are ignored.
        if (!this.enabled)
            return;
        this.enabled = false;
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        mask.DOFade(0f, 0.25f);
        container.DOKill();
        container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Object.Destroy(this.gameObject);
            if (m_callBack != null) m_callBack(result);
        });
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
