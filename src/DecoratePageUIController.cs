/*
 * Drives the decorate page's toolbar UI with DOTween. A first bar of category buttons slides in,
 * and picking a category swaps it for a second bar whose scroll content holds one icon panel at a
 * time. Awake caches that content and hides the bars, and ShowUI must run as a coroutine to bring
 * the first bar and the top buttons in. ShowSecondBar and HideSecondBar move the chosen panel in
 * and out between BlockLayer.Show and BlockLayer.Remove. Closing a panel sets a step flag on
 * DecoratePageManager the first time and asks it to check level completion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DecoratePageUIController : MonoBehaviour
{
    public RectTransform btnHome;

    public RectTransform btnStore;

    public RectTransform btnMoregame;

    public RectTransform btnProgress;

    public RectTransform btnNext;

    public RectTransform firstBar;

    public RectTransform secondBar;

    private RectTransform m_SecondContent;

    public RectTransform tableIcons;

    public RectTransform wordIcons;

    public RectTransform decoIcons;

    public RectTransform lightIcons;

    public RectTransform handTip;

    /// <summary>
    /// Looping hand tip sequence, replaced on each ShowHandTip call.
    /// </summary>
    private Sequence m_HandTipQue;




    #region UI动画

    void Awake()
    {
        // The scroll content every panel is parented to; this path must match the second bar's
        // hierarchy or ShowSecondBar and HideSecondBar fail on a null transform.
        m_SecondContent = secondBar.Find("ScrollBar/ViewPort/Content") as RectTransform;

        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        tableIcons.gameObject.SetActive(false);
    }

    public void Init()
    {

    }

    public void UnlockToolsAndDecoras()
    {
        UnlockToolIcons(wordIcons);
        UnlockToolIcons(tableIcons);
        UnlockToolIcons(decoIcons);
        UnlockToolIcons(lightIcons);
    }

    /// <summary>
    /// Passing true also reaches buttons on inactive children, so panels that are still hidden get
    /// unlocked too; a missing panel is skipped by Unity's null check.
    /// </summary>
    void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            var toolIcons = icons.GetComponentsInChildren<ToolIconButton>(true);
            for (int i = 0; i < toolIcons.Length; i++)
            {
                toolIcons[i].Unlock(false);
            }
        }
    }

    /// <summary>
    /// Only tools under the first bar whose shop type is Full_Level are unlocked; other tools keep
    /// their state.
    /// </summary>
    public void UnlockLevels()
    {
        var tools = firstBar.GetComponentsInChildren<BaseTool>(true);
        for (int i = 0; i < tools.Length; i++)
        {
            if (tools[i].iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                tools[i].Unlock();
            }
        }
    }

    public void HideHandTip()
    {
        m_HandTipQue. Kill();
        handTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each loop fades in for 0.2s, moves for during seconds, fades out for 0.2s and waits 0.2s, so
    /// during = 1 gives a 1.6s cycle; the restart loop puts the hand back at startPos each time.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill();

        handTip.gameObject.SetActive(true);
        // Resets alpha, since a killed sequence may have left the image faded out.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Draws the hand above its siblings.
        handTip.transform.SetAsLastSibling();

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
        BlockLayer.Show("BlockLayer2");

        firstBar.gameObject.SetActive(true);

        // Children 1 to 8 are pushed 200 units left while the bar is hidden; child 0 is never
        // moved.
        for (int i = 1; i < firstBar.childCount && i < 9; i++)
        {
            RectTransform item = firstBar.GetChild(i) as RectTransform;
            Vector2 pos        = item.anchoredPosition;
            pos.x -= 200;
            item.anchoredPosition = pos;
        }

        yield return new WaitForSeconds(0.4f);

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // Waiting for completion makes the children slide only after the bar has reached x = 85.
        yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);
        for (int i = 1; i < firstBar.childCount && i < 9; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            // The target is read from the shifted position, so a child at x = 50 moved to -150
            // returns to 50.
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            yield return new WaitForSeconds(0.1f);
        }

        // Removed once the last child has started; its 0.25s slide may still be running.
        BlockLayer.Remove();

        yield return new WaitForSeconds(0.25f);

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        // The last argument matches the SetDelay of the tween it goes with (0.1s and 0.5s are
        // paired with 0.2s and 0.5s here).
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.5f);
    }

    public void HideFirstBar()
    {
        // Stops any slide still running so two tweens don't fight over the bar's position.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() => { firstBar.gameObject.SetActive(false); });
    }

    public void HideBtns()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // Nothing here scales these buttons back up.
        btnProgress.DOScale(Vector3.zero, 0.2f);
        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnHome.DOScale(Vector3.zero, 0.2f);
    }

    public void ShowChecklistPopup(Transform btn)
    {
        BasePopUp.Show<DecorateCheckListPopup>("DecorateChecklistPopup", btn);
    }

    public void ShowProgressChangeAnim()
    {
        btnProgress.DOKill();
        // FastBeyond360 makes this a full turn instead of no motion, and the rotation is reset
        // afterwards so the 360 degrees don't stay on the button.
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
        {
            btnProgress.localRotation = Quaternion.identity;
        });
    }

    public void ShowSecondBar(RectTransform bar)
    {

        // Timeline: the first bar leaves from 0.4s to 0.8s, the second bar enters from 1.0s to
        // 1.4s and then removes the block, and the panel rises from 1.4s to 2.15s.
        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();

        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => { firstBar.gameObject.SetActive(false); });
        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);

        // SetParent keeps world values by default, so scale and position are set again right
        // after.
        bar.SetParent(m_SecondContent);
        bar.localScale        = Vector3.one;
        // Starts half its height up, e.g. a 300-high panel starts at y = 150 and tweens to 0.
        bar.anchoredPosition  = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // Content height matches the panel and the scroll is reset to its start.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill();


        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() => { BlockLayer.Remove(); });

        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// The second bar leaves from 0.4s to 0.8s and the first bar returns from 0.9s to 1.3s; the
    /// panel stays in the content so the callback can tell which one was open.
    /// </summary>
    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");

        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            secondBar.gameObject.SetActive(false);
        });

        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();

            // Panel to flag: tableIcons sets STEP_1, wordIcons STEP_2, decoIcons STEP_5,
            // lightIcons STEP_4; each flag fires the particle and the completion check only once.
            if (m_SecondContent.GetChild(0) == tableIcons)
            {
                if (!DecoratePageManager.Instance.STEP_1)
                {
                    DecoratePageManager.Instance.STEP_1 = true;
                    DecoratePageManager.Instance.quanpingParticle.Play();
                    DecoratePageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
            else if (m_SecondContent.GetChild(0) == wordIcons)
            {
                if (!DecoratePageManager.Instance.STEP_2)
                {
                    DecoratePageManager.Instance.STEP_2 = true;
                    DecoratePageManager.Instance.quanpingParticle.Play();
                    DecoratePageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
            else if (m_SecondContent.GetChild(0) == decoIcons)
            {
                if (!DecoratePageManager.Instance.STEP_5)
                {
                    DecoratePageManager.Instance.STEP_5 = true;
                    DecoratePageManager.Instance.quanpingParticle.Play();
                    DecoratePageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
            else if (m_SecondContent.GetChild(0) == lightIcons)
            {
                if (!DecoratePageManager.Instance.STEP_4)
                {
                    DecoratePageManager.Instance.STEP_4 = true;
                    DecoratePageManager.Instance.quanpingParticle.Play();
                    DecoratePageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
        });
    }

    public void ShowNextBtn()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnNext.DOAnchorPosY(-155, 0.2f).SetEase(Ease.OutBack);
    }

    #endregion




    public void OnclickNext()
    {
        // Disables the touch scale effect on the next button before the level-complete flow
        // starts.
        btnNext.GetComponent<UITouchScale>().enabled = false;
        // Started on this component, so the coroutine stops if this object is disabled or
        // destroyed.
        StartCoroutine(DecoratePageManager.Instance.ShowLevelComplete());
    }


    /// <summary>
    /// Only child 0 is parked: it goes back under this controller at (2000, 2000) and is
    /// deactivated, so the next panel becomes child 0.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }
}
