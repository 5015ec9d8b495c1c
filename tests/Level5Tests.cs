/*
 * Plays level 5, the stage level, through the scripted harness. SavePicks writes level 4 choices
 * to DataManger. The stage reads them at load, so picks saved before a load appear as level 4
 * sprites, and without them the stage keeps its own. Enter loads the level as the map does and
 * stops at the lock, buying the all-levels product only when asked. The tests check labels, sprite
 * names, log lines, a file written to the gallery, and the vote counters.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level5Tests
{
    /// <summary>
    /// Returns the sprite's name, or null when the renderer has no sprite. Unity's bool conversion
    /// on the Sprite covers the missing case.
    /// </summary>
    static string SpriteOf(string name)
    {
        Sprite s = Game.Find(name).GetComponent<SpriteRenderer>().sprite;
        return s ? s.name : null;
    }

    static string TextOf(string name) { return Game.Find(name).GetComponent<Text>().text; }

    // The level 4 picks, saved as level 4 saves them.
    static void SavePicks()
    {
        // The tests expect these numbers straight in the paths: table 2 gives Level4/table/2.png,
        // and stagebg 2 gives both stagebg/2/bg1.png and bg2.png.
        DataManger.instance.SaveDataForKey(DataManger.Lv4_table, 2);
        DataManger.instance.SaveDataForKey(DataManger.Lv4_word, 3);
        DataManger.instance.SaveDataForKey(DataManger.Lv4_deco, 1);
        DataManger.instance.SaveDataForKey(DataManger.Lv4_light, 4);
        DataManger.instance.SaveDataForKey(DataManger.Lv4_stagebg, 2);
    }

    // Loads Level5 as the map does; with paid, the all-levels product bought in the lock's store opens it.
    static void Enter(Game g, bool paid)
    {
        Loading.Create("Level5", 0);
        g.Run("wait 3");
        Assert.NotNull(Game.Find("ScenLocked(Clone)"));
        // Without paid, the level stays behind the lock. That is enough for checking the stage
        // sprites.
        if (!paid) return;
        PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
        g.Run("tap btnAllLevel", "wait 2");
        Assert.Null(Game.Find("ScenLocked(Clone)"));
    }

    [Fact]
    public void TheWholeLevelPlaysFromTheLockToTheMap()
    {
        using (Game g = new Game(null))
        {
            // The picks and the map level are stored before Restart loads the map, and the product
            // is marked paid before L5 is tapped.
            SavePicks();
            UnlockManager.instance.SetMapLevel(5);
            g.Restart("MapPage");
            PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
            g.Run("wait 2", "tap L5", "wait 14");
            Assert.Equal("Level5", Game.Scene);
            Assert.NotNull(Game.Find("ScenLocked(Clone)"));
            Assert.Equal("Level4/table/2.png", SpriteOf("table"));
            // The story board stays hidden while the lock is up and appears once it goes.
            Assert.Null(Game.Find("StoryBoardPopup(Clone)"));
            g.Run("tap btnAllLevel", "wait 2");
            Assert.Null(Game.Find("ScenLocked(Clone)"));
            Assert.NotNull(Game.Find("StoryBoardPopup(Clone)"));
            g.Run("wait 6", "tap btnProgress", "wait 1");
            Assert.NotNull(Game.Find("SpaCheckListPopup(Clone)"));
            g.Run("tap btnClose", "wait 2");
            Assert.Equal("Serena, you're finally here!", TextOf("rightTxt/text"));
            g.Run("tap talkUI/btnNext", "wait 1");
            Assert.Equal("Yes, I am here.", TextOf("leftTxt/text"));
            // Two more taps end the first talk, and its UI is removed.
            g.Run("tap talkUI/btnNext", "wait 1", "tap talkUI/btnNext", "wait 1");
            Assert.Null(Game.Find("talkUI"));
            g.Run("drag cameraTool nateAnim1", "wait 4");
            // Dragging the camera onto Nate plays the camera sound and opens the photo popup with
            // its download button.
            Assert.True(g.Printed("play: UI/button_camera"));
            g.Run("tap btnDownload", "wait 1");
            Assert.True(g.Printed("alert: Saved succesfully."));
            g.Run("tap btnClose", "wait 9");
            // Closing the photo pans the background to the second offset, checked to 2 decimal
            // places.
            Assert.Equal(StagePageManager.Instance.viewController.offsetPos[1], Game.Find("container/bg").transform.localPosition.x, 2);
            Assert.Equal("Level5/katie.png", Game.Find("rightTxt").GetComponent<Image>().sprite.name);
            Assert.StartsWith("Wow, Serena.", TextOf("rightTxt/text"));
            // The second talk takes five taps to end.
            for (int i = 0; i < 5; i++) g.Run("tap talkUI/btnNext", "wait 1");
            Assert.Null(Game.Find("talkUI"));
            g.Run("drag cameraTool katieAnim2", "wait 10", "tap btnClose", "wait 1");
            Assert.NotNull(Game.Find("DrinkSelectPopup(Clone)"));
            g.Run("tap btnYes", "wait 2");
            Assert.Equal(StagePageManager.Instance.viewController.offsetPos[2], Game.Find("container/bg").transform.localPosition.x, 2);
            // Each cup is dragged onto its own character's animation.
            g.Run("drag s_cup serenaAnim3", "drag k_cup katieAnim3", "drag n_cup nateAnim3", "wait 4");
            Assert.True(g.Printed("animation: katieAnim3 animation4"));
            g.Run("tap btnYes", "wait 22");
            // The counters show their digits separated by spaces: 220 for Serena and 190 for
            // Regina.
            Assert.Equal("2 2 0", TextOf("serenaText"));
            Assert.Equal("1 9 0", TextOf("reginaText"));
            g.Run("tap top/btnNext", "wait 4", "drag pic1 100,568", "wait 1", "drag pic2 100,568", "wait 9");
            // Part way through, the text is still an unfinished sentence starting "And I" with no
            // full stop. Seven seconds later it ends with the closing sentence.
            Assert.Matches("^And I[^.]+$", TextOf("preText"));
            g.Run("wait 7");
            Assert.EndsWith("I feel great being the new Serena. ", TextOf("preText"));
            g.Run("wait 18");
            // The sign-off is "XOXO " followed by exactly 11 characters.
            Assert.Matches("^XOXO .{11}$", TextOf("nextStory/text"));
            g.Run("wait 3");
            Assert.Equal("MapPage", Game.Scene);
            // No exception was printed anywhere in the run.
            Assert.False(g.Printed("exception"));
        }
    }

    [Fact]
    public void TheStageShowsTheSavedLevel4PicksOrItsOwnSprites()
    {
        using (Game g = new Game(null))
        {
            // With nothing saved, every stage part shows its own sprite, named
            // Level5/scene/<name>.
            Enter(g, false);
            foreach (string name in new[] { "table", "word", "deco", "lightL", "lightR", "stageBg1", "stageBg2" })
                Assert.Equal("Level5/scene/" + name, SpriteOf(name));
            SavePicks();
            // The picks are saved between two loads, so only the second load sees them.
            g.Restart(null);
            Enter(g, false);
            Assert.Equal("Level4/table/2.png", SpriteOf("table"));
            Assert.Equal("Level4/word/3.png", SpriteOf("word"));
            Assert.Equal("Level4/deco/1.png", SpriteOf("deco"));
            Assert.Equal("Level4/light/4.png", SpriteOf("lightL"));
            Assert.Equal("Level4/light/4.png", SpriteOf("lightR"));
            Assert.Equal("Level4/stagebg/2/bg1.png", SpriteOf("stageBg1"));
            Assert.Equal("Level4/stagebg/2/bg2.png", SpriteOf("stageBg2"));
        }
    }

    [Fact]
    public void DownloadSavesThePhotoToAFile()
    {
        using (Game g = new Game(null))
        {
            Enter(g, true);
            // As the selfie opens it.
            BasePopUp.Show<PhotopopupCtr>("photopopup").photoIndex = 2;
            g.Run("wait 1", "tap btnDownload", "wait 1");
            // Exactly one file must exist anywhere under the Gallery folder, and it must match the
            // streaming-asset photo byte for byte.
            string file = Assert.Single(Directory.GetFiles(Path.Combine(g.SaveFolder, "Gallery"), "*", SearchOption.AllDirectories));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Level5/photo/2.png")), File.ReadAllBytes(file));
            Assert.True(g.Printed("alert: Saved succesfully."));
        }
    }

    [Fact]
    public void TheVoteCountsSerenaTo220AndReginaTo190()
    {
        using (Game g = new Game(null))
        {
            Enter(g, true);
            // As the queen popup's Yes does.
            StagePageManager.Instance.StartStoryView();
            g.Run("wait 9");
            string mid = TextOf("serenaText");
            Assert.Matches(@"^\d \d \d$", mid);
            // After 9 seconds, the counter shows three digits that are not yet the final ones.
            Assert.NotEqual("2 2 0", mid);
            g.Run("wait 8");
            Assert.Equal("2 2 0", TextOf("serenaText"));
            Assert.Equal("1 9 0", TextOf("reginaText"));
            Assert.True(g.Printed("log: particles: caidai"));
            g.Run("wait 5");
            // After the vote, the next button slides to -150.
            Assert.Equal(-150f, ((RectTransform)Game.Find("top/btnNext").transform).anchoredPosition.y, 1);
        }
    }
}
