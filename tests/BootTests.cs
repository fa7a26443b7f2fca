/// <summary>
/// Boots a fresh save and checks for the menu scene, 100 gold, DataInit set, and a head image named
/// from the saved Head index padded to two digits (3 gives ui_head_03).
/// </summary>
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
        Assert.Contains("head [ui_head_" + ((int)game.Save["Head"]).ToString("00") + "]", answers[1]);
    }
}
