/*
 * Runs a multi-step mixing popup: items dragged onto a machine are animated in and shown as
 * thumbnails, a start button plays a blend animation, the result is poured into a bowl, milk is
 * added, a spoon stirs the mixture and then scoops it twice into a bottle, and the popup then
 * closes and reports completion. Each step is opened by the end of the one before it. Tween
 * completion callbacks and InvokeRepeating timers enable the next draggable and move the hand
 * hint, and m_moveType gates the spoon's hover handlers. MixAction and DoMilkAction share m_index
 * as a frame counter, so each resets it to 0 when it finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class WaterPopupController : BasePopUp
{
    [Space]
    public Transform topParts;
    public Transform bottomParts;
    public Transform TipParts;

    public Transform destPos;
    public Transform milkDestPos;
    public Transform jiqiDestPos;
    public Transform startBtn;

    public Transform Jiqi, Shaozi, Wan;
    public Transform bottle;
    public Image bg;
    public Image water;
    public Image gaizi;
    public Image drugwater;
    public Image drugmilk;

    public Transform milk;

    public ParticleSystem fruitParticle;
    public ParticleSystem milkParticle;
    public ParticleSystem waterParticle;

    /// <summary>
    /// Frame counter shared by MixAction and DoMilkAction. Awake starts it at 1, and PreMachineMix
    /// and the end of each timed animation reset it to 0.
    /// </summary>
    int m_index;
    /// <summary>
    /// Counts drops the moment they happen and is used to lock the tray. m_Count counts drops only
    /// after their animation ends, and it drives the slot indices and the mix step.
    /// </summary>
    int m_FruitCount;
    bool m_isCompleted;
    bool m_isAnimtion;
    /// <summary>
    /// Spoon states: kMix stirs, kGet waits to scoop from Wan, kMove is in transit, kDown is loaded
    /// and has left the bowl, and kNone ignores hovers.
    /// </summary>
    enum kTypeSpoon
    {
        kNone,
        kMove,
        kGet,
        kDown,
        kMix,
    }
    kTypeSpoon m_moveType;
    public bool isComplete { get { return m_isCompleted; } }

    public RectTransform handTip;
    public RectTransform rotateHandtip;
    /// <summary>
    /// Set in Awake, so the most recently awakened popup overwrites it.
    /// </summary>
    public static WaterPopupController instance;
    int m_Count;
    int m_mixIndex;
    int m_mixStep;
    bool m_getDrug;
    /// <summary>
    /// Collects the tray items in the order they pop in.
    /// </summary>
    List<Transform> m_Childs = new List<Transform>();

    void Awake()
    {
        instance = this;
        m_moveType = kTypeSpoon.kNone;
        m_index = 1;
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnUnlockContents()
    {
        // Passing true includes inactive children, so hidden tools are unlocked too.
        var tools = topParts.GetComponentsInChildren<BaseTool>(true);
        foreach (var t in tools)
            if (t.iapShopType == IapPopUp.IapShopType.Full_Decora)
            {
                t.Unlock();
            }
    }
    public void putFruitDone() 
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }
    IEnumerator Init()
    {
        // Items are hidden and made undraggable first, so nothing can be dragged while they pop
        // in.
        for (int i = 0; i < topParts.childCount; i++)
        {
            var child = topParts.GetChild(i);
            child.localScale = Vector3.zero;
            child.GetComponent<UGUIDrag>().enabled = false;
        }

        yield return new WaitForSeconds(0.3f);
        // Each item pops in 0.2s after the one before it. With three items, they appear at 0.5s,
        // 0.7s and 0.9s after OnShow.
        for (int i = 0; i < topParts.childCount; i++)
        {
            yield return new WaitForSeconds(0.2f);
            var child = topParts.GetChild(i);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1);
            child.DOScale(new Vector3(1, 1, 1), 0.16f);
            m_Childs.Add(child);
        }

        yield return new WaitForSeconds(1.5f);

        // Drag is enabled only for Free items or items UnlockManager reports as unlocked. Locked
        // items stay visible but cannot be dragged.
        for (int i = 0; i < topParts.childCount; i++)
        {
            var child = topParts.GetChild(i);
            var tool = child.GetComponent<BaseTool>();
            if (tool.lockType != BaseTool.LockType.Free && !UnlockManager.instance.GetToolUnlockStatus(tool))
            {
                child.GetComponent<UGUIDrag>().enabled = false;
            }
            else
            {
                child.GetComponent<UGUIDrag>().enabled = true;
            }
        }
        if (handTip)
        {
            handTip.gameObject.SetActive(true);
            // The hint loops forever (-1 loops) until a later step DOKills it.
            handTip.anchoredPosition = new Vector2(52f, 186f);
            handTip.DOAnchorPos(new Vector2(55f, -125f), 1.6f).SetLoops(-1, LoopType.Restart);
        }

    }

    /// <summary>
    /// Handles an item dropped onto the machine. The item's index is the last character of its
    /// name, so "item3" gives 3, and a name that does not end in a digit makes int.Parse throw.
    /// Indexes below 4 are shaken and shrunk, and others sink into the machine.
    /// </summary>
    public void OnPartHoverMachine(CollisionTriggerTool tool)
    {
        string name = tool.name;
        int index = int.Parse(name.Substring(name.Length - 1, 1));
        m_FruitCount++;
        // The third drop locks every remaining tray item, even if earlier animations are still
        // running.
        if (m_FruitCount == 3)
        {
            for (int i = 0; i < topParts.childCount; i++)
            {
                var child = topParts.GetChild(i);
                var dragtool = child.GetComponent<BaseTool>();
                // Items dropped earlier have lost their drag and tool.
                if (!dragtool)
                    continue;
                child.GetComponent<UGUIDrag>().enabled = false;
                if (dragtool.lockType != BaseTool.LockType.Free && !UnlockManager.instance.GetToolUnlockStatus(dragtool))
                {
                    // Locked tools also lose touch input, not only drag.
                    dragtool.SetTouchEnable(false);
                }
            }
        }
        if (index < 4)
        {
            var sp = tool.GetComponent<Image>().sprite;
            Transform part = tool.transform;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(part.DOMove(destPos.position, 0.5f));
            Sequence mySequence1 = DOTween.Sequence();
            mySequence1.Append(part.DOLocalRotate(destPos.localEulerAngles + new Vector3(0, 0, 10), 0.2f, RotateMode.LocalAxisAdd))
                .OnPlay(()=> {
                // The particle texture is chosen by index: index 2 loads "fruit_p12". OnPlay fires
                // when the shake starts.
                fruitParticle.GetComponent<Renderer>().material.mainTexture = Resources.Load(string.Format("fruit_p1{0}",index), typeof(Texture)) as Texture;
                fruitParticle.gameObject.SetActive(true);
                fruitParticle.Play();
                AudioManager.Instance.PlayMusic("effect/fruit");
            });
               
            mySequence1.Append(part.DOLocalRotate(destPos.localEulerAngles + new Vector3(0, 0, -10), 0.2f, RotateMode.LocalAxisAdd));
            // The ±10 degree pair loops 4 times, which gives a 1.6s shake.
            mySequence1.SetLoops(4);
            mySequence.Append(mySequence1);
            // Chaining on Append's return targets the whole sequence, so OnComplete runs after the
            // move, the shake and the shrink. Because m_Count is incremented here, slots fill in
            // the order animations finish, not the order items were dropped.
            mySequence.Append(part.DOScale(0, 0.3f)).SetDelay(0.15f).OnComplete(() => {
                m_Count++;
                part.GetComponent<Image>().CrossFadeAlpha(0, 0.5f, true);
                AudioManager.Instance.StopMusicByPath("effect/fruit");
                // bottomParts and TipParts each need at least three children, one slot per
                // finished item.
                var botpart = bottomParts.GetChild(m_Count - 1);

                botpart.gameObject.SetActive(true);
                botpart.GetComponent<Image>().sprite = Resources.Load(string.Format("fruit_l{0}", index), typeof(Sprite)) as Sprite;
                botpart.GetComponent<Image>().CrossFadeAlpha(1, 0.3f, true);

                var tipPart = TipParts.GetChild(m_Count - 1);
                tipPart.localScale = Vector3.zero;
                tipPart.gameObject.SetActive(true);
                // The slot gets its Image here and then shows the dropped item's own sprite at 0.7
                // scale.
                tipPart.gameObject.AddComponent<Image>();
                tipPart.GetComponent<Image>().sprite = sp;
                tipPart.DOScale(0.7f, 0.3f).SetDelay(0.15f);

                // Both branches share m_Count, so the third item to finish, whichever branch it
                // took, starts PreMachineMix.
                if (m_Count == 3)
                {
                    PreMachineMix();
                }
            });
            mySequence.Play();
        }
        else
        {
            // The item moves to destPos, sinks to local y -206, is reparented under bottomParts,
            // and shrinks to half scale in parallel once the first move ends.
            var sp = tool.GetComponent<Image>().sprite;
            Transform part = tool.transform;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(part.DOMove(destPos.position, 0.5f));
            mySequence.Append(part.DOLocalMoveY(-206, 0.5f));
            mySequence.AppendCallback(() =>
            {
                m_Count++;
                part.SetParent(bottomParts);
                var tipPart = TipParts.GetChild(m_Count - 1);
                tipPart.localScale = Vector3.zero;
                tipPart.gameObject.SetActive(true);
                tipPart.gameObject.AddComponent<Image>();
                tipPart.GetComponent<Image>().sprite = sp;
                tipPart.DOScale(0.7f, 0.3f).SetDelay(0.15f);
                if (m_Count == 3)
                {
                    PreMachineMix();
                }

            });
            mySequence.Play();

            part.DOScale(0.5f, 0.5f).SetDelay(0.5f);

        }
        // Removing the collider, drag and tool leaves the dropped item inert, so it cannot trigger
        // another drop.
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
        Destroy(tool);
    }
    /// <summary>
    /// Shows the lid and arms the start button. It resets m_index so MixAction counts from 0, and
    /// cancels any pending DoMilkAction.
    /// </summary>
    public void PreMachineMix()
    {
        gaizi.gameObject.SetActive(true);
        startBtn.GetComponent<Button>().enabled = true;
        CancelInvoke("DoMilkAction");
        m_index = 0;
        if (handTip)
        {
            handTip.DOKill(false);
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(28.1f, -324f);
            handTip.DOAnchorPos(new Vector2(60.4f, -324f), 1.2f).SetLoops(-1, LoopType.Restart);
        }
    }

    /// <summary>
    /// Invoked every 0.49s from OnHoverMilk. Since MixAction left m_index at 0, it shows niunai_0
    /// to niunai_3 at 0s, 0.49s, 0.98s and 1.47s, then stops when m_index reaches 4.
    /// </summary>
    public void DoMilkAction()
    {
        water.sprite = Resources.Load(string.Format("niunai_{0}",m_index), typeof(Sprite)) as Sprite;
        m_index++;
        if (m_index == 4)
        {
            gaizi.gameObject.SetActive(false);
            startBtn.GetComponent<Button>().enabled = false;
            CancelInvoke("DoMilkAction");
            m_index = 0;
        }
    }
    /// <summary>
    /// Starts MixAction after 0.3s and repeats it every 0.4s, and fades out the items shown inside
    /// the machine.
    /// </summary>
    public void OnStartClick()
    {
        AudioManager.Instance.PlaySoundEffect("effect/blender");
        startBtn.GetComponent<Button>().enabled = false;
        InvokeRepeating("MixAction", 0.3f, 0.4f);
        if (handTip)
        {
            handTip.DOKill(false);
            handTip.gameObject.SetActive(false);
        }
        for (int i = 0; i < bottomParts.childCount; i++)
        {
            var botpart = bottomParts.GetChild(i);
            botpart.GetComponent<Image>().CrossFadeAlpha(0, 0.8f, true);
        }
    }

    public void MixAction()
    {
        m_index++;
        // Odd ticks show machine_1 and even ticks show machine_2, which alternates the frames.
        if (m_index % 2 == 1)
        {
            water.sprite = Resources.Load("machine_1", typeof(Sprite)) as Sprite;
        }
        else
        {
            water.sprite = Resources.Load("machine_2", typeof(Sprite)) as Sprite;
        }
        // The 8th tick lands 0.3 + 7 × 0.4 = 3.1s after the click. It shows the final frame, stops
        // the timer and makes Jiqi draggable.
        if (m_index == 8)
        {
            gaizi.CrossFadeAlpha(0, 0.5f, true);
            water.sprite = Resources.Load("machine_3", typeof(Sprite)) as Sprite;
            CancelInvoke("MixAction");
            Jiqi.GetComponent<UGUIDrag>().enabled = true;
            m_index = 0;
            if (handTip)
            {
                handTip.DOKill(false);
                handTip.gameObject.SetActive(true);
                handTip.anchoredPosition = new Vector2(50f, -116f);
                handTip.DOAnchorPos(new Vector2(196f, -250f), 1.6f).SetLoops(-1, LoopType.Restart);
            }
        }
    }

    /// <summary>
    /// Disabling the drag, the tool and its drag flag stops the machine from being dropped again
    /// while it pours and returns.
    /// </summary>
    public void OnHoverWan(CollisionTriggerTool tool)
    {
        Transform part = tool.transform;
        tool.GetComponent<UGUIDrag>().enabled = false;
        tool.SetDragEnable(false);
        tool.enabled = false;
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(part.DOMove(jiqiDestPos.position, 0.5f));
        // The pour effects start only once the tilt has finished.
        mySequence.Append(part.DOLocalRotate(jiqiDestPos.localEulerAngles + new Vector3(0, 0, -42), 0.4f).OnComplete(() =>
        {
            waterParticle.gameObject.SetActive(true);
            waterParticle.Play();
            water.CrossFadeAlpha(0, 1.2f, true);
            drugwater.GetComponent<Animator>().Play("dragwater");
            AudioManager.Instance.PlaySoundEffect("effect/milk");
        }));

        // Waits 1.5s for the pour, rotates back to destPos's angles rather than jiqiDestPos's, and
        // slides off to local x 690.
        mySequence.Append(part.DOLocalRotate(destPos.localEulerAngles + new Vector3(0, 0, 0), 0.4f).SetDelay(1.5f));
        mySequence.Append(part.DOLocalMoveX(690, 0.3f));
        mySequence.OnComplete(() => {

            if (handTip)
            {
                handTip.DOKill(false);
                handTip.gameObject.SetActive(true);
                handTip.anchoredPosition = new Vector2(-133f, -296f);
                handTip.DOAnchorPos(new Vector2(214f, -240f), 1.2f).SetLoops(-1, LoopType.Restart);
            }

            // The milk becomes draggable only after the machine has left.
            milk.GetComponent<UGUIDrag>().enabled = true;
            milk.DOLocalJump(milk.localPosition, 25, 2, 0.6f, true);
        });
        mySequence.Play();

    }

    public void OnHoverMilk(CollisionTriggerTool tool)
    {
        // Stops the pour animation on the bowl contents before milk is added.
        drugwater.GetComponent<Animator>().enabled = false;
        tool.SetDragEnable(false);
        tool.enabled = false;
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(milk.DOMove(milkDestPos.position, 0.5f));
        mySequence.Append(milk.DOLocalRotate(milkDestPos.localEulerAngles + new Vector3(0, 0, -48), 0.4f).OnComplete(() =>
        {
            milkParticle.gameObject.SetActive(true);
            milkParticle.Play();
            water.gameObject.SetActive(true);
            // Starts DoMilkAction at once and repeats it every 0.49s.
            InvokeRepeating("DoMilkAction", 0.0f, 0.49f);
            AudioManager.Instance.PlaySoundEffect("effect/milk");
            drugmilk.GetComponent<Animator>().Play("play");
        }));

        mySequence.Append(milk.DOLocalRotate(destPos.localEulerAngles + new Vector3(0, 0, 0), 0.4f).SetDelay(1.5f));
        mySequence.Append(milk.DOLocalMoveX(690, 0.3f));
        // Once the milk has left, the spoon and bowl slide into place and kMix allows stirring.
        mySequence.AppendCallback(() => {
            Shaozi.DOLocalMoveX(53, 0.3f);
            Wan.DOLocalMoveX(4.4f, 0.3f);
            m_moveType = kTypeSpoon.kMix;
        });
        mySequence.Play();

    }

    bool m_effectAudio;

    /// <summary>
    /// Behaviour depends on m_moveType, and states other than kMix and kGet are ignored.
    /// </summary>
    public void OnHoverShaozi(CollisionTriggerTool tool)
    {
        if (m_moveType == kTypeSpoon.kMix)
        {
            // m_effectAudio makes the spoon loop start once. Hover-out or ShaoziOnBack stops it.
            if (!m_effectAudio)
            {
                m_effectAudio = true;
                AudioManager.Instance.PlayMusic("effect/spoon");
            }
            m_mixIndex++;
            // Each call adds one. The 81st call resets the count and advances the mix stage, so
            // stage 2 takes 162 calls.
            if (m_mixIndex > 80)
            {

                m_mixIndex = 0;
                m_mixStep++;
                drugwater.sprite = Resources.Load(string.Format("mould_mixture{0}",m_mixStep), typeof(Sprite)) as Sprite;
                if (drugmilk)
                {
                    // Destroy removes only the Image component, and the null check makes later
                    // stages skip it.
                    Destroy(drugmilk);
                }
                if (m_mixStep == 2)
                {
                    SpaPageManager.Instance.togetherParticle.transform.position = new Vector3(0.04f, -2.23f,0);
                    SpaPageManager.Instance.togetherParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    // ShaoziBack1 runs when the spoon's return tween ends, so the bottle step
                    // waits for the spoon. kNone blocks further stirring in the meantime.
                    tool.drager.OnTweenOverAction += ShaoziBack1;                    
                    m_moveType = kTypeSpoon.kNone;
                }
                
            }
        }
        else if(m_moveType == kTypeSpoon.kGet)
        {
            // Only the collider named "Wan" loads the spoon.
            if(tool.currentCollider.name=="Wan")
            {

                Shaozi.Find("drug").GetComponent<Image>().enabled = true;
                m_getDrug = true;
                m_moveType = kTypeSpoon.kMove;
                AudioManager.Instance.PlaySoundEffect("effect/Water 04");
            }
        }
        

    }

    public void ShaoziOnBack()
    {
        if (m_effectAudio)
        {
            m_effectAudio = false;
            AudioManager.Instance.StopMusicByPath("effect/spoon");
        }
    }

    /// <summary>
    /// Unsubscribes itself, so it runs once. kGet is set only after the bottle has slid in, so
    /// scooping cannot start earlier.
    /// </summary>
    public void ShaoziBack1(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= ShaoziBack1;
        bottle.DOLocalMoveX(-137f, 0.3f).OnComplete(() =>
        {
            bottle.GetComponent<Animator>().Play("bottleAnim");
            m_moveType = kTypeSpoon.kGet;
        });
        if (rotateHandtip)
        {
            rotateHandtip.DOKill();
            rotateHandtip.gameObject.SetActive(false);
        }
        Wan.DOLocalMoveX(107.4f, 0.3f);
        if (handTip)
        {
            handTip.DOKill(false);
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition = new Vector2(109f, -165f);
            handTip.DOAnchorPos(new Vector2(-144f, -209f), 1.2f).SetLoops(-1, LoopType.Restart);
        }
    }

    /// <summary>
    /// Leaving a collider moves the scoop cycle on: a loaded spoon goes to kDown, which
    /// OnHoverBottle accepts, and an empty one goes back to kGet.
    /// </summary>
    public void OnHoverOutShaozi(CollisionTriggerTool tool)
    {
        if (m_moveType == kTypeSpoon.kMove && m_getDrug)
        {
            m_moveType = kTypeSpoon.kDown;
        }
        if (m_moveType == kTypeSpoon.kMove && !m_getDrug)
        {
            m_moveType = kTypeSpoon.kGet;
        }
        if (m_effectAudio)
        {
            m_effectAudio = false;
            AudioManager.Instance.StopMusicByPath("effect/spoon");
        }
    }

    int m_bottleIndex;

    /// <summary>
    /// Accepts only a loaded spoon over the collider named "Bottle". Each delivery advances the
    /// bottle sprite, cream_1 then cream_2.
    /// </summary>
    public void OnHoverBottle(CollisionTriggerTool tool)
    {
        if(m_moveType == kTypeSpoon.kDown && tool.currentCollider.name=="Bottle")
        {
            m_bottleIndex++;
            Shaozi.Find("drug").GetComponent<Image>().enabled = false;
            bottle.GetComponent<Image>().sprite = Resources.Load(string.Format("cream_{0}",m_bottleIndex), typeof(Sprite)) as Sprite;
            m_moveType = kTypeSpoon.kMove;
            m_getDrug = false;
            SpaPageManager.Instance.togetherParticle.transform.position = new Vector3(-0.79f, -2.37f, 0);
            SpaPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            // The second delivery ends the step. The spoon is sent back, and ShaoziBack2 runs when
            // that return tween ends.
            if (m_bottleIndex == 2)
            {
                tool.SetDragEnable(false);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += ShaoziBack2;
            }
        }
        

    }

    /// <summary>
    /// Runs once, then blocks input with BlockLayer2 until OnComplete removes the block.
    /// </summary>
    public void ShaoziBack2(UGUIDrag drager)
    {
        drager.enabled = false;
        drager.OnTweenOverAction -= ShaoziBack2;
        bottle.GetComponent<Animator>().Play("bottleAnimr");
        drager.GetComponent<Transform>().DOLocalMoveX(680.4f, 0.3f);
        BlockLayer.Show("BlockLayer2");
        StartCoroutine(OnComplete());
    }
    /// <summary>
    /// Turns off raycasts on animDisables, skipping destroyed entries. It waits 1.5s in total for
    /// the effects. The listener is added before Close, so DrungWaterComplete runs when the popup
    /// closes.
    /// </summary>
    IEnumerator OnComplete()
    {
        foreach (Graphic graphic in animDisables)
        {
            if (graphic != null)
            {
                graphic.raycastTarget = false;
            }
        }
        yield return new WaitForSeconds(1);
        SpaPageManager.Instance.quanpingParticle.transform.position = new Vector3(0.04f, -0.22f, 0);
        SpaPageManager.Instance.quanpingParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        BlockLayer.Remove();
        onCloseEvent.AddListener(()=> { SpaPageManager.Instance.viewController.DrungWaterComplete(); });
        Close();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
