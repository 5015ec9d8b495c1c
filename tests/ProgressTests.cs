/*
 * Writes progress through UnlockManager and DataManger, restarts the game and reads it back, then
 * checks that the purchase flags build on each other. Neither test opens a scene; both work only
 * on the saved values.
 */
using UnityEngine;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void ProgressSurvivesARestart()
    {
        using (Game g = new Game(null))
        {
            UnlockManager.instance.SetMapLevel(3);
            // After a restart the expected map level is 3, so setting a lower level after a higher
            // one must leave the higher one stored.
            UnlockManager.instance.SetMapLevel(2);
            UnlockManager.currentLv = 3;
            UnlockManager.instance.SaveCurrentlv();
            UnlockManager.instance.SaveLvCompleteCount();
            UnlockManager.instance.SaveLvCompleteCount();
            UnlockManager.instance.SaveRateused();
            DataManger.instance.SaveDataForKey(DataManger.Lv4_table, 2);

            // Init runs on the restarted game before any getter is read, so each assert below sees
            // only what was saved before the restart.
            g.Restart(null);
            UnlockManager.instance.Init();
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(3, UnlockManager.currentLv);
            Assert.Equal(2, UnlockManager.instance.GetLvCompleteCount());
            Assert.True(UnlockManager.instance.GetRateused());
            Assert.Equal(2, DataManger.instance.getDataForKey(DataManger.Lv4_table));
        }
    }

    [Fact]
    public void FullVersionImpliesAllContentAndAllLevels()
    {
        using (Game g = new Game(null))
        {
            Assert.False(UnlockManager.instance.GetUnlockAllContent());
            Assert.False(UnlockManager.instance.GetMapSceneUnlockStatus("Level2"));
            UnlockManager.instance.SaveUnlockAllContent();
            Assert.True(UnlockManager.instance.GetUnlockAllContent());
            // All content on its own leaves levels locked; only the full-version purchase turns on
            // the all-level flag, and with it Level2.
            Assert.False(UnlockManager.instance.GetUnlockAllLevel());
            UnlockManager.instance.SaveUnlockFullVersion();
            Assert.True(UnlockManager.instance.GetUnlockAllLevel());
            Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("Level2"));
        }
    }
}
