using System.IO;
using UnityEngine;
using Xunit;

public class Level4Tests
{
    // Map, then level 4 behind the lock; the test's own call makes the all-levels product paid,
    // the lock's small store buys it, the story board ends and the tool bar is up.
    static Game Enter()
    {
        Game g = new Game("MapPage");
        g.Run("wait 3");
        PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
        UnlockManager.currentLv = 4;
        UnlockManager.instance.SaveCurrentlv();
        Loading.Create("Level4", 0);
        g.Run("wait 3");
        Assert.NotNull(Game.Find("ScenLocked(Clone)") ?? Game.Find("ScenLocked"));
        g.Run("tap btnAllLevel", "wait 10");
        Assert.Null(Game.Find("lockBtn"));
        return g;
    }

    [Fact]
    public void Level4PlaysToTheEnd()
    {
        Game g = Enter();
        try
        {
            g.Run("drag Tool1 384,318 1", "wait 2.5", "tap icon_0", "wait 1", "tap btnBack", "wait 2");
            g.Run("drag Tool2 384,818 1", "wait 2.5", "tap icon_1", "wait 1", "tap btnBack", "wait 2");
            g.Run("drag Tool3 384,868 1", "wait 1", "tap stage2", "wait 1", "tap btnYes", "wait 1");
            g.Run("drag Tool4 384,618 1", "wait 2.5", "tap icon_2", "wait 1", "tap btnBack", "wait 2");
            g.Run("drag Tool5 384,368 1", "wait 2.5", "tap icon_0", "wait 1", "tap btnBack", "wait 2");
            g.Run("drag Tool6 236,468 1", "wait 1", "tap btnYes", "wait 1");
            g.Run("drag Tool7 536,468 1", "wait 2.5");
            for (int i = 1; i <= 3; i++) g.Run("drag plate" + i + " slot" + i, "wait 2");
            g.Run("wait 2");
            for (int i = 4; i <= 7; i++) g.Run("drag cake" + i + " slot" + i, "wait 2");
            g.Run("wait 6", "prefs", "tap btnNext", "wait 6");
        }
        finally { File.WriteAllLines("/tmp/lv4-out.txt", g.Lines); g.Dispose(); }
    }
}
