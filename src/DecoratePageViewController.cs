/*
 * Runs a decoration scene. Touching a tool pans the background to one of three stored X positions,
 * and `container` can be zoomed in on a point and back out. Hovering a dragged tool over a target
 * sends the tool back to its slot. It then either opens an icon bar, or opens a popup once the
 * return tween ends. Picking an icon swaps a sprite and saves its index through DataManger, and
 * popup completion methods set a step flag on DecoratePageManager the first time.
 * `BlockLayer.Show` and `BlockLayer.Remove` bracket each tween or return, so input is held while
 * it runs.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;

public class DecoratePageViewController : BaseView
{
    /// <summary>
    /// Which third of the background is showing. The value minus one is the `offsetPos` entry used
    /// for that side.
    /// </summary>
    enum kTypeBgSide
    {
        kLeft = 1,
        kMiddle = 2,
        kRight = 3,
    }

    [Space(10)]
    public SpriteRenderer bg;
    public SpriteRenderer table;
    public SpriteRenderer word;
    public SpriteRenderer decoration;
    public SpriteRenderer[] lightSp;
    public SpriteRenderer[] stageBg;
    public Transform container;
    public Transform drinks;
    public Transform cake;
    /// <summary>
    /// Local X positions of `bg` for the left, middle and right views. Indices 0 to 2 are read, so
    /// at least three entries are needed.
    /// </summary>
    public float[] offsetPos;
    public Animator lightRAnim;
    public Animator lightLAnim;
    public Animator stageAnim;
    /// <summary>
    /// `ZoomOutHead` clears this, and `ZoomIn` only resets the zoom while it is false.
    /// </summary>
    bool m_doAnimation;
    /// <summary>
    /// Defaults to 0, which is no member of `kTypeBgSide`. Until `Init` runs, the first tool touch
    /// always counts as a side change.
    /// </summary>
    kTypeBgSide m_bgside;
    int m_stageIndex;
    /// <summary>
    /// Makes sure the stage animator is enabled only on the first stage background change.
    /// </summary>
    bool m_stagebgAnim;

    /// <summary>
    /// Makes sure the light animators start their "01" state only on the first light change.
    /// </summary>
    bool m_lightAnim;



    public void Init()
    {
        m_bgside = kTypeBgSide.kLeft;
        DataManger.instance.ResetDate();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        bg.sprite = loadedSprite["Level4/bg.jpg"];
    }

    public void ZoomOutHead()
    {
       m_doAnimation = false;
       // Zooms `container` to 1.5x and moves it to a fixed offset over 0.4 s. Both tweens use the
       // same duration and ease, so they finish together.
       container.DOScale(1.5f, 0.4f).SetEase(Ease.OutSine);
       container.DOLocalMove(new Vector3(-0.31f, -2.64f, 0f), 0.4f).SetEase(Ease.OutSine);

    }

    public void ZoomIn()
    {
		if (!m_doAnimation)
		{
			container.DOScale(1f, 0.4f).SetEase(Ease.OutSine);
			container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutSine);
		}
      
    }

    public void OntoolTouch(GameObject tool)
    {

        // The index is parsed from the text after the last 'l' in the tool name, so "tool7" gives
        // 7. A name without an integer there makes `int.Parse` throw.
        int index = int.Parse(tool.name.Substring(tool.name.LastIndexOf("l") + 1));

        bool is_newSide = false;
        float posX = 0;
        // Indices up to 2 map to the left side, 3 to 5 to the middle, and 6 or more to the right.
        // For example, 4 selects the middle and `offsetPos[1]`.
        if (index < 3)
        {

            if (m_bgside != kTypeBgSide.kLeft)
            {
                m_bgside = kTypeBgSide.kLeft;
                posX = offsetPos[0];
                is_newSide = true;
            }
        }
        else if (index > 2 && index < 6)
        {
            if (m_bgside != kTypeBgSide.kMiddle)
            {
                m_bgside = kTypeBgSide.kMiddle;
                posX = offsetPos[1];
                is_newSide = true;
            }
        }
        else if (index > 5)
        {
            if (m_bgside != kTypeBgSide.kRight)
            {
                m_bgside = kTypeBgSide.kRight;
                posX = offsetPos[2];
                is_newSide = true;
            }
        }

        // Pans only when the side changed, so touching a tool on the current side does nothing.
        // Input stays blocked until the 0.3 s move completes.
        if(is_newSide)
        {

            BlockLayer.Show("BlockLayer2");
            bg.GetComponent<Transform>().DOLocalMoveX(posX, 0.3f).OnComplete(()=>{
                BlockLayer.Remove();
            });
        }
    }

    public void ScrollPageAnim()
    {
        BlockLayer.Show("BlockLayer2");
        // Jumps back to the left position in 0.5 s, then sweeps to the right position over 3 s
        // before showing the next button. `m_bgside` is not updated here, so `OntoolTouch` still
        // compares against the side it last recorded.
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.GetComponent<Transform>().DOLocalMoveX(offsetPos[0], 0.5f));
        seq.Append(bg.GetComponent<Transform>().DOLocalMoveX(offsetPos[2], 3f));
        seq.AppendCallback(() =>
        {
            DecoratePageManager.Instance.uiController.ShowNextBtn();
            BlockLayer.Remove();
        });
        seq.Play();
    }

    public void OnHoverTable(CollisionTriggerTool tool)
    {
        tool.drager.BackPosition();
        // Returns the dragged tool to its slot and opens the second bar with the table icons. The
        // choice then arrives through `ChangeTable`.
        DecoratePageManager.Instance.uiController.ShowSecondBar(DecoratePageManager.Instance.uiController.tableIcons);
    }
    public void ChangeTable(GameObject go)
    {
        // The text after the last '_' in the icon name is parsed and one is added, so "icon_0"
        // loads "Level4/table/1.png". The index is saved only in the callback passed to
        // `LoadSpriteAndReplace`.
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1))+1;
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/table/{0}.png", index), table, (obj) =>
        {
			DataManger.instance.SaveDataForKey(DataManger.Lv4_table, index);
        }));

        // Sets three candidate voice clips and then plays one of them at random, alongside the
        // shiny effect.
        GamePageManager.gamePageInstance.SetSounds("lv1/perfect", "lv1/amazing", "lv1/stunning");


        GamePageManager.gamePageInstance.PlayRandomSound();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // Moves the shared particle over the table before playing it. Each change method moves it
        // to its own spot.
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(-0.39f, -0.9f, 1f);
        DecoratePageManager.Instance.togetherParticle.Play();
    }


    public void OnHoverWord(CollisionTriggerTool tool)
    {
        tool.drager.BackPosition();
        DecoratePageManager.Instance.uiController.ShowSecondBar(DecoratePageManager.Instance.uiController.wordIcons);
    }
    public void ChangeWord(GameObject go)
    {
        // Uses the same "_n" naming rule as `ChangeTable`. The sprite is loaded from the word
        // folder and saved under the word key.
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/word/{0}.png", index), word, (obj) =>
        {
			DataManger.instance.SaveDataForKey(DataManger.Lv4_word, index);
        }));
        GamePageManager.gamePageInstance.SetSounds("lv1/perfect", "lv1/amazing", "lv1/stunning");
        GamePageManager.gamePageInstance.PlayRandomSound();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(0.63f, 1.54f, 1f);
        DecoratePageManager.Instance.togetherParticle.Play();
    }

    public void OnHoverStageBg(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        // Removing before adding keeps repeated hovers from stacking the handler, which would open
        // the popup more than once.
        tool.drager.OnTweenOverAction -=OnTool3Back;
        tool.drager.OnTweenOverAction += OnTool3Back;
        tool.drager.BackPosition();
    }
    public void OnTool3Back(UGUIDrag drager)
    {
        // Unsubscribes itself, so later returns of the same tool do not reopen the popup. It then
        // lifts the input block and opens the stage selection popup with the tool's drag target.
        drager.OnTweenOverAction -= OnTool3Back;
        BlockLayer.Remove();
        BasePopUp.Show<StageBgSelectCtr>("StageSelectPopup", drager.dragTarget);
    }
    public void ShowStagePopup(int index)
    {
        // Indices 1 to 4 each open their own popup under the object named "Canvas". Any other
        // value opens nothing.
        switch (index)
        {
            case 1:
                BasePopUp.Show<StagePopupCtr1>("StagebgPopup1", GameObject.Find("Canvas").GetComponent<Transform>());
                break;
            case 2:
                BasePopUp.Show<StagePopupCtr2>("StagebgPopup2", GameObject.Find("Canvas").GetComponent<Transform>());
                break;
            case 3:
                BasePopUp.Show<StagePopupCtr3>("StagebgPopup3", GameObject.Find("Canvas").GetComponent<Transform>());
                break;
            case 4:
                BasePopUp.Show<StagePopupCtr4>("StagebgPopup4", GameObject.Find("Canvas").GetComponent<Transform>());
                break;
        }
    }
    public void StageBgComplete(int index)
    {
        // Only the first completion plays the full-screen particle, sets STEP_3, runs the
        // level-completion check and plays the magic sound. Later completions just play the shiny
        // sound. Either way the index is stored and the stage background is reloaded.
        if (!DecoratePageManager.Instance.STEP_3)
        {
            DecoratePageManager.Instance.quanpingParticle.Play();
            DecoratePageManager.Instance.STEP_3 = true;
            DecoratePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        m_stageIndex = index;
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(0.09f, 2.32f, 0f);
        DecoratePageManager.Instance.togetherParticle.Play();
        ChangeStageBg();
    }

    public void ChangeStageBg()
    {
        // Loads both halves from the folder named by `m_stageIndex`, for example
        // "Level4/stagebg/2/bg1.png" and "bg2.png". Unlike the other change methods, the index is
        // saved at once rather than after a load finishes.
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/stagebg/{0}/bg1.png", m_stageIndex), stageBg[0], null));
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/stagebg/{0}/bg2.png", m_stageIndex), stageBg[1], null));

        
        DataManger.instance.SaveDataForKey(DataManger.Lv4_stagebg, m_stageIndex);
        // The stage animator is switched on once and then keeps running for later changes.
        if (!m_stagebgAnim)
        {
            m_stagebgAnim = true;
            stageAnim.GetComponent<Animator>().enabled = true;
        }
    }

    public void OnHoverLight(CollisionTriggerTool tool)
    {
        tool.drager.BackPosition();
        DecoratePageManager.Instance.uiController.ShowSecondBar(DecoratePageManager.Instance.uiController.lightIcons);
    }
    public void ChangeLight(GameObject go)
    {
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/light/{0}.png", index), lightSp[0], (obj) =>
        {
            // Once the first light sprite has loaded, the second light takes the same sprite, so
            // both always match.
            lightSp[1].sprite = lightSp[0].sprite;
            DataManger.instance.SaveDataForKey(DataManger.Lv4_light, index);
        }));

        GamePageManager.gamePageInstance.SetSounds("lv1/perfect", "lv1/amazing", "lv1/stunning");
        GamePageManager.gamePageInstance.PlayRandomSound();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(0.09f, 2.23f, 1f);
        DecoratePageManager.Instance.togetherParticle.Play();

        if (!m_lightAnim)
        {
            m_lightAnim = true;
            lightLAnim.Play("01");
            lightRAnim.Play("01");
        }
    }

    public void OnHoverDecoration(CollisionTriggerTool tool)
    {
        tool.drager.BackPosition();
        DecoratePageManager.Instance.uiController.ShowSecondBar(DecoratePageManager.Instance.uiController.decoIcons);
    }
    public void ChangeDecoration(GameObject go)
    {
        int index = int.Parse(go.name.Substring(go.name.LastIndexOf("_") + 1)) + 1;
        StartCoroutine(LoadSpriteAndReplace(string.Format("Level4/deco/{0}.png", index), decoration, (obj) =>
        {
			DataManger.instance.SaveDataForKey(DataManger.Lv4_deco, index);
        }));

        GamePageManager.gamePageInstance.SetSounds("lv1/perfect", "lv1/amazing", "lv1/stunning");
        GamePageManager.gamePageInstance.PlayRandomSound();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(0.09f, 2.23f, 1f);
        DecoratePageManager.Instance.togetherParticle.Play();
    }


    public void OnHoverDrink(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.drager.OnTweenOverAction -= OnTool6Back;
        tool.drager.OnTweenOverAction += OnTool6Back;
        tool.drager.BackPosition();
        // As with the stage hover, input is blocked until the return ends. Here the tool's
        // `currentCollider` is also destroyed.
        Destroy(tool.currentCollider);
    }
    public void OnTool6Back(UGUIDrag drager)
    {
        // Unsubscribes itself before opening the drink popup, so a later return does not open it
        // again.
        drager.OnTweenOverAction -= OnTool6Back;
        BlockLayer.Remove();
        BasePopUp.Show<DrinkPopupCtr>("Drinkpopup", drager.dragTarget);
    }
    public void DrinkComplete()
    {
        // Only the first completion sets STEP_6, checks level completion and shows `drinks`.
        // Repeats only play the shiny sound and the particle.
        if (!DecoratePageManager.Instance.STEP_6)
        {
            DecoratePageManager.Instance.quanpingParticle.Play();
            DecoratePageManager.Instance.STEP_6 = true;
            DecoratePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            drinks.gameObject.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(2.31f, 0.9f, 0f);
        DecoratePageManager.Instance.togetherParticle.Play();

    }


    public void OnHoverCake(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.drager.OnTweenOverAction -= OnTool7Back;
        tool.drager.OnTweenOverAction += OnTool7Back;
        tool.drager.BackPosition();
        // Same order as the drink hover: block input, hook the return once, send the tool back,
        // and destroy its current collider.
        Destroy(tool.currentCollider);
    }
    public void OnTool7Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool7Back;
        BlockLayer.Remove();
        BasePopUp.Show<CakePopupController>("CakePopup", drager.dragTarget);
    }
    public void CakeComplete()
    {
        // Only the first completion sets STEP_7, checks level completion and shows `cake`. Later
        // completions play the shiny sound instead.
        if (!DecoratePageManager.Instance.STEP_7)
        {
            DecoratePageManager.Instance.quanpingParticle.Play();
            DecoratePageManager.Instance.STEP_7 = true;
            DecoratePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            cake.gameObject.SetActive(true);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        DecoratePageManager.Instance.togetherParticle.transform.position = new Vector3(.05f, 1.04f, 0f);
        DecoratePageManager.Instance.togetherParticle.Play();
    }
}
