/*
 * Drives the makeup level page and exposes itself through the static Instance set in Awake. Once
 * loading is removed, it enters the makeup module and shows the scene lock, then a storyboard
 * whose close event starts the UI. Game view preloading is started at the same time. Unlock events
 * are forwarded to the UI controller. The level counts as complete only when all five STEP flags
 * are set. Completion raises the unlocked map level to at least 4, saves the completed-level
 * count, plays effects and then loads the map page.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MakeupPageManager : GamePageManager
{
    public static MakeupPageManager Instance;
    [Space]
    public MakeupUIController uiController;
    public MakeupGameViewController gameViewController;
    public ParticleSystem ringParticle;
    public RectTransform nextStory;
    /// <summary>
    /// Instance is assigned here, so other components should read it only after this object has
    /// woken.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }
    protected override void Init()
    {


    }
    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_core_makeup");
        ShowSceneLock("Level3", () =>
        {
            StoryBoardPopup.ShowStoyBoard("Level3/3.png", string.Empty, "Level3/storyboard3", 5.2f).onCloseEvent.AddListener(() =>
            {
                StartMakeup();
            });
        });
        // Preloading starts straight away, without waiting for the scene lock or the storyboard
        // callbacks.
        gameViewController.StartPreLoad();
    }
    public void StartMakeup()
    {
        uiController.StartCoroutine(uiController.ShowUI());
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }
    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }
    /// <summary>
    /// Optionally spins the progress button. It shows the next button and returns true only when
    /// STEP_1 through STEP_5 are all true; otherwise it returns false and leaves the button alone.
    /// </summary>
    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        if (showChangeAnim)
        {
            uiController.ShowProgressChangeAnim();
        }
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            uiController.ShowNextBtn();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Waits one second, then hides the next button, the corner buttons and the first bar while the
    /// block layer is up.
    /// </summary>
    public IEnumerator ShowAnim()
    {
        yield return new WaitForSeconds(1);
        BlockLayer.Show("BlockLayer2");
        uiController.HideNextBtn();
        uiController.HideBtns();
        uiController.HideFirstBar();
        BlockLayer.Remove();
    }
    public IEnumerator ShowLevelComplete()
    {
        yield return new WaitForSeconds(1);
        // Only raises the map level, so a player already past level 4 keeps their progress.
        if (UnlockManager.instance.GetUnlockMapLevel() < 4)
        {
            BasePageManager.sharedData["UnlockedMap"] = 4;
            UnlockManager.instance.SetMapLevel(4);
        }
        // 保存当前已完成关卡数
        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play();
        BlockLayer.Show("BlockLayer2");
        // Input stays blocked for the two seconds of particle and sound feedback before the map
        // page loads.
        yield return new WaitForSeconds(2);
        BlockLayer.Remove();
        Loading.Create("MapPage");
    }
}
