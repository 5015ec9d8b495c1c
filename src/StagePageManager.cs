/*
 * Runs the stage page through its phases in order. After loading, it shows a scene lock and then a
 * storyboard. When the storyboard closes, it reveals the UI and the view controller's scene.
 * StartStory replaces the view phase with the story phase, ShowLevelComplete replaces the story
 * phase with the preview phase, and ShowNextStory plays a typed teaser and then loads the map
 * page. Each handover destroys the previous phase object, calls DestroyLoaded, activates the next
 * controller and shows a block layer. It then waits for that controller's OnPreloaded to remove
 * the block layer and start it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StagePageManager : GamePageManager
{
    /// <summary>
    /// Reassigned in every Awake with no check for an existing instance, so the most recently
    /// awakened page wins.
    /// </summary>
    public static StagePageManager Instance;
    [Space]
    public StagePageUIController uiController;
    public StagePageViewController viewController;

    public StageStoryViewCtr storyController;
    public PreViewCtr preViewConctoller;

    public RectTransform nextStory;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_core_partytime");

        // The UI and scene reveal are nested in the storyboard's close listener, so they happen
        // only after both the lock and the storyboard have finished.
        ShowSceneLock("Level5", () => 
        {
            StoryBoardPopup.ShowStoyBoard("Level5/5.png", string.Empty, "Level5/storyboard5", 6.3f)
                .onCloseEvent.AddListener(delegate 
                {
                    StartCoroutine(uiController.ShowUI());
                    StartCoroutine(viewController.ShowSerene());
                });
        });

        // Preloading starts straight away and runs alongside the lock and storyboard instead of
        // waiting for them.
        viewController.StartPreLoad();
    }

    public void StartStoryView()
    {
        StartCoroutine(StartStory());
    }

    public IEnumerator StartStory()
    {
        yield return new WaitForSeconds(1.5f);
        // The view controller is destroyed here, so this coroutine can run only once while that
        // object still exists.
        Destroy(viewController.gameObject);
        DestroyLoaded();
        storyController.gameObject.SetActive(true);
        BlockLayer.Show("BlockLayer2");
        // The handler is subscribed before StartPreLoad so it is already in place if the event
        // fires during that call. The block layer stops input until then.
        storyController.OnPreloaded += delegate
        {
            BlockLayer.Remove(0f);
            storyController.StartGame();
        };
        storyController.StartPreLoad();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override void OnUnlockLevels()
    {
    }

    public IEnumerator ShowLevelComplete()
    {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1, 0);
        levelfinishParticle.Play();
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2.5f);
        Destroy(storyController.gameObject);
        storyController.gameObject.SetActive(false);
        DestroyLoaded();
        preViewConctoller.gameObject.SetActive(true);
        // Init runs inside the preload handler, before StartGame, so the preview phase sets itself
        // up only after its content has loaded.
        preViewConctoller.OnPreloaded += delegate
        {
            BlockLayer.Remove(0f);            
            preViewConctoller.Init();
            preViewConctoller.StartGame();
        };
        preViewConctoller.StartPreLoad();
    }

    public IEnumerator ShowNextStory()
    {
        AudioManager.Instance.StopBgMusic();
        nextStory.gameObject.SetActive(true);
        nextStory.SetAsLastSibling();
        // The background must finish fading in before any text appears. The extra half-second wait
        // below adds a pause before typing starts.
        yield return nextStory.Find("Bg").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f).WaitForCompletion();
        var text = nextStory.GetComponentInChildren<UnityEngine.UI.Text>();
        yield return new WaitForSeconds(0.5f);
        text.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true);
        // Each line follows the same pattern: clear the text, loop the typing sound, type the line
        // over its duration, and stop the sound when typing completes. The wait after each line
        // equals that duration, so the next line starts only once this one is fully typed.
        text.DOText("Have you heard? Serena is dating Nate...", 3.5f).OnComplete(delegate 
        {
            AudioManager.Instance.StopMusicByPath("UI/Type");
        }); 
        AudioManager.Instance.PlaySoundEffect("Preview/somebody1");
        yield return new WaitForSeconds(3.5f);
        text.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true);
        text.DOText("Yeah and at the party she was a totally different person!", 5.5f).OnComplete(delegate
        {
            AudioManager.Instance.StopMusicByPath("UI/Type");
        });
        AudioManager.Instance.PlaySoundEffect("Preview/somebody2");
        yield return new WaitForSeconds(5.5f);
        text.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true);
        text.DOText("She and Katie are friends now? Does she know about Katie…?", 5.5f).OnComplete(delegate
        {
            AudioManager.Instance.StopMusicByPath("UI/Type");
        });
        AudioManager.Instance.PlaySoundEffect("Preview/somebody3");
        yield return new WaitForSeconds(5.5f);
        text.text = string.Empty;
        AudioManager.Instance.PlayMusic("UI/Type", 1, true);
        text.DOText("XOXO GOSSIP GIRL", 2.8f).OnComplete(delegate
        {
            AudioManager.Instance.StopMusicByPath("UI/Type");
        });
        AudioManager.Instance.PlaySoundEffect("Preview/xoxo gossip girl");
        yield return new WaitForSeconds(2.8f);
        // The last line stays on screen for 2.8 plus 2 seconds, 4.8 in total, before the map page
        // starts loading.
        yield return new WaitForSeconds(2f);
        Loading.Create("MapPage", 0);
    }
}
