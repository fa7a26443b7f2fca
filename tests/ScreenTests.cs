/*
 * Plays the map, sign-in, store and time-limited package screens through GameRun scripts, starting
 * from a finished-guide save with cards 0 to 2 in the lineup and today's sign-in and lottery
 * already used. Each test edits that save to set the stamp or counter under test. It then reads
 * the rendered answers with small regex helpers and checks the saved values afterwards. Day stamps
 * are days of the year, so Today and Yesterday choose whether a screen keeps or renews its state.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public class ScreenTests
{
    /// <summary>
    /// Computed once when the class loads.
    /// </summary>
    static readonly int Today = DateTime.Now.DayOfYear, Yesterday = DateTime.Now.AddDays(-1).DayOfYear;

    /// <summary>A finished-guide save with cards 0-2 in the lineup; sign-in and lottery already done today unless edited.</summary>
    static GameRun Game(int coins, Action<JsonObject> edit = null)
    {
        var game = new GameRun();
        game.FinishedGuide(coins, 0, 1, 2);
        game.EditSave(s =>
        {
            s["DinosaurCardSlot"] = new JsonArray(0, 1, 2);
            s["SignInRewardTime"] = Today;
            s["LotteryTime"] = Today;
            s["LotteryTimes"] = 0;
            // The test's edit runs last, so it can override any of the defaults above.
            edit?.Invoke(s);
        });
        return game;
    }

    /// <summary>The numbers of the selectable map stages.</summary>
    static string[] Current(string screen) =>
        Regex.Matches(screen, "selectbtn \\(button\\)\\n\\s+num \"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Reads a saved JSON array as ints.
    /// </summary>
    static int[] Ints(JsonObject save, string key) => save[key].AsArray().Select(n => (int)n).ToArray();

    /// <summary>
    /// Takes the state text two lines below the item's line, so it relies on that layout.
    /// </summary>
    static string State(string screen, string item) => Regex.Match(screen, item + "\\n.*\\n\\s+state \"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public void MapListsTheStagesSelectsTheCurrentOneAndMovesOnAfterAWin()
    {
        using var game = Game(100);
        var a = game.Play("wait 8", "click mapbtn", "show", "click selectbtn", "show", "click startbtn", "wait 100", "click btns/confirmbtn", "wait 1", "show");
        // All 150 stages are listed, and only stage 1 can be selected at first.
        Assert.Equal(150, Regex.Matches(a[2], "num \"").Count);
        Assert.Contains("name \"远古丛林·1\"", a[2]);
        Assert.Equal(new[] { "1" }, Current(a[2]));
        Assert.Contains("prefab_ui_preparepanel", a[4]);
        Assert.DoesNotContain("prefab_ui_mappanel", a[4]);
        // After the win, stage 2 is selectable and MapIndex is 1.
        Assert.Equal(new[] { "2" }, Current(a[9]));
        Assert.Equal(1, (int)game.Save["MapIndex"]);
    }

    [Fact]
    public void GuideStep15SelectsTheCurrentStage()
    {
        // Starting at guide step 14 means the two clicks walk steps 14 and 15.
        using var game = Game(100, s => s["GuideIndex"] = 14);
        var a = game.Play("wait 8", "click step14/btn", "click step15/btn", "show");
        Assert.Contains("prefab_ui_preparepanel", a[3]);
        Assert.DoesNotContain("prefab_ui_mappanel", a[3]);
    }

    [Fact]
    public void SignInClaimsTodayOnceAndClearsTheRedPoint()
    {
        // With a streak of 2, day3 is today's claim: 100+300 = 400 coins and a count of 3. day4 is
        // refused with a message.
        using var game = Game(100, s => { s["SignInRewardTime"] = Yesterday; s["SignInRewardTimes"] = 2; });
        var a = game.Play("wait 8", "click day3", "click day4", "wait 0.1", "show");
        Assert.Equal(400, (int)game.Save["Coin"]);
        Assert.Equal(3, (int)game.Save["SignInRewardTimes"]);
        Assert.Equal(Today, (int)game.Save["SignInRewardTime"]);
        // The red point under the sign button is gone after the claim.
        Assert.DoesNotMatch("signbtn \\(button\\)\\n\\s+redpoint", a[4]);
        Assert.Contains("text \"今日不是签到日\"", a[4]);
    }

    [Fact]
    public void SignInRefusesAnotherDayAndRestartsAFinishedStreakDoubledByTheVideo()
    {
        // A finished streak of 7 restarts at the first day, so day2 is refused. The video claim
        // brings the coins to 300 and the count to 1.
        using var game = Game(100, s => { s["SignInRewardTime"] = Yesterday; s["SignInRewardTimes"] = 7; });
        var a = game.Play("wait 8", "click day2", "wait 0.1", "show", "click adgainbtn");
        Assert.Contains("text \"今日不是签到日\"", a[3]);
        Assert.Equal(300, (int)game.Save["Coin"]);
        Assert.Equal(1, (int)game.Save["SignInRewardTimes"]);
    }

    [Fact]
    public void StoreSellsEachCardOnceForCoins()
    {
        using var game = Game(100, s =>
        {
            s["StoreRefreshTime"] = Today;
            s["StoreCardId"] = new JsonArray(3, 20, 40, 60);
            s["StoreCardSoldOut"] = new JsonArray(false, false, false, false);
        });
        // Item 1 is bought once for 50 and the second click on it changes nothing; item 3 costs
        // more than is left, so a refusal message appears.
        var a = game.Play("wait 8", "click storebtn", "click item1", "click item1", "click item3", "wait 0.1", "show");
        Assert.Equal(50, (int)game.Save["Coin"]);
        Assert.Equal(1, Ints(game.Save, "DinosaurCardCount")[3]);
        Assert.Equal(new[] { true, false, false, false }, game.Save["StoreCardSoldOut"].AsArray().Select(n => (bool)n));
        Assert.Matches("count \"x1\"\\n\\s+soldout", a[6]);
        Assert.Contains("text \"购买成功\"", a[6]);
        Assert.Contains("text \"钻石不足\"", a[6]);
    }

    [Fact]
    public void StoreKeepsTodaysStockAndRenewsItOnANewDay()
    {
        using var game = Game(0, s =>
        {
            s["StoreRefreshTime"] = Today;
            s["StoreCardId"] = new JsonArray(3, 3, 3, 3);
            s["StoreCardSoldOut"] = new JsonArray(true, true, true, true);
        });
        // Today's stock is kept with all four sold out; a stamp of yesterday renews it, clears
        // sold out and stamps today.
        Assert.Equal(4, Regex.Matches(game.Play("wait 8", "click storebtn", "show")[2], "soldout").Count);
        game.EditSave(s => s["StoreRefreshTime"] = Yesterday);
        Assert.DoesNotContain("soldout", game.Play("wait 8", "click storebtn", "show")[2]);
        Assert.Equal(Today, (int)game.Save["StoreRefreshTime"]);
        Assert.All(game.Save["StoreCardSoldOut"].AsArray(), n => Assert.False((bool)n));
    }

    [Fact]
    public void GiftVideoOpensAPackageAndHidesTheMenuButton()
    {
        using var game = Game(100);
        // The gift needs a reward video; claiming it stamps the gift time with the current time.
        var a = game.Play("wait 8", "click timelimitedbtn", "click prefab_ui_timelimitedgiftpanel(Clone)/root/gainbtn", "wait 1", "show");
        Assert.Contains("[ad] reward video watched", a[2]);
        Assert.Contains("prefab_ui_openpackagepanel", a[4]);
        Assert.Null(GameRun.Line(a[4], "timelimitedbtn (button)"));
        Assert.True(DateTime.Now - (DateTime)game.Save["TimeLimitedGiftTime"] < TimeSpan.FromMinutes(5));
    }

    [Fact]
    public void PackageOneOpensAfterAMinuteOnlineAndOneVideo()
    {
        using var game = Game(100);
        // 70 s online unlocks package 1, and one video opens it.
        var a = game.Play("wait 70", "click limitcardpackagebtn", "click item1/gainbtn", "wait 1", "show");
        Assert.Contains("prefab_ui_openpackagepanel", a[4]);
        Assert.Equal("已领取", State(a[4], "item1"));
        Assert.Equal(new[] { true, false, false }, game.Save["TimeLimitedPackageIsGained"].AsArray().Select(n => (bool)n));
    }

    [Fact]
    public void PackagesUnlockByOnlineTimeKeptAcrossRuns()
    {
        using var game = Game(100, s => s["OnlineTotalTime"] = 200);
        // 200 s before plus this run: packages 1 and 2 are due, so the menu opens the panel by itself.
        var a = game.Play("wait 8", "click item3/gainbtn", "click item2/gainbtn", "show", "click item2/gainbtn", "wait 1", "show");
        Assert.Equal("还需观看1次视频", State(a[3], "item2"));
        Assert.Matches("^\\d+秒后解锁$", State(a[3], "item3"));
        // The saved per-package counters after the run must be 1, 0 and 4.
        Assert.Equal(new[] { 1, 0, 4 }, Ints(game.Save, "TimeLimitedPackageTimes"));
        Assert.Contains("prefab_ui_openpackagepanel", a[6]);
        // Online time keeps growing from the saved 200.
        Assert.True((int)game.Save["OnlineTotalTime"] > 200);
    }
}
