/*
 * Drives the spa level. After loading it shows a storyboard, then preloads and runs the dialogue,
 * then swaps to the spa view and its tool UI. Finally it checks the five step flags to finish the
 * level. Instance is set in Awake so other components, such as the popup and the dialogue, can
 * reach the controllers.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;


public class SpaPageManager : GamePageManager
{
    public static SpaPageManager Instance;
    [Space]
    public SpaPageUIController uiController;
    public SpaPageViewController viewController;
    public SpaPageStoryController storyController;
    public RectTransform nextStory;
    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_core_spa");

        StoryBoardPopup.ShowStoyBoard("Level1/1.png", string.Empty, "Level1/storyboard1", 4.3f).onCloseEvent.AddListener(delegate
        { 
            // Input stays blocked from the storyboard's close until the dialogue has finished
            // preloading.
            BlockLayer.Show("BlockLayer2");
            storyController.OnPreloaded += delegate 
            {
                BlockLayer.Remove(0f);
                storyController.Init();
                storyController.StartStory();
            };
            storyController.StartPreLoad();
        });
    }

    public IEnumerator StartSpa()
    {
        storyController.HideSerena();
        // The 0.5 s wait outlasts Serena's 0.32 s slide out before the dialogue component is
        // destroyed.
        yield return new WaitForSeconds(0.5f);
        Destroy(storyController);
        viewController.OnPreloaded += delegate {
            viewController.Init();
            viewController.ShowBella();
            uiController.StartCoroutine(uiController.ShowUI());
        };
        viewController.StartPreLoad();
    }


    protected override void OnUnlockContents()
    {
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        if (showChangeAnim)
        {
            uiController.ShowProgressChangeAnim();
        }
        // Completion needs all five steps; otherwise only the optional progress animation plays
        // and false is returned.
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            StartCoroutine(ShowLevelComplete());
            return true;
        }

        return false;
    }

    public IEnumerator ShowLevelComplete()
    {
        yield return new WaitForSeconds(1f);
        //Show level Complete
        if (UnlockManager.instance.GetUnlockMapLevel() < 2)
        {
            // Raises the unlocked map level to 2 only when it is lower; a higher saved level is
            // kept.
            sharedData["UnlockedMap"] = 2;
            UnlockManager.instance.SetMapLevel(2);
        }

        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play();
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(2f);
        BlockLayer.Remove(0);
        Loading.Create("MapPage");
    }

}
