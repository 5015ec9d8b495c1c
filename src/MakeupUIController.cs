/*
 * Controls the makeup page's menus: a first bar of tools and a second bar whose scroll content
 * holds one icon group at a time. It also slides the corner buttons in and out, and loops a hand
 * hint. Each menu transition shows a block layer and removes it when the last tween finishes, so
 * taps cannot start a second transition halfway through. Leaving the blusher group for the first
 * time sets STEP_4 on the page manager and checks level completion.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MakeupUIController : MonoBehaviour {
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;
    public RectTransform btnNext;
    public RectTransform firstBar;
    public RectTransform secondBar;
    RectTransform m_SecondContent;

    public RectTransform blusherIcons;
    public RectTransform colorHairIcons;
    public RectTransform handTip;
    Sequence m_HandTipQue;
    void Awake()
    {
        // The second bar's scroll content is found by its fixed child path. Every group shown
        // later is parented into it.
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        blusherIcons.gameObject.SetActive(false);
    }
    public void UnlockToolsAndDecoras()
    {
        UnlockToolIcons(blusherIcons);
        UnlockToolIcons(colorHairIcons);
    }
    /// <summary>
    /// Skips a missing group. Unlocking includes inactive buttons, so hidden groups are unlocked
    /// too.
    /// </summary>
    void UnlockToolIcons(Transform icons)
    {
        if(icons)
        {
            var children = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var item in children)
            {
                item.Unlock(false);
            }
        }
    }
    public void UnlockLevels()
    {
        // Only tools whose shop type is Full_Level are unlocked; every other tool is left as it
        // is.
        var childrenTools = firstBar.GetComponentsInChildren<BaseTool>(true);
        foreach (var item in childrenTools)
        {
            if (item.iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                item.Unlock();
            }
        }
    }
    public void ShowNextBtn()
    {
        btnNext.DOAnchorPosY(-164 - 6, .2f).SetEase(Ease.OutBack).SetDelay(.2f);
    }
    public void HideNextBtn()
    {
        // Turning off the touch-scale effect stops it from playing while the button slides away.
        btnNext.GetComponent<UITouchScale>().enabled = false;
        btnNext.DOAnchorPosY(155, .2f).SetEase(Ease.OutBack).SetDelay(.2f);
    }
    public void OnclickNextBtn()
    {
        StartCoroutine(MakeupPageManager.Instance.ShowLevelComplete());
    }
    public void HideBtns()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnProgress.DOScale(Vector3.zero, .2f);
        btnMoregame.DOScale(Vector3.zero, .2f);
        btnHome.DOScale(Vector3.zero, .2f);
    }
    public void HideHandTip()
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// Kills any running hint first, so only one sequence drives the hand. Each loop fades in over
    /// 0.2 s, moves for `during` seconds, fades out over 0.2 s and waits 0.2 s. A `during` of 1
    /// therefore repeats every 1.6 s, with no end until HideHandTip or the next call.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, .2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, .2f));
        m_HandTipQue.AppendInterval(.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }
    public IEnumerator ShowUI(float delay = 0)
    {
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        // Children 1 to 6 are pushed 200 units left before the bar appears; child 0 and any child
        // past index 6 are not moved. A child at x = 50 goes to -150 and later slides back to 50.
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            var pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }
        yield return new WaitForSeconds(.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The coroutine waits for the bar's slide to finish before the children pop back one by
        // one, 0.1 s apart.
        yield return firstBar.DOAnchorPosX(85, .4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(.05f);
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            var child = firstBar.GetChild(i) as RectTransform;
            child.DOAnchorPosX(child.anchoredPosition.x + 200, .25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            yield return new WaitForSeconds(.1f);
        }
        BlockLayer.Remove();
        yield return new WaitForSeconds(.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The corner buttons enter after the block layer is removed, with their tweens and sounds
        // offset by 0, 0.1 and 0.5 s.
        btnMoregame.DOAnchorPosY(-34 - 26, .2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-34 - 26, .2f).SetEase(Ease.OutBack).SetDelay(.1f);        
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", .2f);        
        btnProgress.DOAnchorPosX(-60 - 28, .2f).SetEase(Ease.OutBack).SetDelay(.5f);        
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", .5f);       
    }
    public void HideFirstBar()
    {
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        firstBar.DOAnchorPosX(-90, .4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// Timeline: the first bar leaves from 0.4 to 0.8 s, and the second bar enters from 1 to 1.4 s,
    /// which lifts the block layer. The group then slides down from half its height to y = 0 over
    /// 0.75 s. For example, a height of 600 starts it at y = 300.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();
        ////隐藏一级菜单
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", .4f);
        firstBar.DOAnchorPosX(-90, .4f).SetEase(Ease.InBack).SetDelay(.4f).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
        ////次菜单
        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * .5f);
        // The content height follows the group's height so the scroll view fits exactly the one
        // group it holds.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector3.zero;
        ////显示 
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f);
        secondBar.DOAnchorPosX(85, .4f).SetEase(Ease.OutBack).SetDelay(1).OnComplete(()=> {
            BlockLayer.Remove();
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, .75f).SetEase(Ease.InOutSine).SetDelay(1.4f);
    }
    /// <summary>
    /// Reverses ShowSecondBar. The second bar leaves from 0.4 to 0.8 s, and the first bar returns
    /// from 0.9 to 1.3 s, which lifts the block layer.
    /// </summary>
    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", .4f);
        secondBar.DOAnchorPosX(-120, .4f).SetEase(Ease.InBack).SetDelay(.4f).OnComplete(() =>
        {
            secondBar.gameObject.SetActive(false);
        });
        ////显示
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", .9f);
        firstBar.DOAnchorPosX(85, .4f).SetEase(Ease.OutBack).SetDelay(.9f).OnComplete(()=> {
            BlockLayer.Remove();
            // Closing the blusher bar completes step 4 only the first time.
            if(m_SecondContent.GetChild(0) == blusherIcons && !MakeupPageManager.Instance.STEP_4)
            {
                MakeupPageManager.Instance.STEP_4 = true;
                MakeupPageManager.Instance.quanpingParticle.Play();
                MakeupPageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
        });
    }
    /// <summary>
    /// Parks the current group under this controller, off-screen and inactive, so the next group
    /// becomes child 0 of the content.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }
    public void ShowProgressPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("MakeupChecklistPopup", btn);
    }
    public void ShowProgressChangeAnim()
    {
        btnProgress.DOKill();
        // Spins the progress button one full turn in a second, then resets its rotation to
        // identity so repeated calls start from zero.
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(()=> {
            btnProgress.localRotation = Quaternion.identity;
        });
    }
}
