public class BootTests
{
    [Fact]
    public void FreshSaveBootsThroughTheScenesToTheMenu()
    {
        using var game = new GameRun();
        var answers = game.Play("wait 10", "show");
        Assert.Contains("gold \"100\"", answers[1]);
        Assert.Contains("[scene] scene_menu", game.Log);
        Assert.True((bool)game.Save["DataInit"]);
    }
}
