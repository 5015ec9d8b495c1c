/*
 * Runs the dress-up level's flow. After loading, it enters the module and shows the scene lock,
 * then a storyboard; closing the storyboard starts the game view. CheckLevelComplete finishes the
 * level once all five step flags are set.
 */
using System.Collections;
using UnityEngine;

public class DressupPageManager : GamePageManager {

	public static DressupPageManager Instance;

	[Space]
	public DressupUIController uiController;
	public DressupGameViewController gameViewController;
	public ParticleSystem ringParticle;
	public RectTransform nextStory;

	void Awake() {
		// Set in Awake so the view and UI controllers can reach the page through Instance.
		Instance = this;
	}

	protected override void Init() {
	}

	protected override void OnLoadingRemoved() {
		ModuleManager.Instance.EnterModule ("comb1.0_core_clothdesign");
		ShowSceneLock ("Level2", delegate {
			StoryBoardPopup.ShowStoyBoard("Level2/2.png", string.Empty,
				"Level2/storyboard2", 9f).onCloseEvent.AddListener(delegate {
					StartMakeup();
				});
		});
	}

	public void StartMakeup(){
		BlockLayer.Show ("BlockLayer2");
		// Subscribed before StartPreLoad so setup runs once the preload reports it is done.
		gameViewController.OnPreloaded += delegate {
			BlockLayer.Remove(0);
			gameViewController.Init();
			gameViewController.ShowSerena();
			uiController.StartCoroutine(uiController.ShowUI ());
		};
		
		gameViewController.StartPreLoad ();
	}
		
	protected override void OnUnlockContents()
	{
		
	}
	
	protected override void OnUnlockLevels()
	{
		uiController.UnlockLevels();
	}
	
	public bool CheckLevelComplete(bool showChangeAnim = true) {
		if (showChangeAnim)
			uiController.ShowProgressChangeAnim ();
		// Each Complete method calls this only when it sets its flag for the first time.
		if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5) {
			StartCoroutine (ShowLevelComplete ());
			return true;
		} else {
			return false;
		}
	}
	
	public IEnumerator ShowLevelComplete() {
		yield return new WaitForSeconds (1f);

		// The unlocked map level is only ever raised to 3, never lowered.
		if (UnlockManager.instance.GetUnlockMapLevel () < 3) {
			sharedData ["UnlockedMap"] = 3;
			UnlockManager.instance.SetMapLevel (3);
		}

		UnlockManager.instance.SaveLvCompleteCount ();

		AudioManager.Instance.PlaySoundEffect ("UI/MagicWand");
		levelfinishParticle.Play ();
		// Input stays blocked for two seconds while the effect plays, then MapPage loads.
		BlockLayer.Show ("BlockLayer2");
		yield return new WaitForSeconds (2f);
		BlockLayer.Remove(0);
		Loading.Create ("MapPage");
	}
}
