using UnityEngine;
using Xunit;

// Level 4 (party decoration). With the background on a side, each tool's drop zone is at a fixed
// screen point: table 384,318 and word 384,818 (left); stage 384,868, light 384,618 and
// decoration 384,368 (middle); drinks 236,468 and cake 536,468 (right).
public class Level4Tests
{
    // The map loads level 4 behind the lock (an earlier visit's table choice saved); the test's own
    // call makes the all-levels product paid, the lock's small store buys it, the story board ends
    // and the tool bar is up.
    static Game Enter()
    {
        Game g = new Game("MapPage");
        g.Run("wait 3");
        DataManger.instance.SaveDataForKey(DataManger.Lv4_table, 3);
        PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
        UnlockManager.currentLv = 4;
        UnlockManager.instance.SaveCurrentlv();
        Loading.Create("Level4", 0);
        g.Run("wait 3");
        Assert.Equal("Level4", Game.Scene);
        Assert.NotNull(Game.Find("ScenLocked(Clone)"));
        Assert.Equal(0, DataManger.instance.getDataForKey(DataManger.Lv4_table));
        g.Run("tap btnAllLevel", "wait 10");
        Assert.Null(Game.Find("ScenLocked(Clone)"));
        Assert.NotNull(Game.Find("Tool1"));
        return g;
    }

    static DecoratePageManager M { get { return DecoratePageManager.Instance; } }
    static DecoratePageViewController V { get { return DecoratePageManager.Instance.viewController; } }

    // A tool dropped on its zone opens its item bar; the pick loads, then the bar is closed.
    static void Pick(Game g, string tool, string at, string icon)
    {
        g.Run("drag " + tool + " " + at + " 1", "wait 2.5", "tap " + icon, "wait 1", "tap btnBack", "wait 2");
    }

    static void Cake(Game g, int from, int to)
    {
        for (int i = from; i <= to; i++) g.Run("drag " + (i <= 3 ? "plate" : "cake") + i + " slot" + i, "wait 2.5");
    }

    [Fact]
    public void Level4PlaysToTheEndAndKeepsTheChoices()
    {
        using (Game g = Enter())
        {
            Pick(g, "Tool1", "384,318", "icon_0");
            Assert.True(M.STEP_1);
            Assert.Equal("Level4/table/1.png", V.table.sprite.name);
            Pick(g, "Tool2", "384,818", "icon_1");
            Assert.True(M.STEP_2);

            g.Run("tap btnProgress", "wait 2");
            DecorateCheckListPopup list = Game.Find("DecorateChecklistPopup(Clone)").GetComponent<DecorateCheckListPopup>();
            Assert.Equal("Level4/book.png", list.bg.sprite.name);
            Assert.Equal(1f, list.step2.transform.localScale.x, 3);
            Assert.Equal(0f, list.step3.transform.localScale.x, 3);
            g.Run("tap btnClose", "wait 1");

            g.Run("drag Tool3 384,868 1", "wait 1", "tap stage2", "wait 1", "tap btnYes", "wait 1");
            Assert.Equal(V.offsetPos[1], V.bg.transform.localPosition.x, 3);
            Assert.True(M.STEP_3);
            Assert.Equal("Level4/stagebg/2/bg2.png", V.stageBg[1].sprite.name);
            Assert.True(V.stageAnim.enabled);
            Pick(g, "Tool4", "384,618", "icon_2");
            Assert.True(M.STEP_4 && g.Printed("animation: lightL 01"));
            Assert.Same(V.lightSp[0].sprite, V.lightSp[1].sprite);
            Pick(g, "Tool5", "384,368", "icon_0");
            Assert.True(M.STEP_5);
            g.Run("drag Tool6 236,468 1", "wait 1", "tap btnYes", "wait 1");
            Assert.True(M.STEP_6 && V.drinks.gameObject.activeSelf);
            Assert.Equal(100f, M.uiController.btnNext.anchoredPosition.y, 3);

            g.Run("drag Tool7 536,468 1", "wait 2.5");
            Cake(g, 1, 7);
            g.Run("wait 5");
            Assert.True(M.STEP_7 && V.cake.gameObject.activeSelf);
            Assert.Equal(V.offsetPos[2], V.bg.transform.localPosition.x, 3);
            Assert.Equal(-155f, M.uiController.btnNext.anchoredPosition.y, 3);

            // What level 5 reads.
            int[] saved = { 1, 2, 2, 3, 1 };
            string[] keys = { DataManger.Lv4_table, DataManger.Lv4_word, DataManger.Lv4_stagebg, DataManger.Lv4_light, DataManger.Lv4_deco };
            for (int i = 0; i < keys.Length; i++) Assert.Equal(saved[i], DataManger.instance.getDataForKey(keys[i]));

            g.Run("tap btnNext", "wait 6");
            Assert.Equal("MapPage", Game.Scene);
            Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }
    }

    [Fact]
    public void AnItemThatFailsToLoadSavesNothing()
    {
        using (Game g = Enter())
        {
            g.Run("drag Tool1 384,318 1", "wait 2.5");
            Game.Find("icon_1").name = "icon_9"; // table/10.png does not exist
            g.Run("tap icon_9", "wait 1");
            Assert.True(g.Printed("Cannot load Level4/table/10.png"));
            Assert.Equal(0, DataManger.instance.getDataForKey(DataManger.Lv4_table));
            Assert.Null(V.table.sprite);
            g.Run("tap icon_0", "wait 1");
            Assert.Equal(1, DataManger.instance.getDataForKey(DataManger.Lv4_table));
        }
    }

    [Fact]
    public void TheCakeTakesThreePlatePiecesThenFourCakePieces()
    {
        using (Game g = Enter())
        {
            g.Run("drag Tool7 536,468 1", "wait 2.5");
            CakePopupController p = Game.Find("CakePopup(Clone)").GetComponent<CakePopupController>();
            Cake(g, 1, 2);
            Assert.True(p.plateParts.gameObject.activeSelf && !p.cakeParts.gameObject.activeSelf);
            Cake(g, 3, 3);
            Assert.True(!p.plateParts.gameObject.activeSelf && p.cakeParts.gameObject.activeSelf);
            Assert.Equal("Level4/cake/yinying2.png", p.shaden.sprite.name);
            Assert.False(p.topParts.GetChild(0).gameObject.activeSelf);
            Cake(g, 4, 6);
            Assert.True(p && !M.STEP_7);
            float y = p.topParts.localPosition.y;
            Cake(g, 7, 7);
            // The finished cake sinks 100 below where it stood in its popup.
            Assert.Equal(y - 100, p.topParts.localPosition.y, 3);
            g.Run("wait 2");
            Assert.False(p);
            Assert.True(M.STEP_7 && V.cake.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheBackgroundPansOnlyWhenTheSideChanges()
    {
        using (Game g = Enter())
        {
            Transform bg = V.bg.transform;
            // Moved a little off its place: a pan would put it back, no pan leaves it. Each tool is
            // dropped beside the bar, away from its zone.
            bg.localPosition = new Vector3(7f, 0, 0);
            g.Run("drag Tool2 150,823", "wait 0.5");
            Assert.Equal(7f, bg.localPosition.x, 3);
            g.Run("drag Tool4 150,573", "wait 0.5");
            Assert.Equal(V.offsetPos[1], bg.localPosition.x, 3);
            bg.localPosition = new Vector3(0.5f, 0, 0);
            g.Run("drag Tool5 150,448", "wait 0.5");
            Assert.Equal(0.5f, bg.localPosition.x, 3);
            g.Run("drag Tool6 150,323", "wait 0.5");
            Assert.Equal(V.offsetPos[2], bg.localPosition.x, 3);
            g.Run("drag Tool1 150,948", "wait 0.5");
            Assert.Equal(V.offsetPos[0], bg.localPosition.x, 3);
        }
    }
}
