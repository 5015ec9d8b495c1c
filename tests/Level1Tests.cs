/*
 * Plays Level1's spa through scripted player moves. Each test enters from the map with Enter,
 * skips or steps through the dialogue, then replays the step scripts below. It checks
 * SpaPageManager's STEP flags, counts of printed sound and particle lines, which objects exist and
 * the active scene. The scripts run in a set order, since each assumes the tools, popups and flags
 * left by those before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Level 1 (spa), entered from the map as a player does; it has no lock.
public class Level1Tests
{
    /// <summary>
    /// Tool1 then Tool2 over the face and brow2 finish step 1; one test drops the last wait to
    /// catch the progress spin mid-turn.
    /// </summary>
    static readonly string[] Foam = { "drag Tool1 face", "drag Tool1 brow2", "wait 1", "drag Tool2 face", "drag Tool2 brow2", "wait 1" };
    /// <summary>
    /// Tool3 onto the drug opens WaterPopup, where the drink steps happen.
    /// </summary>
    static readonly string[] OpenWater = { "drag Tool3 drug", "wait 4" };
    /// <summary>
    /// Three fruits into the blender; a fourth is refused, as one test checks.
    /// </summary>
    static readonly string[] Fruits = { "drag fruit0 Jiqi", "drag fruit2 Jiqi", "drag fruit3 Jiqi", "wait 3" };
    /// <summary>
    /// Two round trips of the spoon from bowl to jar empty the bowl and close WaterPopup.
    /// </summary>
    static readonly string[] Scoops = { "drag Shaozi Wan", "drag Shaozi Bottle", "drag Shaozi Wan", "drag Shaozi Bottle", "wait 3" };

    /// <summary>
    /// Drink order: open water, fruits, Start to blend, pour the blender into the bowl, add milk,
    /// hold the spoon in the bowl, then scoop; steps out of this order do nothing.
    /// </summary>
    static readonly string[] Drink = OpenWater.Concat(Fruits).Concat(new[] { "tap startBtn", "wait 3.5", "drag Jiqi Wan", "wait 3.5",
        "drag milk Wan", "wait 3.5", "drag Shaozi Wan 5.5", "wait 1" }).Concat(Scoops).ToArray();
    /// <summary>
    /// Tool3 again, then each of the four masks onto its own spot.
    /// </summary>
    static readonly string[] Mask = { "drag Tool3 drug", "wait 1", "drag mask1 mask1 3", "drag mask2 mask2 3", "drag mask3 mask3 3", "drag mask4 mask4 3", "wait 1" };
    static readonly string[] Brows = { "drag Tool4 brow1 6", "drag Tool4 brow2 6", "drag Tool4 brow3 6", "wait 1" };
    /// <summary>
    /// For each of pimples 1 to 4, Tool5 then a pinch on the lens, 16 commands in all; then Tool6
    /// over four marks and p1 to p4 onto their places.
    /// </summary>
    static readonly string[] Pimples = Enumerable.Range(1, 4).SelectMany(i => new[] { "drag Tool5 pimple" + i, "wait 1", "pinch lens", "wait 1.5" })
        .Concat(new[] { "wait 1.5", "drag Tool6 mark_1", "wait 0.5", "drag Tool6 mark_2", "wait 0.5", "drag Tool6 mark_3", "wait 0.5", "drag Tool6 mark_4", "wait 1",
            "drag p1 p1 1.6", "drag p2 p2 1.6", "drag p3 p3 1.6", "drag p4 p4 1.6", "wait 1" }).ToArray();
    /// <summary>
    /// Tool7 over the mustache, then a tap on the plaster ends step 5.
    /// </summary>
    static readonly string[] Plaster = { "drag Tool7 mustache", "wait 3", "tap paster", "wait 2" };

    // From the map into Level1; the story board shows, then closes by itself and the dialogue begins.
    static Game Enter()
    {
        Game g = new Game("MapPage");
        g.Run("wait 2", "tap L1", "wait 5");
        Assert.Equal("Level1", Game.Scene);
        Assert.NotNull(Game.Find("StoryBoardPopup(Clone)"));
        g.Run("wait 6");
        Assert.Null(Game.Find("StoryBoardPopup(Clone)"));
        return g;
    }

    /// <summary>
    /// Shortcut to the level's SpaPageManager singleton.
    /// </summary>
    static SpaPageManager M { get { return SpaPageManager.Instance; } }

    /// <summary>
    /// Counts the true flags among the five steps; after Foam only STEP_1 is set, giving 1.
    /// </summary>
    static int Steps { get { return new[] { M.STEP_1, M.STEP_2, M.STEP_3, M.STEP_4, M.STEP_5 }.Count(s => s); } }

    static int Count(IEnumerable<string> lines, string line) { return lines.Count(l => l == line); }

    /// <summary>
    /// Rotation of the progress button: 0 at rest, strictly between 0 and 360 while it spins.
    /// </summary>
    static float Spin { get { return Game.Find("btnProgress").transform.localEulerAngles.z; } }

    [Fact]
    public void SpaPlaysFromTheMapToItsEndAndUnlocksLevel2()
    {
        using (Game g = Enter())
        {
            // Five Next taps, one per dialogue line, each playing that line's voice.
            for (int i = 0; i < 5; i++) g.Run("wait 1", "tap btnNext");
            Assert.Equal(5, new[] { "Hi,Nate", "nate1", "sure", "nate2", "see you then" }.Count(v => g.Printed("play: Level1/" + v)));
            g.Run("wait 4");
            // Step 2 is Drink and Mask together; after each script Steps rises by one and the
            // magic sound has played once more.
            string[][] steps = { Foam, Drink.Concat(Mask).ToArray(), Brows, Pimples, Plaster };
            for (int i = 0; i < steps.Length; i++)
            {
                g.Run(steps[i]);
                Assert.Equal(i + 1, Steps);
                Assert.Equal(i + 1, Count(g.Lines, "play: UI/magic"));
            }
            List<string> end = g.Run("wait 7");
            Assert.Equal("MapPage", Game.Scene);
            Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.True(Game.Find("L2").GetComponent<Collider2D>().enabled);
            // The particles and shiny sound are looked for only after the map has loaded, so they
            // belong to the map and not the level.
            int map = end.IndexOf("scene loaded: MapPage");
            Assert.Contains("particles: togetherParticle", end.Skip(map));
            Assert.Contains("play: UI/shiny", end.Skip(map));
        }
    }

    [Fact]
    public void DialogueAdvancesOneLinePerNextAndSkipStartsTheSpa()
    {
        using (Game g = Enter())
        {
            Assert.True(g.Printed("play: Level1/Hi,Nate"));
            // Each Next plays only the following voice line, never one further on.
            List<string> next = g.Run("tap btnNext", "wait 1");
            Assert.Contains("play: Level1/nate1", next);
            Assert.DoesNotContain(next, l => l.Contains("Level1/sure"));
            next = g.Run("tap btnNext", "wait 1");
            Assert.Contains("play: Level1/sure", next);
            Assert.DoesNotContain(next, l => l.Contains("Level1/nate2") || l.Contains("Level1/see you then"));

            // Skip closes the talk UI and shows the first tool bar without finishing any step or
            // playing the wand sound.
            g.Run("tap btnSkip", "wait 4");
            Assert.Null(Game.Find("talkUI"));
            Assert.NotNull(Game.Find("firstBar/Tool1"));
            Assert.Equal("Level1", Game.Scene);
            Assert.False(g.Printed("UI/MagicWand"));
            Assert.Equal(0, Steps);
        }
    }

    [Fact]
    public void WaterPopupStepsOutOfOrderDoNothing()
    {
        using (Game g = Enter())
        {
            g.Run("tap btnSkip", "wait 4");
            g.Run(OpenWater);
            Assert.NotNull(Game.Find("WaterPopup(Clone)"));
            // Before the fruits are in: Start, the blender and the milk do nothing (the spoon is still off the screen).
            List<string> early = g.Run("tap startBtn", "drag Jiqi Wan", "drag milk Wan", "wait 1");
            Assert.DoesNotContain(early, l => l.StartsWith("play: effect/") || l.StartsWith("particles:") || l.StartsWith("animation:"));

            // Three fruits go in; a fourth does not.
            g.Run(Fruits);
            // fruit1 is a fourth fruit, so the particle count stays at three.
            g.Run("drag fruit1 Jiqi", "wait 3");
            Assert.Equal(3, Count(g.Lines, "particles: fruitParticle"));
            // Milk before pouring does nothing; pouring needs the blend.
            Assert.DoesNotContain(g.Run("drag milk Wan", "drag Jiqi Wan", "wait 1"), l => l.Contains("effect/milk"));
            // Once the fruits are in, Start blends, the blender can be poured, and then the milk
            // goes in.
            Assert.Contains("play: effect/blender", g.Run("tap startBtn", "wait 3.5"));
            Assert.Contains("play: effect/milk", g.Run("drag Jiqi Wan", "wait 3.5"));
            Assert.Contains("play: effect/milk", g.Run("drag milk Wan", "wait 3.5"));
            // Once the milk is in, Start does not blend again.
            Assert.DoesNotContain(g.Run("tap startBtn", "wait 1"), l => l.Contains("effect/blender"));
            g.Run("drag Shaozi Wan 5.5", "wait 1");
            // An empty spoon over the jar does nothing.
            Assert.DoesNotContain(g.Run("drag Shaozi Bottle", "wait 1"), l => l.Contains("UI/shiny"));
            Assert.NotNull(Game.Find("WaterPopup(Clone)"));

            g.Run(Scoops);
            Assert.Null(Game.Find("WaterPopup(Clone)"));
            // Closing WaterPopup swaps Tool3's sprite to tool3_1.
            Assert.Equal("tool3_1", Game.Find("Tool3").GetComponent<Image>().sprite.name);
            g.Run(Mask);
            Assert.True(M.STEP_2);
        }
    }

    [Fact]
    public void AStepTicksOnceSpinsTheProgressAndShowsInTheChecklist()
    {
        using (Game g = Enter())
        {
            g.Run("tap btnSkip", "wait 4");
            // All of Foam except its final wait, so the step finishes and the spin is still
            // running 0.6 seconds later.
            g.Run(Foam.Take(Foam.Length - 1).ToArray());
            g.Run("wait 0.6");
            Assert.InRange(Spin, 1f, 359f);
            g.Run("wait 1");
            Assert.Equal(0f, Spin);
            Assert.True(M.STEP_1);
            Assert.Equal(1, Steps);
            Assert.Equal(1, Count(g.Lines, "play: UI/magic"));

            // The checklist marks step1 at full scale, leaves step2 at 0, and plays the pencil
            // sound once.
            g.Run("tap btnProgress", "wait 1.5");
            Assert.Equal(1f, Game.Find("step1").transform.localScale.x);
            Assert.Equal(0f, Game.Find("step2").transform.localScale.x);
            Assert.Equal(1, Count(g.Lines, "play: UI/pencil"));
            g.Run("tap btnClose", "wait 1");
            Assert.Null(Game.Find("SpaCheckListPopup(Clone)"));

            // Rinsing again ticks nothing more and does not spin the progress.
            List<string> again = g.Run("drag Tool2 face", "drag Tool2 brow2", "drag Tool2 mustache", "wait 0.6");
            Assert.Equal(0f, Spin);
            again.AddRange(g.Run("wait 1"));
            Assert.DoesNotContain(again, l => l.StartsWith("particles:") || l.Contains("UI/magic") || l.Contains("UI/shiny"));
            Assert.Equal(1, Steps);
        }
    }
}
