/*
 * Plays the new-player guide by clicking each step's button, then checks where it ends and where a
 * restart resumes. Steps(4, 17) gives the fourteen clicks from step4/btn to step17/btn, so a test
 * lists its commands by step number. The waits, the drag and the mask clicks in between give the
 * guide's pack opening and fight time to play out.
 */
using System.Text.Json.Nodes;

public class GuideTests
{
    static string[] Steps(int from, int to) => Enumerable.Range(from, to - from + 1).Select(s => "click step" + s + "/btn").ToArray();

    [Fact]
    public void FreshSavePlaysTheWholeGuideToTheGuidedChallenge()
    {
        using var game = new GameRun();
        var commands = new[] { "wait 10" }.Concat(Steps(0, 1)).Concat(new[] { "wait 1", "show", "drag 540 600 540 1200", "wait 3" })
            .Concat(Steps(3, 3)).Concat(Enumerable.Range(0, 7).SelectMany(_ => new[] { "wait 1.5", "click root/mask" })).Concat(new[] { "wait 1.5" })
            .Concat(Steps(4, 17)).Concat(new[] { "wait 90", "show" }).Concat(Steps(18, 19)).Append("click root/closebtn")
            .Concat(Steps(20, 23)).Concat(new[] { "wait 3", "show" }).ToArray();
        var answers = game.Play(commands);
        // answers[4] follows the clicks on steps 0 and 1.
        Assert.NotNull(GameRun.Line(answers[4], "step2"));
        Assert.DoesNotContain("error", string.Join("\n", answers));
        // This is the screen after the guided fight's 90 seconds.
        var ending = answers[Array.IndexOf(commands, "wait 90") + 1];
        Assert.NotNull(GameRun.Line(ending, "step18"));
        Assert.Contains("ending {victory}", ending);
        Assert.DoesNotContain("guidepanel", answers[^2]);
        Assert.Contains("prefab_ui_gamepanel", answers[^2]);

        var save = game.Save;
        Assert.Equal(24, (int)save["GuideIndex"]);
        Assert.Equal(1, (int)save["MapIndex"]);
        var data = new DataManager();
        // The guide buys pack 0 and adds one map reward to the starting coins.
        Assert.Equal(data.Coin - data.CardPackagePrice[0] + data.GetMapReward(), (int)save["Coin"]);
        var slots = save["DinosaurCardSlot"].AsArray().Select(s => (int)s).ToList();
        // The slots must hold three distinct cards that each have copies.
        Assert.Equal(3, slots.Distinct().Count(id => id >= 0 && (int)save["DinosaurCardCount"][id] > 0));
    }

    [Fact]
    public void ARestartPartWayGoesBackToTheStartOfItsPart()
    {
        using var game = new GameRun();
        game.Play("wait 8");
        // Each pair is the GuideIndex saved on quitting and the one a restart returns to. For (9,
        // 6) the run keeps its 7 coins and card 5 but empties slot 0; only (3, 0) resets coins to
        // 100 and card 5 to no copies.
        foreach (var (quit, back) in new[] { (3, 0), (9, 6), (15, 14), (21, 20), (24, 24) })
        {
            game.EditSave(s =>
            {
                s["GuideIndex"] = quit;
                s["Coin"] = 7;
                s["DinosaurCardCount"] = new JsonArray(Enumerable.Range(0, 80).Select(i => (JsonNode)(i == 5 ? 1 : 0)).ToArray());
                s["DinosaurCardSlot"] = new JsonArray(5, -1, -1);
            });
            var screen = game.Play("wait 8", "show")[1];
            var save = game.Save;
            Assert.Equal(back, (int)save["GuideIndex"]);
            // A step panel shows only while GuideIndex is below 24.
            Assert.Equal(back < 24, GameRun.Line(screen, "step" + back) != null);
            Assert.Equal(back == 0 ? 100 : 7, (int)save["Coin"]);
            Assert.Equal(back == 0 ? 0 : 1, (int)save["DinosaurCardCount"][5]);
            Assert.Equal(back == 6 ? -1 : 5, (int)save["DinosaurCardSlot"][0]);
        }
    }
}
