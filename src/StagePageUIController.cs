/*
 * Animates the stage page's overlay widgets with DOTween. Buttons slide or shrink, the camera tool
 * and plate slide sideways, and a looping hand hint demonstrates a drag. Each show/hide pair
 * tweens to mirrored anchored positions, for example the plate to x 122 or −122, so calling them
 * in turn toggles the widget. StagePageManager runs ShowUI as a coroutine once the opening
 * storyboard closes.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class StagePageUIController : MonoBehaviour
{
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;
    public RectTransform btnNext;

    public RectTransform cameraTool;

    public RectTransform handTip;
    /// <summary>
    /// Holds the running hand-hint loop so that a later show or hide can kill it.
    /// </summary>
    Sequence m_HandTipQue;

    public RectTransform plate;
    public RectTransform grade;
    public Text serenaText;
    public Text reginaText;

    void Awake()
    {
    }

    public void Init()
    {
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        // Killing the old loop first keeps two hint sequences from moving the same hand at once.
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        // Colour is reset to opaque white because a killed loop may have stopped partway through a
        // fade.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();

        // One cycle is: fade in for 0.2s, move for during seconds, fade out for 0.2s, then pause
        // 0.2s. With during = 1 that totals 1.6s. SetLoops(-1) repeats it from startPos until
        // HideHandTip or another ShowHandTip kills it.
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        // Home starts 0.1s after Moregame, giving a staggered drop to y −60.
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void HideBtns()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The buttons are shrunk rather than slid away, so ShowUI, which only moves them, does not
        // restore their size.
        btnProgress.DOScale(Vector3.zero, 0.2f);
        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnHome.DOScale(Vector3.zero, 0.2f);
    }

    public void ShowPhone()
    {
        cameraTool.DOAnchorPosX(-70, 0.2f).SetEase(Ease.OutBack);
    }

    public void HidePhone()
    {
        cameraTool.DOAnchorPosX(70, 0.2f).SetEase(Ease.OutBack);
    }

    public void ShowChecklistPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("SpaCheckListPopup", btn);
    }

    public void ShowProgressChangeAnim()
    {
        // DOKill stops a spin that is still running, so repeated calls do not stack. The
        // OnComplete reset puts the rotation back to identity, so the next 360-degree spin starts
        // from zero.
        btnProgress.DOKill();
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart)
            .OnComplete(delegate 
            {
                btnProgress.localRotation = Quaternion.identity;
            });
    }

    public void ShowPlate()
    {
        plate.DOAnchorPosX(122, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void HidePlate()
    {
        plate.DOAnchorPosX(-122, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void ChangeSerenaScore(string data)
    {
        serenaText.text = data;
    }

    public void ChangeReginaScore(string data)
    {
        reginaText.text = data;
    }

    public void ShowNextBtn()
    {
        btnNext.DOAnchorPosY(-150, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }

    public void HideNextBtn()
    {
        btnNext.DOAnchorPosY(150, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
    }
}
