using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The store, opened from the home page; only the test's own call on the SDK stand-in
// makes a product paid or an ad rewarded.
public class StoreTests
{
    /// <summary>
    /// The four purchase buttons, used both for the grey checks and for the taps without a network.
    /// </summary>
    static readonly string[] Buttons = { "btnFullVersion", "btnAllLevel", "btnAllContent", "btnNoAds" };

    /// <summary>
    /// These counters are instance fields, and xUnit builds a new test-class instance for each
    /// test, so the counts start at zero in every test.
    /// </summary>
    int contentUnlockEvents, levelUnlockEvents;

    Game Home()
    {
        Game g = new Game("HomePage");
        // The listeners are added before any tap, so every unlock event a purchase or restore
        // sends is counted.
        Messenger.AddListener("event_unlock_content", () => contentUnlockEvents++);
        Messenger.AddListener("event_unlock_level", () => levelUnlockEvents++);
        g.Run("wait 3", "tap btnStore", "wait 1");
        Assert.NotNull(Game.Find("IapPopUp(Clone)"));
        return g;
    }

    /// <summary>
    /// A button counts as greyed only when it is both disabled and tinted gray; either one alone
    /// does not count.
    /// </summary>
    static bool Greyed(string name)
    {
        GameObject b = Game.Find(name);
        return !b.GetComponent<Button>().enabled && b.GetComponent<Image>().color == Color.gray;
    }

    [Fact]
    public void APaidFullVersionGreysEveryButtonAndSendsTheEventsOnce()
    {
        using (Game g = Home())
        {
            // The product is marked paid before the tap, so the purchase request finishes as
            // bought.
            PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.full_version);
            g.Run("tap btnFullVersion");
            Assert.True(g.Printed("purchase asked: " + UnlockManager.full_version));
            // BlockLayer covers the popup while the purchase is in flight and is gone one second
            // later.
            Assert.NotNull(Game.Find("BlockLayer(Clone)"));
            g.Run("wait 1");
            Assert.Null(Game.Find("BlockLayer(Clone)"));
            // Owning the full version greys all four purchase buttons, including the ones for
            // parts it contains.
            foreach (string b in Buttons) Assert.True(Greyed(b), b);
            Assert.True(UnlockManager.instance.GetUnlockFullVersion() && PluginManager.Instance.IsAdRemovedByIAP);
            Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("Level3"));

            // Owned: the greyed button takes no tap; a restore asks nothing and sends nothing.
            g.Run("tap btnFullVersion", "tap btnRestore", "wait 1");
            Assert.True(g.Printed("alert: You've already purchased all items."));
            Assert.False(g.Printed("restore asked"));
            // A count of one for each event shows that neither the second tap nor the restore sent
            // the unlock events again.
            Assert.Equal(1, contentUnlockEvents);
            Assert.Equal(1, levelUnlockEvents);
            Assert.NotNull(Game.Find("IapPopUp(Clone)"));
        }
    }

    [Fact]
    public void RestoreWithTwoPaidProductsUnlocksBoth()
    {
        using (Game g = Home())
        {
            // Two products are marked paid, but not the full version, so a restore should unlock
            // exactly those two.
            PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_content, UnlockManager.all_level);
            g.Run("tap btnRestore", "wait 1");
            Assert.True(g.Printed("restore asked"));
            Assert.True(UnlockManager.instance.GetUnlockAllContent() && UnlockManager.instance.GetUnlockAllLevel());
            Assert.False(UnlockManager.instance.GetUnlockFullVersion());
            Assert.True(Greyed("btnAllLevel") && Greyed("btnAllContent"));
            // The full version and no-ads were not restored, so their buttons stay active.
            Assert.False(Greyed("btnFullVersion") || Greyed("btnNoAds"));
            Assert.Equal(1, contentUnlockEvents);
            Assert.Equal(1, levelUnlockEvents);
            Assert.Null(Game.Find("BlockLayer(Clone)"));
        }
    }

    [Fact]
    public void WithNoNetworkEachButtonSaysSoAndAsksNothing()
    {
        using (Game g = Home())
        {
            // With no network, nothing is asked even though the full version is marked paid.
            PluginManager.netAvailable = false;
            PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.full_version);
            foreach (string b in Buttons) g.Run("tap " + b);
            g.Run("tap btnRestore", "wait 1");
            // Five alerts: one for each of the four purchase buttons and one for restore.
            Assert.Equal(5, g.Lines.FindAll(l => l == "alert: Please connect to internet and try again!").Count);
            Assert.False(g.Printed("purchase asked") || g.Printed("restore asked") || g.Printed("prefab: BlockLayer"));
            Assert.False(UnlockManager.instance.GetUnlockFullVersion());
        }
    }

    [Fact]
    public void TheVideoUnlocksOnlyForAnUnskippedReward()
    {
        using (Game g = new Game("HomePage"))
        {
            int unlocked = 0;
            IapPopUp p = BasePopUp.Show<IapPopUp>("MiniIapPopup");
            // With a null video id, the tap starts no reward ad at all.
            p.SetVideoUnlockCallback(null, () => unlocked++);
            g.Run("wait 1", "tap btnVideo");
            Assert.False(g.Printed("reward ad"));

            p.SetVideoUnlockCallback("video1", () => unlocked++);
            g.Run("tap btnVideo", "wait 1");
            Assert.True(g.Printed("reward ad not ready"));
            // The argument true arms a reward ad that the player skips, which gives no unlock.
            PluginManager.Instance.TestOnlyArmRewardAd(true);
            g.Run("tap btnVideo", "wait 1");
            Assert.Equal(0, unlocked);
            // The skipped ad dropped the popup's listeners: a later reward is not the popup's.
            PluginManager.Instance.TestOnlyArmRewardAd(false);
            // A reward shown from outside the popup returns true but does not reach the popup's
            // callback, and the popup stays open.
            Assert.True(PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(null));
            g.Run("wait 1");
            Assert.Equal(0, unlocked);
            Assert.NotNull(Game.Find("MiniIapPopup(Clone)"));

            PluginManager.Instance.TestOnlyArmRewardAd(false);
            // An unskipped reward runs the callback once and closes the popup.
            g.Run("tap btnVideo", "wait 1");
            Assert.Equal(1, unlocked);
            Assert.Null(Game.Find("MiniIapPopup(Clone)"));
        }
    }
}
