/*
 * Tests the home flow: launching with saved data, the reset dialog and the back key. Each test
 * drives a Game session with waits, taps and key presses, then checks the scene name,
 * UnlockManager fields, PlayerPrefs and printed lines.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    // Launch with saved data on Android: the platform code picks the store ids, the saved level and
    // sound setting are applied, home follows the network check; Play works only once grown in.
    [Theory]
    [InlineData("32", "gp.")]
    [InlineData("7", "amazon.")]
    public void LaunchToHomeWithThePlatformCode(string code, string ids)
    {
        // Set before the Game starts so the launch reads it, and cleared in finally so later tests
        // run without it.
        Environment.SetEnvironmentVariable("SDK_PLATFORM_CODE", code);
        try
        {
            using (Game g = new Game(null))
            {
                // Saved with no scene loaded; Restart then launches from LaunchPage over the same
                // save folder, as a second run of the game would.
                PlayerPrefs.SetInt("CurrentLv", 3);
                PlayerPrefs.SetInt("audio", 0);
                PlayerPrefs.Save();
                g.Restart();
                // Five seconds in, the launch page is still up, yet the store ids, level and
                // volume are already applied; home follows a second later.
                g.Run("wait 5");
                Assert.Equal("LaunchPage", Game.Scene);
                Assert.Equal(ids + "fullversion", UnlockManager.full_version);
                Assert.Equal(ids + "allcontent", UnlockManager.all_content);
                Assert.Equal(ids + "alllevel", UnlockManager.all_level);
                Assert.Equal(ids + "noads", UnlockManager.no_ads);
                Assert.Equal(3, UnlockManager.currentLv);
                Assert.Equal(0f, AudioListener.volume);
                g.Run("wait 1");
                Assert.Equal("HomePage", Game.Scene);
                // The first Play tap, one second after home appears, changes nothing; the later
                // tap opens a Loading screen that ends in StoryPage.
                g.Run("wait 1", "tap btnPlay", "wait 2");
                Assert.Equal("HomePage", Game.Scene);
                g.Run("tap btnPlay", "wait 1.6");
                Assert.NotNull(Loading.current);
                g.Run("wait 1");
                Assert.Equal("StoryPage", Game.Scene);
            }
        }
        finally { Environment.SetEnvironmentVariable("SDK_PLATFORM_CODE", null); }
    }

    [Fact]
    public void ResetAsksFirstAndYesPutsTheMapBackToLevelOne()
    {
        using (Game g = new Game(null))
        {
            // Level 4 is unlocked and saved as current before the restart, so home starts from
            // that save.
            UnlockManager.instance.SetMapLevel(4);
            UnlockManager.currentLv = 4;
            UnlockManager.instance.SaveCurrentlv();
            g.Restart();
            g.Run("wait 12", "tap btnReset", "wait 1");
            Assert.NotNull(Game.Find("ConfirmPopUp(Clone)/container/reset"));
            g.Run("tap btnNo", "wait 1");
            Assert.Null(Game.Find("ConfirmPopUp(Clone)"));
            // No leaves both the unlocked map level and the saved current level at 4.
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(4, PlayerPrefs.GetInt("CurrentLv"));
            g.Run("tap btnReset", "wait 1", "tap btnYes", "wait 1");
            Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
            // After a restart the current level read back from the save is 1.
            g.Restart();
            g.Run("wait 1");
            Assert.Equal(1, UnlockManager.currentLv);
        }
    }

    // The back key asks to quit, except while a loading screen or another confirm dialog is up.
    [Fact]
    public void BackKeyAsksToQuitOnlyWhenNothingElseIsUp()
    {
        using (Game g = new Game("MapPage"))
        {
            g.Run("wait 2", "tap btnHome", "wait 0.3");
            Assert.Equal("HomePage", Game.Scene);
            // Escape this soon after leaving the map opens no dialog.
            g.Run("key escape", "wait 1");
            Assert.Null(Game.Find("ConfirmPopUp(Clone)"));
            g.Run("wait 1", "tap btnReset", "wait 1", "key escape", "wait 1");
            Assert.Null(Game.Find("endgame"));
            // Escape while the reset dialog is up opens no quit dialog: exactly one confirm
            // controller exists across all roots.
            Assert.Single(Engine.Roots().SelectMany(r => r.GetComponentsInChildren<ConfirmPopUpController>()));
            g.Run("tap btnNo", "wait 1", "key escape", "wait 1");
            Assert.NotNull(Game.Find("ConfirmPopUp(Clone)/container/endgame"));
            g.Run("tap btnNo", "wait 1");
            // quit is printed only after Yes on the quit dialog, never after No.
            Assert.False(g.Printed("quit"));
            g.Run("key escape", "wait 1", "tap btnYes", "wait 1");
            Assert.True(g.Printed("quit"));
        }
    }
}
