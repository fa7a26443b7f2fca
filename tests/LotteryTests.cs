/*
 * Plays the lottery wheel and the daily video reward through GameRun scripts. Each Play call runs
 * its commands in order and returns one rendered answer per command, so indexes into the answers
 * follow the positions of the commands. Regex helpers read the wheel and the gold label from those
 * answers, and game.Save exposes the saved values after the run. EditSave sets day stamps and
 * counters before a run to choose what the panels find when they open.
 */
using System.Text.RegularExpressions;

public class LotteryTests
{
    /// <summary>
    /// Maps a reward slot number to the coins it adds; the slots not listed open a card package
    /// instead.
    /// </summary>
    static readonly Dictionary<int, int> CoinPrizes = new() { [1] = 1000, [3] = 60, [5] = 100, [7] = 30, [8] = 500, [9] = 200 };

    /// <summary>The topmost wheel on a rendered screen.</summary>
    static string Wheel(string screen) => screen.Substring(screen.LastIndexOf("prefab_ui_lotterypanel"));

    /// <summary>
    /// Reads the quoted gold label and drops the thousands commas, so "1,234" gives 1234.
    /// </summary>
    static int Gold(string screen) => int.Parse(Regex.Match(screen, "gold \"([\\d,]+)\"").Groups[1].Value.Replace(",", ""));

    [Fact]
    public void TheWheelSpinsFreeThenAfterAVideoAndPaysOnePrize()
    {
        using var game = new GameRun();
        game.FinishedGuide(100);
        // Answer 3 is the first, free draw and answer 9 the second draw, which plays a reward
        // video; answer 6 shows the wheel after closing it, and answer 8 after reopening it.
        var answers = game.Play("wait 8", "click mid/lotterybtn", "wait 0.5", "click root/drawbtn", "wait 1", "click root/closebtn", "show",
            "wait 8", "show", "click root/drawbtn", "wait 9");
        Assert.DoesNotContain("[ad]", answers[3]);
        Assert.Contains("times \"9/10\"", Wheel(answers[6]));
        var wheel = Wheel(answers[8]);
        // A lit prize is a line holding only "reward" and a digit, and exactly one must be lit.
        var prizes = Regex.Matches(wheel, @"(?m)^\s+reward(\d)$").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        Assert.Single(prizes);
        // Gold starts at 100, so a coin slot gives 100 plus its prize; any other slot must have
        // opened the package panel.
        if (CoinPrizes.TryGetValue(prizes[0], out int coins))
            Assert.Equal(100 + coins, Gold(answers[8]));
        else
            Assert.Contains("prefab_ui_openpackagepanel", answers[8]);
        Assert.NotNull(GameRun.Line(wheel, "icon"));
        Assert.Contains("[ad] reward video watched", answers[9]);
        // Ten daily spins minus the two draws leaves 8.
        Assert.Equal(8, (int)game.Save["LotteryTimes"]);
    }

    [Fact]
    public void SpinsRunOutForTheDayAndANewDayGivesTenWithAFreeOne()
    {
        using var game = new GameRun();
        game.FinishedGuide(100);
        // Stamped today with no spins and no free draw: the draw must play no video, the count
        // stays 0/10 and the coins stay at 100.
        game.EditSave(s => { s["LotteryTime"] = DateTime.Now.DayOfYear; s["LotteryTimes"] = 0; s["FreeLottery"] = false; });
        string[] spin = { "wait 8", "click mid/lotterybtn", "wait 0.5", "show", "click root/drawbtn", "wait 9", "show" };
        var answers = game.Play(spin);
        Assert.DoesNotContain("[ad]", answers[4]);
        Assert.Contains("times \"0/10\"", Wheel(answers[6]));
        Assert.Equal(100, (int)game.Save["Coin"]);

        // A stamp of 0 is not today, so the next open resets the wheel to 10/10 with a free draw,
        // and the icon line is absent.
        game.EditSave(s => s["LotteryTime"] = 0);
        answers = game.Play(spin);
        Assert.Contains("times \"10/10\"", Wheel(answers[3]));
        Assert.Null(GameRun.Line(Wheel(answers[3]), "icon"));
        Assert.DoesNotContain("[ad]", answers[4]);
        // The free draw uses one spin and stamps today.
        Assert.Equal(9, (int)game.Save["LotteryTimes"]);
        Assert.Equal(DateTime.Now.DayOfYear, (int)game.Save["LotteryTime"]);
    }

    [Fact]
    public void FiveDailyVideosPayThreeHundredEachAndThreeThousandMoreOnTheFifth()
    {
        using var game = new GameRun();
        game.FinishedGuide(100);
        var claim = new[] { "click mid/dailyrewardbtn", "wait 0.5", "show", "click root/gainbtn", "wait 0.5", "show" };
        // The leading "wait 8" shifts every index by one, so claim i shows the panel at 1+6i+2 and
        // the menu at 1+6i+5.
        var answers = game.Play(Enumerable.Repeat(claim, 5).SelectMany(c => c).Prepend("wait 8").ToArray());
        for (int i = 0; i < 5; i++)
        {
            // Before claim i, the panel shows i marks.
            Assert.Equal(i, Regex.Matches(answers[1 + 6 * i + 2], @"(?m)^\s+mark\d$").Count);
            Assert.Null(GameRun.Line(answers[1 + 6 * i + 5], "prefab_ui_dailyrewardpanel(Clone)"));
            // Each claim adds 300 and the fifth adds 3000 more: after it, 100+1500+3000 = 4600.
            Assert.Equal(100 + 300 * (i + 1) + (i == 4 ? 3000 : 0), Gold(answers[1 + 6 * i + 5]));
        }
        Assert.Null(GameRun.Line(answers[^2], "dailyrewardbtn"));
        Assert.Equal(5, (int)game.Save["DailyRewardTimes"]);
    }

    [Fact]
    public void ANewDayStartsTheDailyClaimsAgainAtZero()
    {
        using var game = new GameRun();
        game.FinishedGuide(100);
        // An old stamp with the full count of 5 resets: no marks, and one claim gives 100+300 =
        // 400 with a count of 1.
        game.EditSave(s => { s["DailyRewardTime"] = 0; s["DailyRewardTimes"] = 5; });
        var answers = game.Play("wait 8", "click mid/dailyrewardbtn", "wait 0.5", "show", "click root/gainbtn", "wait 0.5");
        Assert.DoesNotMatch(@"(?m)^\s+mark\d$", answers[3]);
        Assert.Equal(400, (int)game.Save["Coin"]);
        Assert.Equal(1, (int)game.Save["DailyRewardTimes"]);
    }
}
