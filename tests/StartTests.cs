/*
 * Launch shows LaunchPage for at least five seconds and is on HomePage by twelve, with the home
 * module printed and its Play button present.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchLoadsHomeAfterTheNetworkCheck()
    {
        using (Game g = new Game())
        {
            g.Run("wait 5");
            Assert.Equal("LaunchPage", Game.Scene);
            g.Run("wait 7");
            Assert.Equal("HomePage", Game.Scene);
            Assert.True(g.Printed("module: comb1.0_home"));
            Assert.NotNull(Game.Find("Canvas/btnPlay"));
        }
    }
}
