/*
 * Shows a one-message tip popup. CreateAlert instantiates the prefab under the Canvas, then Show
 * sets the text and animates the popup in. A close click animates it out, runs the callbacks
 * collected by Show and destroys the object. The static instance points at the latest popup until
 * it is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameTipPopUpController : MonoBehaviour
{
    public static GameTipPopUpController instance;
    public Image mask;
    public RectTransform container;
    public Text word;

    public event System.Action OnCallBack;
    private void Awake()
    {
        instance = this;
        // Starts fully transparent and scaled to zero so that Show can animate both in.
        Color col = mask.color;
        col.a = 0f;
        mask.color = col;
        container.localScale = Vector3.zero;
    }

    public void Show(string tip, System.Action callBack)
    {
        Messenger.DispatchEvent("event_popup");
        word.text = tip;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        // The 0.2 s delay lets the mask fade start before the panel pops in with an overshoot.
        container.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);
        this.OnCallBack += callBack;
    }

    public void OnClickClose()
    {
        if (!this.enabled)
        {
            return;
        }

        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        this.Close();
    }

    private void Close()
    {
        // Disabling first makes later OnClickClose calls return early, so the close runs once.
        this.enabled = false;

        mask.DOFade(0f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (OnCallBack != null) OnCallBack.Invoke();
            Object.Destroy(this.gameObject);
        });
    }
    public static GameTipPopUpController CreateAlert()
    {

        RectTransform popup = Resources.Load<RectTransform>("GameTipAlertPop");

        if (popup)
        {
            RectTransform go;
            go = Object.Instantiate<RectTransform>(popup);
            // Needs a scene object tagged Canvas, and the popup is then centred at unit scale.
            // Returns null when the prefab cannot be loaded.
            go.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            go.localScale = Vector3.one;
            go.localPosition = Vector3.zero;
            return go.GetComponent<GameTipPopUpController>();
        }
        else
        {
            return null;
        }

    }

    private void OnDestroy()
    {
        instance = null;
    }
}
