/*
 * Runs the three-page story, either on its own timing after Play or by tapping Skip, and checks
 * which page is shown, which voice lines play and that the map loads exactly once. Played and
 * MapLoads read the game's printed lines; OnPage reads the scene objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
    static readonly string[] Voices = { "story1-1", "story1-2", "story1-3", "story2-1", "story2-2", "story3-1", "story3-2" };

    /// <summary>
    /// Substring(12) removes the 12-character prefix "play: Story/", so only the clip names are
    /// left.
    /// </summary>
    static string[] Played(Game g) { return g.Lines.Where(l => l.StartsWith("play: Story/")).Select(l => l.Substring(12)).ToArray(); }

    static int MapLoads(Game g) { return g.Lines.Count(l => l == "scene loaded: MapPage"); }

    static void OnPage(int n, string bg)
    {
        // Exactly the page numbered n must be present, and the other two must be absent.
        for (int i = 1; i <= 3; i++) Assert.Equal(i == n, Game.Find("page" + i) != null);
        if (bg != null) Assert.Equal(bg, Game.Find("bg").GetComponent<SpriteRenderer>().sprite.texture.name);
    }

    [Fact]
    public void PlayRunsTheThreePagesThenTheMapOnce()
    {
        using (Game g = new Game("HomePage"))
        {
            g.Run("wait 3", "tap btnPlay", "wait 4");
            Assert.Equal("StoryPage", Game.Scene);
            OnPage(1, "StoryPage/bg1.png");
            g.Run("wait 16");
            OnPage(2, "StoryPage/bg2.jpg");
            g.Run("wait 12");
            OnPage(3, "StoryPage/bg3.png");
            Assert.Equal("StoryPage", Game.Scene);
            g.Run("wait 9.5");
            Assert.Equal("MapPage", Game.Scene);
            // Left to run, every page plays all its voice clips in order: three, then two, then
            // two.
            Assert.Equal(Voices, Played(g));
            Assert.Contains("module: comb1.0_map", g.Lines);
            g.Run("wait 20");
            // The twenty extra seconds show that the story's timers do not load the map a second
            // time.
            Assert.Equal(1, MapLoads(g));
        }
    }

    // Each skip lowers the caption box and goes to the next page; on the last page it loads the map.
    [Fact]
    public void SkipGoesThroughThePagesToTheMapOnce()
    {
        using (Game g = new Game("StoryPage"))
        {
            Transform box = Game.Find("popBox").transform;
            for (int page = 1; page <= 3; page++)
            {
                g.Run("wait 3");
                OnPage(page, null);
                // Before a skip the caption box rests at y 124; within 0.55 seconds of the tap it
                // has moved down to -134, checked to one decimal place.
                Assert.Equal(124f, box.localPosition.y, 1);
                g.Run("tap btnSkip", "wait 0.55");
                Assert.Equal(-134f, box.localPosition.y, 1);
            }
            g.Run("wait 0.5");
            Assert.Equal("MapPage", Game.Scene);
            // Skipping cuts each page short after its first clip, so only the first clip of each
            // of the three pages plays.
            Assert.Equal(new[] { "story1-1", "story2-1", "story3-1" }, Played(g));
            g.Run("wait 20");
            Assert.Equal(1, MapLoads(g));
        }
    }
}
