// Stand-in for the store/ads/share SDK facade PluginManager and its enums: answers unpaid, no ad is ever ready; only the TestOnly members change that.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PluginsAdapterConfigure;

public enum SkuType { INAPP }
public enum AdType { INTERSTITIAL_REWARD, REWARD }

public class PluginManager
{
    const string AdRemovedKey = "sdk_ad_removed_by_iap";
    static PluginManager instance;
    public static bool netAvailable = ReadNet();

    public static PluginManager Instance
    {
        get { return instance ?? (instance = new PluginManager()); }
    }

    public InternalSDK internalSDk = new InternalSDK();
    public SharePlugin sharePlugin;
    public Action<bool, int> OnPermissionAction;
    public event Action OnImageSaveFailed;
    public event Action OnImageSaveSuccessed;
    public event Action<string, int, bool> OnAdsRewardHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;

    readonly List<string> paid = new List<string>();
    bool rewardReady, rewardSkipped;
    readonly List<Action> later = new List<Action>();

    // Engine.Reset drops the instance (test-paid products, a readied ad, listeners, pending answers) and re-reads the settings.
    static PluginManager()
    {
        Engine.Resetting += () => { instance = null; netAvailable = ReadNet(); };
        Engine.Updating += () =>
        {
            if (instance == null || instance.later.Count == 0) return;
            var run = instance.later.ToArray();
            instance.later.Clear();
            foreach (var a in run) a();
        };
    }

    PluginManager()
    {
        sharePlugin = new SharePlugin(this);
    }

    static bool ReadNet()
    {
        return Environment.GetEnvironmentVariable("SDK_NET_AVAILABLE")?.Trim() != "0";
    }

    // TEST ONLY: the store reports these products as bought from now on (purchase success and restore).
    public void TestOnlyMarkPaid(params string[] productIds)
    {
        paid.AddRange(productIds.Where(id => !paid.Contains(id)));
    }

    // TEST ONLY: the next reward or interstitial-reward ad is ready; it rewards, or reports skipped when skipped is true.
    public void TestOnlyArmRewardAd(bool skipped)
    {
        rewardReady = true;
        rewardSkipped = skipped;
    }

    public bool IsAdRemovedByIAP
    {
        get { return PlayerPrefs.GetInt(AdRemovedKey, 0) == 1; }
        set { PlayerPrefs.SetInt(AdRemovedKey, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    // The store answers at the next frame, as a device store answers later.
    public void PurchaseById(string productId, SkuType type)
    {
        Engine.Print("purchase asked: " + productId);
        OnStartIapEvent?.Invoke();
        later.Add(() =>
        {
            if (paid.Contains(productId)) OnPurchaseSuccessEvent?.Invoke(productId);
            OnEndIapEvent?.Invoke();
        });
    }

    public void RestoreAllPurchases()
    {
        Engine.Print("restore asked");
        OnStartIapEvent?.Invoke();
        later.Add(() =>
        {
            OnRestoreQuerySuccessEvent?.Invoke(paid.ToArray());
            OnEndIapEvent?.Invoke();
        });
    }

    bool TakeReward(string what)
    {
        Engine.Print(what + (rewardReady ? " shown" : " not ready"));
        bool ready = rewardReady;
        rewardReady = false;
        return ready;
    }

    public void ShowInterstitialRewardAd(Action<bool> onResult)
    {
        if (!TakeReward("interstitial reward ad")) return;
        bool skipped = rewardSkipped;
        later.Add(() =>
        {
            onResult?.Invoke(!skipped);
            OnAdsRemoveHandler?.Invoke(AdType.INTERSTITIAL_REWARD);
        });
    }

    // Returns true only when a reward ad was shown; otherwise a cross promotion is shown.
    public bool ShowRewardAdOrShowCrossIfRewardNotReady(string placement)
    {
        if (!TakeReward("reward ad"))
        {
            Engine.Print("cross promotion shown");
            return false;
        }
        bool skipped = rewardSkipped;
        later.Add(() =>
        {
            OnAdsRewardHandler?.Invoke("reward", 1, skipped);
            OnAdsRemoveHandler?.Invoke(AdType.REWARD);
        });
        return true;
    }

    public void AddNetworkCheckCallBack(Action<string> callBack)
    {
        later.Add(() => callBack?.Invoke(netAvailable ? "1" : "0"));
    }

    // A permission request is granted.
    public void RequestPermission()
    {
        Engine.Print("permission asked: granted");
        later.Add(() => OnPermissionAction?.Invoke(true, 0));
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    internal void ImageSaved(bool ok)
    {
        if (ok) OnImageSaveSuccessed?.Invoke();
        else OnImageSaveFailed?.Invoke();
    }
}
