/*
 * Runs the level-4 decorating page and publishes itself as the static Instance that popups use for
 * particles and the view controller. On init it sets up both controllers and zeroes the saved
 * level-4 choices. Once loading ends, it shows the scene lock and a storyboard, then opens the UI
 * when the storyboard closes. It checks all seven step flags for completion and, on success,
 * raises the map unlock to 5 and loads MapPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecoratePageManager : GamePageManager
{
    public static DecoratePageManager Instance;

    [Space]
    public DecoratePageUIController uiController;
    public DecoratePageViewController viewController;
    public RectTransform nextStory;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
        // Every entry to this page clears the five saved level-4 choices back to 0.
        DataManger.instance.ResetDate();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_core_partydecoration");

        ShowSceneLock("Level4", () =>
        {
            StoryBoardPopup.ShowStoyBoard("Level4/4.png", string.Empty, "Level4/storyboard4", 6f)
            .onCloseEvent
            .AddListener(() => {
                uiController.StartCoroutine(uiController.ShowUI());
            });
        });

        // Preloading is started here, outside the lock and storyboard callbacks.
        viewController.StartPreLoad();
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
    /// With showChangeAnim false, only the seven-flag check runs, with no progress animation.
    /// </summary>
    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        if(showChangeAnim)
            uiController.ShowProgressChangeAnim();

        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5 && STEP_6 && STEP_7)
        {
           viewController.ScrollPageAnim();
            return true;
        }
        
        return false;
    }

    public IEnumerator ShowLevelComplete()
    {
        yield return new WaitForSeconds(1f);

        // The map level is only ever raised to 5 here, never lowered.
        if (UnlockManager.instance.GetUnlockMapLevel() < 5) {
            sharedData["UnlockedMap"] = 5;
            UnlockManager.instance.SetMapLevel(5);

        }
        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");

        levelfinishParticle.Play();
        // Input stays blocked for the 2 s the particle plays, and the block is removed just before
        // MapPage starts loading.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove(0);
        Loading.Create("MapPage");
    }
}
