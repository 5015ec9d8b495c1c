using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1 UI: the tool bar, the top buttons, the progress button and the hand tip.
/// </summary>
public class SpaPageUIController : MonoBehaviour
{
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;

    public RectTransform firstBar;
    public RectTransform handTip;

    private Sequence m_HandTipQue;
    /// <summary>
    /// Drags that ToolCanTouch(false) turned off, so that true turns back on only these.
    /// </summary>
    private List<UGUIDrag> m_frozenDrags = new List<UGUIDrag>();

    public void Init()
    {
        firstBar.gameObject.SetActive(false);
    }

    public void UnlockLevels()
    {
        foreach (BaseTool tool in firstBar.GetComponentsInChildren<BaseTool>(true))
        {
            if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
                tool.Unlock();
        }
    }

    public void ToolCanTouch(bool canTouch)
    {
        if (canTouch)
        {
            foreach (UGUIDrag drag in m_frozenDrags)
                if (drag) drag.enabled = true;
            m_frozenDrags.Clear();
            return;
        }
        foreach (UGUIDrag drag in firstBar.GetComponentsInChildren<UGUIDrag>(true))
        {
            if (!drag.enabled)
                continue;
            drag.enabled = false;
            m_frozenDrags.Add(drag);
        }
    }

    /// <summary>
    /// Loops until the next ShowHandTip kills it.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        Image hand = handTip.GetComponentInChildren<Image>();
        hand.color = Color.white;
        handTip.position = startPos;
        handTip.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(hand.DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(hand.DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }

    /// <summary>
    /// The bar slides in, then its tools one by one 0.1 s apart, then the top buttons.
    /// </summary>
    public IEnumerator ShowUI()
    {
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        for (int i = 0; i < firstBar.childCount; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            child.anchoredPosition = new Vector2(child.anchoredPosition.x - 200f, child.anchoredPosition.y);
        }

        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        yield return firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < firstBar.childCount; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }

        BlockLayer.Remove(0f);
        yield return new WaitForSeconds(0.25f);

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        btnProgress.DOAnchorPosX(-88f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.5f);
    }

    public void ShowChecklistPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("SpaCheckListPopup", btn);
    }

    /// <summary>
    /// One full spin; the rotation is reset afterwards so no tilt is left.
    /// </summary>
    public void ShowProgressChangeAnim()
    {
        btnProgress.DOKill();
        btnProgress.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(delegate
        {
            btnProgress.localRotation = Quaternion.identity;
        });
    }
}
