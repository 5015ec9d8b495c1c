/*
 * Starts the map with three completed levels so the rating popup shows, then follows its two
 * buttons. Rating marks the rating as given, so no prompt follows. Not now resets the completed
 * count and chains to a second popup.
 */
using Xunit;

// The rate prompts: the map asks after every third completed level.
public class RateTests
{
    static Game Map()
    {
        Game g = new Game(null);
        // Three completions are the first multiple of three, which is the count at which the map
        // asks.
        for (int i = 0; i < 3; i++) UnlockManager.instance.SaveLvCompleteCount();
        g.Restart("MapPage");
        g.Run("wait 3");
        Assert.NotNull(Game.Find("RateUsPopUp2(Clone)"));
        Assert.Equal("comm/rate/BtnWhy.png", Game.Find("btnNotNow").GetComponent<UnityEngine.UI.Image>().sprite.name);
        return g;
    }

    [Fact]
    public void RateSavesTheRatingAndTheMapAsksNoMore()
    {
        using (Game g = Map())
        {
            // Not now, tapped while the popup closes, is not taken.
            g.Run("tap btnRateus", "tap btnNotNow", "wait 1");
            // Exactly one rate-page line shows that the Not now tap, which came while the popup
            // was closing, opened nothing.
            Assert.Single(g.Lines, l => l == "rate page opened");
            Assert.True(UnlockManager.instance.GetRateused());
            Assert.Null(Game.Find("RateUsPopUp2(Clone)"));
            Assert.Null(Game.Find("RateUsPopUp(Clone)"));

            g.Restart("MapPage");
            g.Run("wait 3");
            // The count stays at 3, a multiple of three, so only the rating given earlier keeps
            // the prompt away.
            Assert.Equal(3, UnlockManager.instance.GetLvCompleteCount());
            Assert.Null(Game.Find("RateUsPopUp2(Clone)"));
        }
    }

    [Fact]
    public void NotNowChainsToTheSecondPopupAndResetsTheCount()
    {
        using (Game g = Map())
        {
            g.Run("tap btnNotNow", "wait 1");
            Assert.Null(Game.Find("RateUsPopUp2(Clone)"));
            Assert.NotNull(Game.Find("RateUsPopUp(Clone)"));
            // Not now resets the count from 3 to 0 and records no rating, so the map would ask
            // again after three more levels.
            Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
            Assert.False(UnlockManager.instance.GetRateused());

            // Its close resets the count too; nothing follows it.
            UnlockManager.instance.SaveLvCompleteCount();
            g.Run("tap btnClose", "wait 1");
            Assert.Null(Game.Find("RateUsPopUp(Clone)"));
            Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
            Assert.False(g.Printed("rate page opened"));
        }
    }
}
