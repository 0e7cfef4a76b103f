using Xunit;

public class PlayTests
{
    [Fact]
    public void CarvingTheClayRaisesProgressAndWinsTheLevel()
    {
        using var game = new TestGame(TestGame.TutorialDone);
        game.StartLevel();
        game.CarveAll();

        var shown = game.Run("show");
        Assert.Contains("state GameStateLevelWon", shown);
        Assert.Empty(game.Errors);
    }
}
