/*
 * Runs the map screen: Awake publishes the instance, Init prepares the view and UI controllers,
 * and once loading is removed it enters the map module, starts both intro coroutines and may open
 * a rating popup.
 */
using UnityEngine;

public class MapPageManager : GamePageManager
{
	public static MapPageManager Instance;
	[Space(10)]
    public MapPageViewController viewController;
    public MapUIController uiController;

    private void Awake()
    {
        Instance = this;
    }

	protected override void Init ()
	{
		viewController.Init ();
		uiController.Init ();
	}

	protected override void OnLoadingRemoved ()
	{
		// On the first pass ShowAD is false, so the flag is set and the module is entered with
		// false; every later pass sends the inverse of IsAdRemovedByIAP.
		if(!DataManger.instance.ShowAD)
        {
            DataManger.instance.ShowAD = true;
            ModuleManager.Instance.EnterModule("comb1.0_map", false);
            print("11");
        }
        else
        {
            ModuleManager.Instance.EnterModule("comb1.0_map",!PluginManager.Instance.IsAdRemovedByIAP);
            print("22");
        }

        viewController.StartCoroutine(viewController.ShowAnim());
        uiController.StartCoroutine(uiController.ShowUI());

        int lvCount = UnlockManager.instance.GetLvCompleteCount();

        // Shows on positive multiples of three completed levels while the rate flag is false:
        // counts 3 and 6 open it, but 0 and 4 do not.
        if (lvCount > 0 && (lvCount % 3) == 0 && UnlockManager.instance.GetRateused() == false)
        {
            BasePopUp.Show<RateUsPopUp2>("RateUsPopUp2", null);
        }
    }
}
