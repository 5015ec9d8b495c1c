/*
 * Enters the locked Level2 through the loader, with no purchase and no reward, and checks for the
 * lock and its small store. Each test then unlocks the level either by a paid purchase or by a
 * rewarded video. Started checks that the lock and store are gone and that the storyboard has
 * played.
 */
using System;
using UnityEngine;
using Xunit;

// The lock on levels 2 to 5: Level2 loaded as the map loads it.
public class SceneLockTests
{
    static Game Enter()
    {
        Game g = new Game("MapPage");
        g.Run("wait 3");
        // The delay of 0 loads the level right away, along the same path the map takes.
        Loading.Create("Level2", 0);
        g.Run("wait 3");
        Assert.Equal("Level2", Game.Scene);
        Assert.NotNull(Game.Find("ScenLocked(Clone)"));
        // The small store for levels: its own unlock, the video and the way to the full store.
        Assert.NotNull(Game.Find("MiniIapPopup(Clone)"));
        foreach (string b in new[] { "btnAllLevel", "btnVideo", "miniMainShop" }) Assert.NotNull(Game.Find(b));
        // The small store offers only the level unlock, the video and a link to the full store, so
        // the full-store buttons must be absent.
        foreach (string b in new[] { "btnFullVersion", "btnAllContent", "btnNoAds", "btnRestore" }) Assert.Null(Game.Find(b));
        // While the lock is shown, the level's storyboard sound must not have played.
        Assert.False(g.Printed("play: Level2/storyboard2"));
        return g;
    }

    static void Started(Game g)
    {
        Assert.Null(Game.Find("ScenLocked(Clone)"));
        Assert.Null(Game.Find("MiniIapPopup(Clone)"));
        Assert.NotNull(Game.Find("StoryBoardPopup(Clone)"));
        Assert.True(g.Printed("play: Level2/storyboard2"));
    }

    [Fact]
    public void APaidAllLevelsPurchaseRemovesTheLockAndTheLevelStarts()
    {
        using (Game g = Enter())
        {
            g.Run("tap btnAllLevel", "wait 2");
            Assert.True(g.Printed("purchase asked: " + UnlockManager.all_level));
            // The first tap, with nothing paid, only asks for the purchase and leaves the lock in
            // place.
            Assert.NotNull(Game.Find("ScenLocked(Clone)"));

            PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
            g.Run("tap btnAllLevel", "wait 2");
            Started(g);
            // The all-level purchase opens every locked level, so Level5 is open too.
            Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("Level5"));
        }
    }

    [Fact]
    public void ARewardUnlocksTheLevelForADay()
    {
        using (Game g = Enter())
        {
            g.Run("tap btnVideo", "wait 2");
            Assert.True(g.Printed("reward ad not ready"));
            Assert.NotNull(Game.Find("ScenLocked(Clone)"));

            PluginManager.Instance.TestOnlyArmRewardAd(false);
            g.Run("tap btnVideo", "wait 2");
            Started(g);
            // The reward opens only the level it was watched for, so Level3 stays locked.
            Assert.False(UnlockManager.instance.GetMapSceneUnlockStatus("Level3"));

            // It holds just short of a day; a day later the same reward no longer opens it.
            long ticks = long.Parse(PlayerPrefs.GetString("Level2"));
            PlayerPrefs.SetString("Level2", (ticks - TimeSpan.FromHours(23.9).Ticks).ToString());
            Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("Level2"));
            PlayerPrefs.SetString("Level2", (ticks - TimeSpan.FromHours(24).Ticks).ToString());
            PlayerPrefs.Save();
            g.Restart("MapPage");
            g.Run("wait 3");
            Loading.Create("Level2", 0);
            g.Run("wait 3");
            Assert.NotNull(Game.Find("ScenLocked(Clone)"));
            // A single storyboard line means that only the first, unlocked entry played it, and
            // the relocked entry did not.
            Assert.Single(g.Lines, l => l == "play: Level2/storyboard2");
            // Closing the lock and tapping the map button returns the player to MapPage.
            g.Run("tap btnClose", "wait 1", "tap btnMap", "wait 3");
            Assert.Equal("MapPage", Game.Scene);
        }
    }
}
