/*
 * Plays level 2 through the scripted Game harness. Enter walks from the map into the locked level,
 * buys it in the lock's store and waits for the story board to close, so every test starts on the
 * same screen. Progress is read from DressupPageManager's STEP flags and from the text of the
 * lines/lineN labels. Tape strokes come either as script "drag" commands, through Measure and the
 * full test, or as raw pointer and UI drag events built by Stroke.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Level 2 (dress-up). Each measurement group sits at its end marker and the start marker lies on
// the way from the tape to it, so "drag tape Shoulder" takes the tape over both in one stroke.
public class Level2Tests
{
    /// <summary>
    /// The order here is the order of the labels: the result for Measures[i] lands in
    /// lines/line(i+1), as the full test checks. Each name is also the scene object the tape is
    /// dragged to.
    /// </summary>
    static readonly string[] Measures = { "Shoulder", "Waist", "Hips", "BackLength", "Outseam" };

    // From the map (level 2 reached) into the lock; the test's own call makes the all-levels product
    // paid, the lock's small store buys it, the story board shows and closes by itself.
    static Game Enter()
    {
        Game g = new Game(null);
        // The map level is set before Restart loads the map, so the map opens with level 2 already
        // reached and its L2 button can be tapped.
        UnlockManager.instance.SetMapLevel(2);
        g.Restart("MapPage");
        // After the load, the lock is up and the story board has not appeared yet. The story board
        // only shows once the lock is gone.
        g.Run("wait 2", "tap L2", "wait 8");
        Assert.Equal("Level2", Game.Scene);
        Assert.NotNull(Game.Find("ScenLocked(Clone)"));
        Assert.Null(Game.Find("StoryBoardPopup(Clone)"));
        // The product is marked paid before btnAllLevel is tapped, so that tap completes the
        // purchase and the lock is gone 2 seconds later.
        PluginManager.Instance.TestOnlyMarkPaid(UnlockManager.all_level);
        g.Run("tap btnAllLevel", "wait 2");
        Assert.Null(Game.Find("ScenLocked(Clone)"));
        Assert.NotNull(Game.Find("StoryBoardPopup(Clone)"));
        g.Run("wait 10");
        Assert.Null(Game.Find("StoryBoardPopup(Clone)"));
        return g;
    }

    static DressupPageManager M { get { return DressupPageManager.Instance; } }

    /// <summary>
    /// Takes a 1-based index, so Line(1) is the first measurement's label. An empty string means
    /// that group has not been measured yet.
    /// </summary>
    static string Line(int i) { return Game.Find("lines/line" + i).GetComponent<Text>().text; }

    /// <summary>
    /// Counts an object as shown only while Game.Find can find it.
    /// </summary>
    static bool Shown(string name) { return Game.Find(name) != null; }

    static void Measure(Game g)
    {
        // Makes one drag per group, in Measures order, with 2 seconds after each for its label to
        // fill. STEP_1 is only set once all five are done.
        for (int i = 0; i < Measures.Length; i++) g.Run("drag tape " + Measures[i], "wait 2");
        Assert.True(M.STEP_1);
    }

    [Fact]
    public void Level2PlaysToTheEnd()
    {
        using (Game g = Enter())
        {
            Assert.Equal(2.3f, M.gameViewController.serena.localPosition.x, 3);
            Assert.Equal(-88f, M.uiController.scoreboard.anchoredPosition.x, 3);
            Assert.True(Shown("clothTool"));
            // These are the exact label texts, including the game's own spacing, compared one by
            // one after each drag.
            string[] lines = { "Shoulder   16.9in", "Waist   24in", "Hips   35in", "BackLenth28.8in", "Outseam  33.5in" };
            for (int i = 0; i < Measures.Length; i++)
            {
                Assert.False(M.STEP_1);
                g.Run("drag tape " + Measures[i]);
                // The tape stretched from the start marker towards the pointer.
                Assert.True(M.gameViewController.measure.sizeDelta.x > 100);
                g.Run("wait 2");
                Assert.Equal(lines[i], Line(i + 1));
                // The next label must still be empty, so each drag fills exactly one label, in
                // order.
                if (i < Measures.Length - 1) Assert.Equal("", Line(i + 2));
            }
            Assert.True(M.STEP_1);
            // Once measuring is finished, the tape's tool component is disabled.
            Assert.False(M.gameViewController.tool1.enabled);

            // Each later tool follows the same pattern: drag it onto a body part, wait, then
            // confirm with btnYes. Step 2 swaps cloth1 for cloth2 and top2.
            g.Run("drag clothTool body", "wait 1.5", "tap btnYes", "wait 1.5");
            Assert.True(M.STEP_2 && Shown("cloth2") && Shown("top2") && !Shown("cloth1"));
            g.Run("drag decorateTool hair", "wait 1.5", "tap btnYes", "wait 1.5");
            Assert.True(M.STEP_3 && Shown("serena/flower"));

            // In the checklist, a step's mark scale shows whether it is done: step3 is at scale 1
            // (done) and step4 at scale 0 (not yet).
            g.Run("tap btnProgress", "wait 2");
            CheckListPopup list = Game.Find("SpaCheckListPopup(Clone)").GetComponent<CheckListPopup>();
            Assert.Equal("Level2/book.png", list.bg.sprite.name);
            Assert.Equal(1f, list.step3.transform.localScale.x, 3);
            Assert.Equal(0f, list.step4.transform.localScale.x, 3);
            g.Run("tap btnClose", "wait 1");

            g.Run("drag necklaceTool neck", "wait 1.5", "tap btnYes", "wait 1.5");
            Assert.True(M.STEP_4 && Shown("serena/necklace"));
            // The shoes tool opens a popup. Each top part is dropped on its same-named outline,
            // and once all three are in place the popup closes by itself.
            g.Run("drag shoesTool feet", "wait 5");
            foreach (string part in new[] { "heel", "sole", "strap" })
                g.Run("drag topParts/" + part + " bottomPartsPoints/" + part, "wait 3");
            g.Run("wait 3");
            Assert.True(M.STEP_5 && Shown("shoes2") && !Shown("shoes1"));
            Assert.Null(Game.Find("ShoesPopup(Clone)"));

            // There is one magic sound per step, five in all. After 4 more seconds the level
            // returns to the map with level 3 unlocked.
            Assert.Equal(5, g.Lines.Count(l => l == "play: UI/magic"));
            g.Run("wait 4");
            Assert.Equal("MapPage", Game.Scene);
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }
    }

    // One stroke of the tape through the given world points, then the release.
    static void Stroke(params Vector3[] points)
    {
        GameObject tape = Game.Find("tape");
        Vector2 at = Player.ScreenPoint(tape);
        // The press follows a real touch: pointer down and UI pointer down, one frame, and only
        // then begin drag.
        Engine.PointerDown(at);
        Engine.UIPointerDown(tape, at);
        Engine.Frame();
        Engine.UIBeginDrag(tape, at);
        foreach (Vector3 w in points)
        {
            // Each world point is turned into a screen point and reached in 8 even steps, with a
            // frame after each. For example, going from x 100 to x 180 moves 10 pixels per step.
            Vector3 s = Camera.main.WorldToScreenPoint(w);
            Vector2 from = at;
            for (int i = 1; i <= 8; i++)
            {
                at = Vector2.Lerp(from, new Vector2(s.x, s.y), i / 8f);
                Engine.PointerMove(at);
                Engine.UIDrag(tape, at);
                Engine.Frame();
            }
        }
        // The release happens at the last position reached.
        Engine.PointerUp();
        Engine.UIEndDrag(tape, at);
        Engine.Frame();
    }

    [Fact]
    public void AMeasurementTakenEndMarkerFirstDoesNotCount()
    {
        using (Game g = Enter())
        {
            Transform step = Game.Find("Shoulder").transform;
            // The group object sits on the end marker, and its first child is the start marker.
            Vector3 end = step.position, start = step.GetChild(0).position;
            // Up to the end marker's height first, so the stroke meets the end before the start.
            Stroke(new Vector3(Game.Find("tape").transform.position.x, end.y), end, start);
            g.Run("wait 2");
            // A stroke that reaches the end marker first leaves the label empty.
            Assert.Equal("", Line(1));
            g.Run("drag tape Shoulder", "wait 2");
            Assert.Equal("Shoulder   16.9in", Line(1));
            Assert.Equal("", Line(2));
        }
    }

    [Fact]
    public void TheShoesPopupFinishesOnlyWhenEveryOutlineIsFilled()
    {
        using (Game g = Enter())
        {
            // All five measurements are taken first, so STEP_1 is true before the shoes tool is
            // used.
            Measure(g);
            g.Run("drag shoesTool feet", "wait 5");
            // A part dropped on another part's outline goes back.
            g.Run("drag topParts/heel bottomPartsPoints/sole", "wait 3");
            // Heel and sole are placed but the strap is not. Even after 8 seconds the popup stays
            // open and step 5 is not set.
            g.Run("drag topParts/heel bottomPartsPoints/heel", "wait 3", "drag topParts/sole bottomPartsPoints/sole", "wait 8");
            Assert.NotNull(Game.Find("ShoesPopup(Clone)"));
            Assert.False(M.STEP_5);
            Assert.True(Shown("shoes1"));
            g.Run("drag topParts/strap bottomPartsPoints/strap", "wait 6");
            Assert.Null(Game.Find("ShoesPopup(Clone)"));
            Assert.True(M.STEP_5 && Shown("shoes2"));
        }
    }
}
