/*
 * Runs a cake-building popup in which the player drags plate pieces onto target slots, and each
 * drop flies the piece into place, spins it, shrinks it and reveals the matching image under
 * topParts. Init locks dragging while the board slides in, then unlocks it and loops a hand hint.
 * OnPartHover counts finished drops in m_Count. In the first phase, the third drop sets
 * m_completePan, swaps the shadow sprite and has the board exchange plate parts for cake parts. In
 * the second phase, the fourth drop shows every top image and runs Complete, which closes the
 * popup and tells the view controller the cake is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class CakePopupController : BasePopUp
{
    [Space]
    public Transform topParts;
    [Space]
    public Transform plateParts;
    [Space]
    public Transform cakeParts;
    [Space]
    public Transform uiBoard;
    public Image shadow;
    public RectTransform handTip;
    public Image shaden;

    private bool m_completePan =false;
    private int m_Count = 0;
    private List<Transform> m_Childs = new List<Transform>();

    protected override void OnStart()
    {
        base.OnStart();
        shaden.sprite = loadedSprite["Level4/cake/yinying1.png"];
    }
    
    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }

    /// <summary>
    /// Dragging stays off for the 0.3 s delay plus the one second the board spends sliding in, so
    /// no piece can be dropped before the board is in place.
    /// </summary>
    IEnumerator Init() {
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < plateParts.childCount; i++)
        {
            Transform part = plateParts.GetChild(i);
            part.GetComponent<UGUIDrag>().enabled = false;
        }
        ShowBoard();
            
        yield return new WaitForSeconds(1f);
        

        for (int i = 0; i < plateParts.childCount; i++) {
            Transform part = plateParts.GetChild(i);
            part.GetComponent<UGUIDrag>().enabled = true;
        }

        if (handTip) {
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(48, -280);
            // The hint loops without end until the hand object is hidden elsewhere.
            handTip.DOAnchorPos(new Vector2(2, 145), 1.6f).SetLoops(-1, LoopType.Restart);
        }
    }

    /// <summary>
    /// Called when a dragged piece touches a slot. The tweens add up to 1.5 s: the move takes 0.5
    /// s, the grow starts at 0.5 s, the shrink runs from 1 s to 1.5 s, and the rotation's
    /// OnComplete fires at 1.5 s.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool) {
        Transform part = tool.transform;
        Transform dest = tool.currentCollider.transform;

        part.DOMove(dest.position, 0.5f);
        part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);

        // Finds the slot number in the slot's name by trying digits 1 to 9 in value order and
        // stopping at the first one found past position 0. For "slot3", digits 1 and 2 return -1
        // and digit 3 returns 4, so "3" is parsed and tag is 3.
        int index = -1;
        for (int i = 1; i < 10; i++)
        {
            index = tool.currentCollider.name.IndexOf(i.ToString());
            if (index > 0) 
            {
                break;
            }
        }

        string childName = tool.currentCollider.name.Substring(index);
        int tag = int.Parse(childName);

        AudioManager.Instance.PlaySoundEffect("UI/Click");
        part.DOScale(Vector3.zero, 0.5f)
            .SetDelay(1f)
            .SetEase(Ease.InBack);
        part.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutQuart)
            .OnComplete(() =>
            {
                part.SetParent(topParts);
                // The slot number is 1-based, so tag 3 reveals topParts child 2.
                RectTransform top = topParts.GetChild(tag-1).GetComponent<RectTransform>();
                top.DOScale(Vector3.one, 0.5f);
                top.GetComponent<Image>().enabled = true;
                Sort();
                DecoratePageManager.Instance.togetherParticle.transform.position = dest.position;
                DecoratePageManager.Instance.togetherParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                m_Count++;
                if (!m_completePan) {
                    // The counter resets to 0 here, so the second phase counts its own drops from
                    // 1 to 4.
                    if (m_Count == 3) {
                        m_Count = 0;
                        m_completePan = true;
                        StartCoroutine(LoadSpriteAndReplace("Level4/cake/yinying2.png", shaden, obj=> {
                            HideAndShowBoard();
                        }));
                        // These first three top images are hidden only until the final drop turns
                        // them back on.
                        for (int j = 0; j < 3; j++)
                        {
                            Transform child = topParts.GetChild(j);
                            child.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (m_Count == 4)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            Transform child = topParts.GetChild(i);
                            child.gameObject.SetActive(true);
                        }
                        shadow.gameObject.SetActive(false);
                        BlockLayer.Show("BlockLayer2");
                        StartCoroutine(Complete());                            
                    }
                }
            });

        // Removing the collider, drag component and tool right away keeps the piece from being
        // dragged or triggering a second drop while its tweens run.
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
        Destroy(tool);
    }

    #region 底部拼合
    /// <summary>
    /// Orders the tracked children by name, from Z down to A, and gives each one that now sits
    /// under topParts the sibling index of its place in that list.
    /// </summary>
    void Sort()
    {
        m_Childs.Sort((Transform x, Transform y) =>
        {
            return -string.Compare(x.name, y.name);
        });
        for (int i = 0; i < m_Childs.Count; i++)
        {
            if (m_Childs[i].parent == topParts)
            {
                m_Childs[i].SetSiblingIndex(i);
            }
        }
    }
    #endregion

    #region Board    
    public void ShowBoard() {
        uiBoard.gameObject.SetActive(true);
        uiBoard.DOLocalMoveY(-295, 0.8f);        
    }
    /// <summary>
    /// The board drops out of view, the parts are swapped while it is hidden, and then it rises
    /// back to the same -295 height ShowBoard uses.
    /// </summary>
    public void HideAndShowBoard() {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(uiBoard.DOLocalMoveY(-700, 0.5f));
        mySequence.AppendCallback(()=> {
            cakeParts.gameObject.SetActive(true);
            plateParts.gameObject.SetActive(false);
        });
        mySequence.Append(uiBoard.DOLocalMoveY(-295, 0.8f));
        mySequence.Play();
    }
    #endregion     

    IEnumerator Complete()
    {
        topParts.DOScale(1.2f, 1f);
        topParts.DOLocalMoveY(topParts.localPosition.y - 100, 1f);

        yield return new WaitForSeconds(0.5f);
        DecoratePageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
        DecoratePageManager.Instance.quanpingsmallParticle.Play();
        
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(1f);
        // The listener is added just before Close, so the view controller hears about the finished
        // cake once the popup closes.
        BlockLayer.Remove(0);
        onCloseEvent.AddListener(() =>
        {
            DecoratePageManager.Instance.viewController.CakeComplete();
        });
        Close();
    }
    
}
