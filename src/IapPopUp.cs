/*
 * Runs the in-app purchase store, either as the full shop (All) or as a mini shop for one kind of
 * unlock, and greys or hides buttons for items already owned. Button handlers check ownership and
 * connectivity, then ask PluginManager to buy or restore. The outcome comes back through the
 * PluginManager events subscribed in AddIapListener, and each unlock becomes an UnlockManager save
 * plus Messenger events. The video button shows a rewarded ad and, after a completed view, runs
 * the callback given to SetVideoUnlockCallback. In the editor, the purchase buttons unlock
 * directly without the store.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IapPopUp : BasePopUp
{
    /// <summary>
    /// All is the full store. Full_Level and Full_Decora are mini variants that show only one of
    /// the level and content buttons, plus a video button.
    /// </summary>
    public enum IapShopType
    {
        All = 0,
        Full_Level,
        Full_Decora
    }
    public static IapPopUp Instance;
    public IapShopType shopType = IapShopType.All;
    public Button btnFullVersion;
    public Button btnAllLevel;
    public Button btnAllContent;
    public Button btnNoAds;
    public Button btnRestore;
    public Button btnVideo;

    public Image bg;
    public Image miniMainShop;

    private string m_videoId;
    private System.Action callBack;
    /// <summary>
    /// Shown when an online-only action is tried without a connection.
    /// </summary>
    private string m_Alert = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";

    private void Awake()
    {
        Instance = this;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The Full_Decora variant never shows its own UI. It keeps the panel shrunk, shows an
        // interstitial reward ad if online, and destroys itself straight away either way. Its
        // callback runs only when the ad reports success, and is then cleared.
        if (this.shopType == IapShopType.Full_Decora)
        {
            container.localScale = Vector3.zero;
            if (!PluginManager.netAvailable)
            {
                Destroy(this.gameObject);
                PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
            }
            else
            {
                PluginManager.Instance.ShowInterstitialRewardAd((bool flag) =>
                {
                    if (flag)
                    {
                        if (callBack != null)
                        {
                            callBack();
                        }
                        callBack = null;
                    }
                });
                Destroy(this.gameObject);
            }
            return;
        }

        // Store events are subscribed only for the variants that stay on screen, and OnDestroy
        // unsubscribes them.
        this.AddIapListener();

        if (this.shopType == IapShopType.All)
        {
            // The full store's background image is optional, while the mini variants need one.
            if (bg) bg.sprite = loadedSprite["comm/store/Bg.png"];
        }
        else
        {
            bg.sprite = loadedSprite["comm/store/miniBg.png"];
        }

        btnFullVersion.GetComponent<Image>().sprite = loadedSprite["comm/store/FullVersion.png"];

        // Mini variants swap in a back-to-store graphic and show the single unlock button that
        // matches the shop type.
        if (this.shopType != IapShopType.All)
        {
            miniMainShop.sprite = loadedSprite["comm/store/BackStore.png"];

            if (this.shopType == IapShopType.Full_Decora)
            {
                btnAllContent.GetComponent<Image>().sprite = loadedSprite["comm/store/Decoration.png"];
                btnAllContent.gameObject.SetActive(true);
            }
            else
            {
                btnAllLevel.GetComponent<Image>().sprite = loadedSprite["comm/store/levels.png"];
                btnAllLevel.gameObject.SetActive(true);
            }

            btnVideo.GetComponent<Image>().sprite = loadedSprite["comm/store/free.png"];
        }

        this.InitBtns();
    }

    /// <summary>
    /// Refreshes button states from saved ownership, at start and again after every unlock. A
    /// greyed button has its Button component disabled and its Image tinted gray. In the full
    /// store, owning the full version also greys the level, content and no-ads buttons, since it
    /// covers each of them.
    /// </summary>
    private void InitBtns()
    {
        bool contain = UnlockManager.instance.GetUnlockFullVersion();
        if (contain)
        {
            this.btnFullVersion.enabled = false;
            this.btnFullVersion.GetComponent<Image>().color = Color.gray;
            // Stops any tweens on the button's transform once it is greyed out.
            this.btnFullVersion.transform.DOKill();
        }

        if (this.shopType == IapShopType.All)
        {
            if (contain || UnlockManager.instance.GetUnlockAllLevel())
            {
                this.btnAllLevel.enabled = false;
                this.btnAllLevel.GetComponent<Image>().color = Color.gray;
            }

            if (contain || UnlockManager.instance.GetUnlockAllContent())
            {
                this.btnAllContent.enabled = false;
                this.btnAllContent.GetComponent<Image>().color = Color.gray;
            }

            if (contain || PluginManager.Instance.IsAdRemovedByIAP)
            {
                this.btnNoAds.enabled = false;
                this.btnNoAds.GetComponent<Image>().color = Color.gray;
            }
        }
        else
        {
            // Mini variants hide the unlock button that does not belong to their type instead of
            // greying it.
            if (this.shopType == IapShopType.Full_Decora)
            {
                this.btnAllLevel.gameObject.SetActive(false);
            }
            else if (this.shopType == IapShopType.Full_Level)
            {
                this.btnAllContent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// All purchase handlers follow one order. They ignore clicks while disabled, unlock at once in
    /// the editor, report an item already owned, then buy if online or ask the player to reconnect.
    /// A successful purchase arrives later through OnPurchaseSuccess.
    /// </summary>
    public void OnClickGetFullVersion()
    {
        if (!this.enabled)
        {
            return;
        }

        if (Application.isEditor)
        {
            this.UnlockedFullVersion();
            return;
        }
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            return;
        }
        if (PluginManager.netAvailable)
        {
            PluginManager.Instance.PurchaseById(UnlockManager.full_version, SkuType.INAPP);
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
        }
    }
    public void OnClickGetAllContent()
    {
        if (!this.enabled)
            return;

        if (Application.isEditor)
        {
            this.UnlockAllContent();
            return;
        }
        // The full version is checked first because it includes this item.
        if (UnlockManager.instance.GetUnlockFullVersion())
        {

            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
        }
        else if (UnlockManager.instance.GetUnlockAllContent())
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
        }
        else if (PluginManager.netAvailable)
        {
            PluginManager.Instance.PurchaseById(UnlockManager.all_content, SkuType.INAPP);
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
        }
    }
    public void OnClickGetAllLevel()
    {

        if (!this.enabled)
            return;

        if (Application.isEditor)
        {
            this.UnlockAllLevel();
            return;
        }
        if (UnlockManager.instance.GetUnlockFullVersion())
        {

            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
        }
        else if (UnlockManager.instance.GetUnlockAllLevel())
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
        }
        else if (PluginManager.netAvailable)
        {
            PluginManager.Instance.PurchaseById(UnlockManager.all_level, SkuType.INAPP);
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
        }

    }
    public void OnClickGetNoAds()
    {
        if (!this.enabled)
            return;

        if (Application.isEditor)
        {
            this.UnlockNoAds();
            return;
        }
        if (UnlockManager.instance.GetUnlockFullVersion())
        {

            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
        }
        else if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
        }
        else if (PluginManager.netAvailable)
        {
            PluginManager.Instance.PurchaseById(UnlockManager.no_ads, SkuType.INAPP);

        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
        }

    }

    /// <summary>
    /// Restore results come back through OnRestoreQuerySuccess. With the full version already owned
    /// there is nothing left to restore, so only an alert is shown.
    /// </summary>
    public void OnClickRestore()
    {
        if (!this.enabled)
            return;

        if (UnlockManager.instance.GetUnlockFullVersion())
        {

            PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
        }
        else if (PluginManager.netAvailable)
        {
            PluginManager.Instance.RestoreAllPurchases();
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
        }

    }

    /// <summary>
    /// The id must be non-empty or OnClickVideo does nothing. The callback runs after a completed
    /// rewarded view, or for Full_Decora after a successful interstitial reward.
    /// </summary>
    public void SetVideoUnlockCallback(string id, System.Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;
    }

    public void OnClickVideo()
    {
        if (!this.enabled)
            return;

        if (string.IsNullOrEmpty(m_videoId))
        {
            return;
        }

        if (Application.isEditor)
        {
            this.OnUnlocked();
            return;
        }
        if (PluginManager.netAvailable)
        {
            // The reward and removal listeners are added only when the ad call returns true. They
            // are removed again when a reward arrives or a rewarded ad is removed.
            if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(null))
            {
                PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
                PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
            }
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
        }
    }

    private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        // Unsubscribes before unlocking, so a later reward event cannot unlock again. A skipped ad
        // gives nothing.
        RemoveAllVideoListeners();

        if (!isSkipped)
        {
            this.OnUnlocked();
        }
    }

    private void OnAdsRemovedHandler(AdType adType)
    {
        // Only the two rewarded ad kinds end the wait, and other ad types leave the listeners in
        // place.
        if (adType == AdType.INTERSTITIAL_REWARD || adType == AdType.REWARD)
        {
            RemoveAllVideoListeners();
        }
    }
    private void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

    /// <summary>
    /// The callback runs through onCloseEvent after the close finishes, and is cleared so that it
    /// runs once.
    /// </summary>
    private void OnUnlocked()
    {
        this.onCloseEvent.AddListener(() =>
        {
            Destroy(this.gameObject);
            if (callBack != null)
            {
                callBack();
            }
            callBack = null;
        });
        this.Close();
    }

    public void OnClickStore()
    {
        if (!this.enabled)
            return;

        // Replaces this mini shop with the full store once the close finishes.
        this.onCloseEvent.AddListener(() =>
        {
            Destroy(this.gameObject);
            Show<IapPopUp>("IapPopUp");
        });
        this.Close();
    }

    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }

    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

    /// <summary>
    /// Ids that match none of the four products are ignored.
    /// </summary>
    private void OnPurchaseSuccess(string iapId)
    {
        if (iapId.Equals(UnlockManager.full_version))
        {
            this.UnlockedFullVersion();
        }
        else if (iapId.Equals(UnlockManager.all_content))
        {
            this.UnlockAllContent();
        }
        else if (iapId.Equals(UnlockManager.all_level))
        {
            this.UnlockAllLevel();
        }
        else if (iapId.Equals(UnlockManager.no_ads))
        {
            this.UnlockNoAds();
        }
    }

    private void OnPurchaseFailed(string iapId)
    {

    }

    private void OnPurchaseCancelled(string iapId)
    {

    }

    private void OnRestoreFailed(string iapId)
    {

    }

    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        // Null or empty results do nothing. The full version stops the loop because it covers the
        // other items. For example, [all_level, full_version, no_ads] unlocks all levels, then the
        // full version, and never reaches no_ads.
        if ((iapIds != null) && (iapIds.Length > 0))
        {
            foreach (string productId in iapIds)
            {
                if (productId.Equals(UnlockManager.full_version))
                {
                    this.UnlockedFullVersion();
                    break;
                }
                else if (productId.Equals(UnlockManager.all_content))
                {
                    this.UnlockAllContent();
                }
                else if (productId.Equals(UnlockManager.all_level))
                {
                    this.UnlockAllLevel();
                }
                else if (productId.Equals(UnlockManager.no_ads))
                {
                    this.UnlockNoAds();
                }
            }
        }
    }

    private void OnProductRequestBegin()
    {
        // A blocking layer covers the UI while the store request runs. OnProductRequestEnd removes
        // it, passing 0.5.
        BlockLayer.Show("BlockLayer");
    }
    private void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }

    private void OnProductsNotReady()
    {
    }

    private void UnlockedFullVersion()
    {
        // Saves and announces the unlock only the first time, so repeated purchase or restore
        // events do not dispatch again, but the buttons are always refreshed. Both unlock events
        // are sent because the full version includes content and levels, and ScenLockedController
        // listens for event_unlock_level.
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            UnlockManager.instance.SaveUnlockFullVersion();
            PluginManager.Instance.IsAdRemovedByIAP = true;
            Messenger.DispatchEvent("event_unlock_content");
            Messenger.DispatchEvent("event_unlock_level");
        }
        this.InitBtns();

        // Mini shops close after an unlock, while the full store stays open with the item greyed.
        if (this.shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    private void UnlockAllContent()
    {
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();
            Messenger.DispatchEvent("event_unlock_content");
        }
        this.InitBtns();
        if (this.shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    private void UnlockAllLevel()
    {
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            UnlockManager.instance.SaveUnlockAllLevel();
            Messenger.DispatchEvent("event_unlock_level");
        }
        this.InitBtns();
        if (this.shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Only sets the ad-removal flag and refreshes the buttons. Unlike the other unlocks, it does
    /// not close a mini shop.
    /// </summary>
    private void UnlockNoAds()
    {
        PluginManager.Instance.IsAdRemovedByIAP = true;
        this.InitBtns();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Both listener sets are removed whatever the variant, including the video listeners that
        // OnClickVideo may not have added.
        this.RemoveIapListener();
        this.RemoveAllVideoListeners();
    }
}
