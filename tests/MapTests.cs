using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    // The map with saved progress: unlocked map level, current level, completed-level count.
    static Game Map(int mapLv, int currentLv, int completed = 0)
    {
        Game g = new Game(null);
        UnlockManager.instance.SetMapLevel(mapLv);
        UnlockManager.currentLv = currentLv;
        UnlockManager.instance.SaveCurrentlv();
        for (int i = 0; i < completed; i++) UnlockManager.instance.SaveLvCompleteCount();
        SceneManager.LoadScene("MapPage");
        Engine.Frame();
        return g;
    }

    static bool Clickable(int lv) { return Game.Find("L" + lv).GetComponent<Collider2D>().enabled; }

    // The road nodes the sign stands on, in order, from the tap until the level scene loads.
    static string Walk(Game g, string marker, float seconds)
    {
        Transform sign = Game.Find("sign").transform, road = Game.Find("road").transform;
        List<int> seen = new List<int>();
        g.Run("tap " + marker);
        for (int f = 0; f < seconds * 30 && Game.Scene == "MapPage"; f++)
        {
            for (int i = 0; i < road.childCount; i++)
                if (Vector3.Distance(sign.position, road.GetChild(i).position) < 0.01f && (seen.Count == 0 || seen[seen.Count - 1] != i)) seen.Add(i);
            Engine.Frame();
        }
        Engine.Run(0.2f);
        return string.Join(",", seen);
    }

    // Markers up to the unlocked map level take taps; a locked one does nothing.
    [Fact]
    public void OnlyUnlockedMarkersTakeTaps()
    {
        using (Game g = Map(3, 3))
        {
            g.Run("wait 2");
            Assert.True(Clickable(1) && Clickable(2) && Clickable(3));
            Assert.False(Clickable(4) || Clickable(5));
            Vector3 sign = Game.Find("sign").transform.position;
            g.Run("tap L4", "wait 6");
            Assert.Equal("MapPage", Game.Scene);
            Assert.Equal(sign, Game.Find("sign").transform.position);
            Assert.False(g.Printed("particles: togetherParticle"));
        }
    }

    // The sign walks the road both ways (or not at all for the current level), the chosen level is
    // saved as the current one and loaded.
    [Theory]
    [InlineData(3, 1, "4,3,2,1,0", 9)]
    [InlineData(1, 3, "0,1,2,3,4", 9)]
    [InlineData(2, 2, "2", 2.5f)]
    public void TheSignWalksToTheChosenLevelWhichIsSavedAndLoaded(int from, int to, string nodes, float seconds)
    {
        using (Game g = Map(3, from))
        {
            g.Run("wait 2");
            Assert.Equal(nodes, Walk(g, "L" + to, seconds));
            Assert.Equal("Level" + to, Game.Scene);
            Assert.Equal(to, PlayerPrefs.GetInt("CurrentLv"));
        }
    }

    // A level unlocked by the last level completed stays grey until it sparkles in, on one visit only.
    [Fact]
    public void ANewlyUnlockedLevelSparklesOnce()
    {
        using (Game g = new Game(null))
        {
            UnlockManager.instance.SetMapLevel(2);
            BasePageManager.sharedData["UnlockedMap"] = 2;
            SceneManager.LoadScene("MapPage");
            g.Run("wait 0.2");
            Assert.False(Clickable(2));
            g.Run("wait 1");
            Assert.True(Clickable(2));
            Assert.Equal(Game.Find("L2").transform.position, Game.Find("togetherParticle").transform.position);
            Assert.Single(g.Lines, "play: UI/shiny");
            SceneManager.LoadScene("MapPage");
            g.Run("wait 0.2");
            Assert.True(Clickable(2));
            g.Run("wait 2");
            Assert.Single(g.Lines, "play: UI/shiny");
        }
    }

    // Every third completed level asks for a rating, while none was given.
    [Theory]
    [InlineData(0, false)]
    [InlineData(2, false)]
    [InlineData(4, false)]
    [InlineData(6, true)]
    public void TheRatePromptFollowsEveryThirdLevel(int completed, bool asks)
    {
        using (Game g = Map(1, 1, completed))
        {
            g.Run("wait 2");
            Assert.Equal(asks, Game.Find("RateUsPopUp2(Clone)") != null);
        }
    }

    // The toggle starts from the stored setting, mutes and unmutes, and is remembered.
    [Fact]
    public void TheSoundToggleMutesAndIsRemembered()
    {
        using (Game g = Map(1, 1))
        {
            g.Run("wait 2");
            Assert.False(Game.Find("btnAudio").GetComponent<Toggle>().isOn);
            g.Run("tap btnAudio");
            Assert.Equal(0f, AudioListener.volume);
            g.Restart("LaunchPage");
            g.Run("wait 1");
            Assert.Equal(0f, AudioListener.volume);
            SceneManager.LoadScene("MapPage");
            Assert.DoesNotContain("play: Map/jump", g.Run("wait 2"));
            Assert.True(Game.Find("btnAudio").GetComponent<Toggle>().isOn);
            g.Run("tap btnAudio", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("audio"));
            Assert.Equal(1f, AudioListener.volume);
        }
    }
}
