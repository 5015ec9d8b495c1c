/*
 * Boots the app and hands the store product IDs for the current platform to UnlockManager. It sets
 * the frame rate and single touch, loads saved progress, and sets audio. It then moves to the home
 * scene five seconds after the network check calls back. The iOS IDs are set first and kept unless
 * running on Android.
 */
using UnityEngine;
using System.Collections;

public class LaunchPageManager : MonoBehaviour
{
    // iap Id
    [Header("ios iap id")]
	public string ios_full_version  = string.Empty;
	public string ios_all_content   = string.Empty;
	public string ios_all_level     = string.Empty;
    public string ios_no_ads        = string.Empty;

    [Header("google play iap id")]
    public string gp_full_version   = string.Empty;
    public string gp_all_content    = string.Empty;
    public string gp_all_level      = string.Empty;
    public string gp_no_ads         = string.Empty;

    [Header("amazon iap id")]
    public string amazon_full_version   = string.Empty;
    public string amazon_all_content    = string.Empty;
    public string amazon_all_level      = string.Empty;
    public string amazon_no_ads         = string.Empty;

    /// <summary>
    /// Background music volume handed to AudioManager at start, limited to 0.1–1 in the Inspector.
    /// </summary>
    [Header("Other")]
    [Range(0.1f, 1.0f)]
    public float bgVolume = 1.0f;
    

    private IEnumerator Start()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        // Trim removes stray spaces typed in the Inspector, since these strings become the
        // PlayerPrefs keys of the purchase flags.
        UnlockManager.full_version = ios_full_version.Trim();
        UnlockManager.all_content = ios_all_content.Trim();
        UnlockManager.all_level = ios_all_level.Trim();
        UnlockManager.no_ads = ios_no_ads.Trim();

        UnlockManager.instance.Init();//ReadData

        if (Application.platform == RuntimePlatform.Android)
        {
            // A platformCode of 32 selects the Google Play IDs; any other value selects the Amazon
            // IDs.
            int platformId = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            if (platformId == 32)
            {
                UnlockManager.full_version = gp_full_version.Trim();
                UnlockManager.all_content = gp_all_content.Trim();
                UnlockManager.all_level = gp_all_level.Trim();
                UnlockManager.no_ads = gp_no_ads.Trim();
            }
            else
            {
                UnlockManager.full_version = amazon_full_version.Trim();
                UnlockManager.all_content = amazon_all_content.Trim();
                UnlockManager.all_level = amazon_all_level.Trim();
                UnlockManager.no_ads = amazon_no_ads.Trim();
            }
        }


        yield return new WaitForSeconds(0.12f);

        ModuleManager.Instance.EnterModule("comb1.0_studio");

        // Stored as an int with a default of 1, so the saved value sets the listener volume
        // directly: 1 plays at full volume, 0 mutes.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);

        AudioManager.Instance.bgMusicVolume = bgVolume;

        PluginManager.Instance.AddNetworkCheckCallBack(delegate(string obj)
        {
            // Nothing moves on to HomePage until this callback runs.
            StartCoroutine(Next());
        });

        yield return new WaitForSeconds(5f); 
    }

    private IEnumerator Next()
    {
        yield return new WaitForSeconds(5f);
        UnityEngine.SceneManagement.SceneManager.LoadScene("HomePage");
    }
}
