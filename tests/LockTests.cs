/*
 * Checks level 3's two lock kinds: each purchase opens only its own kind, and a rewarded video
 * opens the other. Start enters through Level3Tests.Enter, opens the level with an armed reward
 * ad, and shows the blusher bar with both locks still closed. Buy marks a product paid and buys it
 * through the store. The other lock stays shut on a first try; once the ad is armed again, a
 * second try opens it and stores the item's id in PlayerPrefs.
 */
using UnityEngine;
using Xunit;

// Level 3's video locks: the lipstick tool (all-levels kind) and the last blusher icon (content kind).
public class LockTests
{
    static MakeupUIController UI { get { return MakeupPageManager.Instance.uiController; } }
    /// <summary>
    /// Both properties look their objects up by name each time they are used, under the bars of the
    /// current level's UI controller.
    /// </summary>
    static BaseTool Tool { get { return UI.firstBar.Find("mouthTool").GetComponent<BaseTool>(); } }
    static ToolIconButton Icon { get { return UI.blusherIcons.Find("icon_3").GetComponent<ToolIconButton>(); } }

    // Level 3 opened by a reward (not a purchase), with the blusher bar shown.
    static Game Start()
    {
        Game g = Level3Tests.Enter();
        // The ad is armed before btnVideo, so the level is opened by the reward rather than by a
        // purchase.
        PluginManager.Instance.TestOnlyArmRewardAd(false);
        g.Run("tap btnVideo", "wait 2", "tap image", "wait 3", "drag blusherTool blusherZone", "wait 5");
        Assert.True(Tool.lockIcon.activeSelf);
        Assert.True(Icon.lockIcon.activeSelf);
        return g;
    }

    static void Buy(Game g, string product, string button)
    {
        PluginManager.Instance.TestOnlyMarkPaid(product);
        // The store is closed after buying so the level's own buttons can be tapped again.
        g.Run("tap btnStore", "wait 1", "tap " + button, "wait 1", "tap btnClose", "wait 1");
    }

    [Fact]
    public void TheLevelsPurchaseOpensTheToolNotTheIconWhichARewardOpens()
    {
        using (Game g = Start())
        {
            Buy(g, UnlockManager.all_level, "btnAllLevel");
            Assert.False(Tool.lockIcon.activeSelf);
            Assert.True(Icon.lockIcon.activeSelf);
            // This first try on the icon leaves it locked.
            g.Run("tap icon_3", "wait 1");
            Assert.True(Icon.lockIcon.activeSelf);
            PluginManager.Instance.TestOnlyArmRewardAd(false);
            g.Run("tap icon_3", "wait 1");
            Assert.False(Icon.lockIcon.activeSelf);
            Assert.True(PlayerPrefs.HasKey(Icon.id));
        }
    }

    [Fact]
    public void TheContentPurchaseOpensTheIconNotTheToolWhichARewardOpens()
    {
        using (Game g = Start())
        {
            Buy(g, UnlockManager.all_content, "btnAllContent");
            Assert.False(Icon.lockIcon.activeSelf);
            Assert.True(Tool.lockIcon.activeSelf);
            // The blusher bar is closed before mouthTool is tapped. The first btnVideo leaves the
            // tool locked.
            g.Run("tap btnBack", "wait 2", "tap mouthTool", "wait 1", "tap btnVideo", "wait 1");
            Assert.True(Tool.lockIcon.activeSelf);
            PluginManager.Instance.TestOnlyArmRewardAd(false);
            g.Run("tap btnVideo", "wait 2");
            Assert.False(Tool.lockIcon.activeSelf);
            Assert.True(PlayerPrefs.HasKey(Tool.id));
        }
    }
}
