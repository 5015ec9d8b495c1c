/*
 * Drives a multi-step face-care scene in which draggable tools are hovered over face spots, and
 * each finished task raises a shared completion flag on SpaPageManager.Instance. Hover and drag
 * callbacks fade, destroy or reveal sprites and count progress in private counters. When a counter
 * reaches its target, the code plays particles and sound and calls CheckLevelComplete once per
 * step. Several tasks wait for a tool's return tween, using handlers added to OnTweenOverAction
 * and removed when they fire. Two coroutines cycle hint marks while their lists hold items, and
 * the camera-like container zooms toward the current pimple.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpaPageViewController : BaseView
{
    [Space]
    public SpriteRenderer bg;

    [Space]
    public SpriteRenderer hair;
    public Image tool3Sp;
    public Material ModelMat;
    public Transform bella;

    public Transform container;
    public Transform moisurZerContainer;
    public SpriteRenderer faceDiry;
    public SpriteRenderer paster;

    public FoamTool foamTool;

    public Animator tool4Aanim;

    public RectTransform handTip;
    public Transform rotatehandTip;
    public Transform touchHandTip;

    public GlassPopupCtr glassPopup;
    public Transform anneCream;
    public UGUIDrag tool6;
    public UGUIDrag tool5;
    public UGUIDrag tool3;

    /// <summary>
    /// Zoom target used by ZoomOutHead; OnPimplesBack sets it to the negated offset pimple
    /// position.
    /// </summary>
    private float x;
    private float y;
    private float m_markDelay;
    private int m_browCount;
    private int m_hoverHairTick;
    /// <summary>
    /// ZoomIn only moves the container back while this is false, and ZoomOutHead clears it.
    /// </summary>
    private bool m_doAnimation;
    /// <summary>
    /// Set by MustacheDown so MustacheUp acts only after a press on the mustache.
    /// </summary>
    private bool m_touchMustache;
    private bool m_Tool1Com;
    /// <summary>
    /// Chooses the branch of OnHoverDrug; DrungWaterComplete sets it and the first branch clears it
    /// again.
    /// </summary>
    private bool m_drugDown;
    private int m_drugCount;
    private Transform m_curPimple;
    private int m_pimpleCount;
    private int m_marksCount;
    private int m_creamCount;

    /// <summary>
    /// Swaps the model texture and three face sprites for this level's assets, looked up by key.
    /// </summary>
    public void Init()
    {
        ModelMat.mainTexture = loadedTexture2D["Level1/model.png"];
        faceDiry.sprite = loadedSprite["Level1/facedirty.png"];
        hair.sprite = loadedSprite["Level1/hair.png"];
        paster.sprite = loadedSprite["Level1/woundplast_u.png"];
    }

    /// <summary>
    /// Hint marks filled by OnHoverDrug and shrunk by DrugDown as marks are cleaned.
    /// </summary>
    List<Transform> m_maskMarks = new List<Transform>();
    /// <summary>
    /// Shows each mark for two seconds, then hides it, going through the list in order and wrapping
    /// back to 0 after the last item. The loop stops as soon as index is not less than Count, so an
    /// empty list ends it at once.
    /// </summary>
    IEnumerator MaskmarksHandtip()
    {
        int index = 0;
        while(index < m_maskMarks.Count)
        {
            if(m_maskMarks[index] != null)
            {
                m_maskMarks[index].gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(2);
            if (m_maskMarks[index] != null)
            {
                m_maskMarks[index].gameObject.SetActive(false);
            }
            // Setting index to -1 lets the increment below bring it back to 0, so the cycle
            // repeats while the list has items.
            if (index == m_maskMarks.Count -1)
            {
                index = -1;
            }
            index++;
        }
    }

    List<Transform> m_pimplesMarks = new List<Transform>();
    /// <summary>
    /// Same cycling as MaskmarksHandtip, over the acne-cream marks; it is started by name, so
    /// StopCoroutine with that name can restart it.
    /// </summary>
    IEnumerator PimplemarksHandtip()
    {
        int index = 0;
        while (index < m_pimplesMarks.Count)
        {
            if (m_pimplesMarks[index] != null)
            {
                m_pimplesMarks[index].gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(2);
            if (m_pimplesMarks[index] != null)
            {
                m_pimplesMarks[index].gameObject.SetActive(false);
            }
            if (index == m_pimplesMarks.Count - 1)
            {
                index = -1;
            }
            index++;
        }
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    public void ShowBella()
    {
        bella.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Scales the container to 1.5 and moves it to (x, y), which OnPimplesBack has set, so the
    /// chosen pimple comes near the centre.
    /// </summary>
    public void ZoomOutHead()
    {
        m_doAnimation = false;
        container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
        container.DOLocalMove(new Vector3(x, y, 0), 0.4f).SetEase(Ease.OutQuart);
    }

    public void ZoomIn()
    {
        if (!m_doAnimation)
        {
            container.DOScale(1f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart);
        }
    }

    /// <summary>
    /// Input is blocked and the tool sent home at once; after 2.5 seconds the block is lifted and
    /// the plaster's first child and its SpriteTouch are enabled. Destroying the collider stops a
    /// second hover.
    /// </summary>
    public void OnHoverMustache(CollisionTriggerTool tool)
    {
        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(delegate () {
            BlockLayer.Show("BlockLayer2");
            tool.SetDragEnable(false);
            tool.drager.BackPosition();
            paster.gameObject.SetActive(true);
            Destroy(tool.currentCollider.gameObject);
        });

        seq.AppendInterval(2.5f);

        seq.AppendCallback(delegate () {
            BlockLayer.Remove();
            paster.GetComponent<Transform>().GetChild(0).gameObject.SetActive(true);
            paster.GetComponent<SpriteTouch>().enabled = true;
        });

        seq.Play();
    }

    public void MustacheDown()
    {
        m_touchMustache = true;
    }

    /// <summary>
    /// Hides the hand hint, then after 0.5 seconds swaps the plaster sprite with a sound. After one
    /// more second it destroys the plaster and completes step 5 if it was not already set.
    /// </summary>
    public void MustacheUp()
    {
        if (m_touchMustache)
        {
            if (handTip)
            {
                handTip.DOKill();
                handTip.gameObject.SetActive(false);
            }

            m_touchMustache = false;

            Sequence seq = DOTween.Sequence();
            
            seq.AppendInterval(0.5f);

            seq.AppendCallback(delegate () {
                StartCoroutine(LoadSpriteAndReplace("Level1/woundplast_u2.png", paster));
                AudioManager.Instance.PlaySoundEffect("Level1/Bandage");
            });

            seq.AppendInterval(1);

            seq.AppendCallback(delegate () {
                Destroy(paster.gameObject);
                if (!SpaPageManager.Instance.STEP_5)
                {
                    SpaPageManager.Instance.quanpingParticle.Play();
                    SpaPageManager.Instance.STEP_5 = true;
                    SpaPageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            });

            seq.Play();
        }
    }

    /// <summary>
    /// Each hover call lowers the brow sprite's alpha by 0.005, so a fully opaque brow needs about
    /// 181 calls to drop below 0.1 and be destroyed.
    /// </summary>
    public void OnHoverBrow(CollisionTriggerTool tool)
    {
        tool4Aanim.Play("play");

        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();

        Color c = sr.color;
        c.a -= 0.005f;
        sr.color = c;

        if (c.a < 0.1f)
        {
            SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
            SpaPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_browCount++;
            Destroy(sr.gameObject);

            // On the third brow removed, Tool4Back is added once (removed first so it is never
            // added twice) and fires when the tool's return tween ends.
            if (m_browCount == 3)
            {
                tool.drager.OnTweenOverAction -= Tool4Back;
                tool.drager.OnTweenOverAction += Tool4Back;
            }
        }
    }

    public void OutHoverBrow(CollisionTriggerTool tool)
    {
        tool4Aanim.Play("stay");
    }

    public void BrowToolEnd()
    {
        tool4Aanim.Play("stay");
    }

    /// <summary>
    /// Unsubscribes itself so the step can finish only once per subscription, then completes step 3
    /// if not already set.
    /// </summary>
    void Tool4Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool4Back;

        if (!SpaPageManager.Instance.STEP_3)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_3 = true;
            SpaPageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
    }

    /// <summary>
    /// Tween-finish handler for the UGUIDrag overload; it removes itself and completes step 2 with
    /// an extra voice sound.
    /// </summary>
    void OnTool3Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool3Back;

        if (!SpaPageManager.Instance.STEP_2)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_2 = true;
            SpaPageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            AudioManager.Instance.PlaySoundEffect("lv6/just_go_to_bed");
        }
    }

    /// <summary>
    /// Fades the dirt sprite and records m_Tool1Com, which CheckTool2Complete needs. OnTool1Back is
    /// added once to run when this tool's drag tween ends.
    /// </summary>
    public void OnTool1Complete(FoamTool tool)
    {
        tool.drager.OnTweenOverAction -= OnTool1Back;
        tool.drager.OnTweenOverAction += OnTool1Back;

        m_Tool1Com = true;

        if (faceDiry)
        {
            faceDiry.DOFade(0, 0.5f);
        }

        SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0);
        SpaPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    /// <summary>
    /// Finds the sibling named "Tool2", shows it and hides this tool, then points the hand hint
    /// from Tool2 to the face.
    /// </summary>
    void OnTool1Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool1Back;
        GameObject tool2 = drager.transform.parent.Find("Tool2").gameObject;
        tool2.SetActive(true);
        drager.gameObject.SetActive(false);
        SpaPageManager.Instance.uiController.ShowHandTip(tool2.transform.position, new Vector3(0.58f, 1.7f, 0), 2);
    }

    /// <summary>
    /// Step 1 counts only if the foam tool has finished first; the foam tool is reset either way.
    /// </summary>
    public void CheckTool2Complete()
    {
        if (m_Tool1Com && !SpaPageManager.Instance.STEP_1)
        {
            SpaPageManager.Instance.quanpingParticle.Play();
            SpaPageManager.Instance.STEP_1 = true;
            SpaPageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        foamTool.ResetStatus();
    }

    public void OnTool2Complete(FoamCleanTool tool)
    {
        SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0);
        SpaPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        tool.drager.OnTweenOverAction -= OnTool2Back;
        tool.drager.OnTweenOverAction += OnTool2Back;
    }

    void OnTool2Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool2Back;
        CheckTool2Complete();
    }

    public void ChangeModelAnim()
    {
    }

    public void DrugCanTouch(bool enable)
    {
    }

    /// <summary>
    /// With m_drugDown set, the hover reveals every child of the collider, makes it touchable and
    /// adds each child's first child to the hint list. It then ends and disables the tool and
    /// starts the hint cycle. Otherwise it blocks input and sends the tool back so OnDrugToolBack
    /// can open the water popup.
    /// </summary>
    public void OnHoverDrug(CollisionTriggerTool tool)
    {
        Transform collider = tool.currentCollider.transform;

        if (m_drugDown)
        {
            for (int i = 0; i < collider.childCount; i++)
            {
                Transform obj = collider.GetChild(i).GetComponent<Transform>();
                obj.gameObject.SetActive(true);
                obj.GetComponent<MySpriteTouch>().enabled = true;

                m_maskMarks.Add(obj.GetChild(0).transform);
            }

            tool3Sp.sprite = Resources.Load("tool3_11", typeof(Sprite)) as Sprite;
            tool.onToolEnd.Invoke();
            tool.drager.BackPosition();
            tool.SetDragEnable(false);
            m_drugDown = false;

            Sequence seq = DOTween.Sequence();

            // The UGUIDrag component is turned off 0.6 seconds later, after BackPosition has had
            // time to run.
            seq.AppendInterval(0.6f);
            
            seq.AppendCallback(delegate () {
                tool.GetComponent<UGUIDrag>().enabled = false;
            });

            seq.Play();
            StartCoroutine(MaskmarksHandtip());
        }
        else
        {
            BlockLayer.Show("BlockLayer2");
            tool.drager.OnTweenOverAction -= OnDrugToolBack;
            tool.drager.OnTweenOverAction += OnDrugToolBack;
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;
            tool.onToolEnd.Invoke();
        }
    }

    /// <summary>
    /// Runs when the tool's return tween ends: it lifts the block, removes itself, and opens
    /// WaterPopup under the object named "Canvas".
    /// </summary>
    public void OnDrugToolBack(UGUIDrag drager)
    {
        BlockLayer.Remove();
        drager.OnTweenOverAction -= OnDrugToolBack;
        BasePopUp.Show<WaterPopupController>("WaterPopup", GameObject.Find("Canvas").GetComponent<Transform>());
    }

    /// <summary>
    /// Raises alpha by 0.02 every 0.05 seconds; after about 48 steps it passes 0.95, snaps to
    /// opaque and enables touch, so the fade takes about 2.4 seconds.
    /// </summary>
    public IEnumerator Fadeout(SpriteRenderer sp)
    {
        yield return new WaitForEndOfFrame();
        float alpha = 0f;
        while (alpha < 1f)
        {
            alpha += 0.02f;
            sp.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSeconds(0.05f);
            if (alpha > 0.95)
            {
                sp.color = new Color(1, 1, 1, 1);
                sp.GetComponent<MySpriteTouch>().enabled = true;
                break;
            }
        }
    }

    /// <summary>
    /// Each call lowers alpha by 0.01, so about 91 calls clear an opaque mark. The fourth mark
    /// removed completes step 2.
    /// </summary>
    public void DrugDown(SpriteRenderer sr)
    {
        AudioManager.Instance.PlaySoundEffectForDelay("effect/shampoo_use", 1f, 0, 1.2f);
        Color c = sr.color;
        c.a -= 0.01f;
        sr.color = c;

        if (c.a < 0.1f)
        {
            // Removing the mark from the list first keeps the hint coroutine from showing it
            // again.
            m_maskMarks.Remove(sr.transform);
            Destroy(sr.gameObject);
            SpaPageManager.Instance.togetherParticle.transform.position = sr.transform.position;
            SpaPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_drugCount++;

            if (m_drugCount == 4)
            {
                SpaPageManager.Instance.quanpingParticle.transform.position = new Vector3(0,0,1);
                SpaPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                if (!SpaPageManager.Instance.STEP_2)
                {
                    SpaPageManager.Instance.quanpingParticle.Play();
                    SpaPageManager.Instance.STEP_2 = true;
                    SpaPageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
        }
    }

    public void OnTool3Begin(Image img)
    {
        img.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the tool image again 0.5 seconds after the drag ends, matching the hide in
    /// OnTool3Begin.
    /// </summary>
    public void OnTool3Back(Image img)
    {
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(0.5f);

        seq.AppendCallback(delegate () {

            img.gameObject.SetActive(true);
        });

        seq.Play();
    }

    /// <summary>
    /// Called once the water task is done: it arms m_drugDown for the next OnHoverDrug and loops
    /// the hand hint from (-291, 137) to (78, 130) every 1.6 seconds.
    /// </summary>
    public void DrungWaterComplete()
    {
        
        tool3Sp.sprite = Resources.Load("tool3_1", typeof(Sprite)) as Sprite;
        SpaPageManager.Instance.togetherParticle.transform.position = new Vector3(0.71f, 1.7f, 0);
        SpaPageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        if (handTip)
        {
            handTip.DOKill();
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(-291, 137f);
            handTip.DOAnchorPos(new Vector2(78, 130), 1.6f).SetLoops(-1);
        }

        m_drugDown = true;
    }

    /// <summary>
    /// Stores the hovered pimple and sends the tool back with input blocked; OnPimplesBack
    /// continues when the return tween ends.
    /// </summary>
    public void OnHoverPimples(CollisionTriggerTool tool)
    {
        m_curPimple = tool.currentCollider.GetComponent<Transform>();

        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;

        tool.drager.OnTweenOverAction -= OnPimplesBack;
        tool.drager.OnTweenOverAction += OnPimplesBack;

        BlockLayer.Show("BlockLayer2");
    }

    /// <summary>
    /// For a pimple at local (0.1, 0.2), pos is (0.515, 0.992), so the zoom target becomes (-0.515,
    /// -0.992). The glass popup is placed at the pimple's local position plus (0.327, 0.56).
    /// </summary>
    public void OnPimplesBack(UGUIDrag drager)
    {
        BlockLayer.Remove();
        drager.OnTweenOverAction -= OnPimplesBack;

        Vector3 pos = m_curPimple.transform.localPosition + new Vector3(0.415f, 0.792f, 0);

        x = -pos.x;
        y = -pos.y;

        glassPopup.transform.localPosition = m_curPimple.transform.localPosition + new Vector3(0.327f, 0.56f, 0);

        glassPopup.gameObject.SetActive(true);
        glassPopup.OnShow();

        ZoomOutHead();
    }

    /// <summary>
    /// Removes the collider so the pimple cannot be hit again. It then hides the sprite, plays
    /// child 0's animation and, 0.5 seconds later, swaps it for child 1.
    /// </summary>
    public void PimpleBoom()
    {
        AudioManager.Instance.PlaySoundEffect("effect/Pimple Pop");
        Destroy(m_curPimple.GetComponent<BoxCollider2D>());
        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(delegate () {

            m_curPimple.GetComponent<SpriteRenderer>().enabled = false;
            m_curPimple.GetChild(0).gameObject.SetActive(true);
            m_curPimple.GetChild(0).GetComponent<Animator>().enabled = true;
        });

        seq.AppendInterval(0.5f);
        
        seq.AppendCallback(delegate () {
            m_curPimple.GetChild(0).gameObject.SetActive(false);
            m_curPimple.GetChild(1).gameObject.SetActive(true);
        });

        seq.Play();

        m_pimpleCount++;

        // After the fourth pimple, tool5 gives way to tool6, and the cream hint starts after 1.5
        // seconds and repeats every 100 seconds.
        if(m_pimpleCount == 4)
        {
            tool5.gameObject.SetActive(false);
            tool6.gameObject.SetActive(true);
            InvokeRepeating("ShowPimplesHand", 1.5f, 100f);
        }
    }

    public void ShowPimplesHand()
    {
        SpaPageManager.Instance.uiController.ShowHandTip(tool6.transform.position, anneCream.position, 2);
    }

    /// <summary>
    /// Reveals the cream mark whose number follows the last underscore of the collider name, adds
    /// it to the hint list and restarts the hint cycle.
    /// </summary>
    public void OnHoverMarks(CollisionTriggerTool tool)
    {
        m_marksCount++;
        tool.SetDragEnable(false);
        tool.drager.BackPosition();
        // "mark_3" yields 3 and so "p3"; a name without an underscore is parsed whole, and a
        // non-numeric suffix makes int.Parse throw.
        int index = int.Parse(tool.currentCollider.name.Substring(tool.currentCollider.name.LastIndexOf("_") + 1));
        anneCream.Find("p" + index).gameObject.SetActive(true);
        m_pimplesMarks.Add(anneCream.Find("p" + index).GetChild(0).transform);
        StopCoroutine("PimplemarksHandtip");
        StartCoroutine("PimplemarksHandtip");
        Destroy(tool.currentCollider.gameObject);

        // After the fourth mark, MarksToolBack is added once to disable the tool when its tween
        // ends.
        if(m_marksCount == 4)
        {
            tool.drager.OnTweenOverAction -= MarksToolBack;
            tool.drager.OnTweenOverAction += MarksToolBack;
        }
        tool.SetDragEnable(true);
    }

    /// <summary>
    /// Each call lowers alpha by 0.02, so about 46 calls clear an opaque mark; the fourth cleared
    /// completes step 4.
    /// </summary>
    public void OnTouchAcneCream(SpriteRenderer sr)
    {
        AudioManager.Instance.PlaySoundEffectForDelay("effect/shampoo_use", 1f, 0, 1.2f);
        Color c = sr.color;
        c.a -= 0.02f;
        sr.color = c;

        if (c.a < 0.1f)
        {
            // The hint coroutine is stopped before the list changes and restarted afterwards, so
            // it begins again at index 0 over the remaining marks.
            StopCoroutine("PimplemarksHandtip");
            m_pimplesMarks.Remove(sr.transform);
            Destroy(sr.gameObject);
            StartCoroutine("PimplemarksHandtip");
            SpaPageManager.Instance.togetherParticle.transform.position = sr.transform.position;
            SpaPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_creamCount++;

            if (m_creamCount == 4)
            {
                SpaPageManager.Instance.quanpingParticle.transform.position = new Vector3(0, 0, 1);
                SpaPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                if (!SpaPageManager.Instance.STEP_4)
                {
                    SpaPageManager.Instance.quanpingParticle.Play();
                    SpaPageManager.Instance.STEP_4 = true;
                    SpaPageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
            }
        }
    }

    /// <summary>
    /// Removes itself and turns the drag component off, so the marks tool cannot be used again.
    /// </summary>
    public void MarksToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= MarksToolBack;
        drager.enabled = false;
    }
}
