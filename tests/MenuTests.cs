/*
 * Drives the main menu through GameRun scripts: card stack swipes, the idle hint finger, the
 * privacy dialog, the more-games entry, and the rollover of daily counters. In a separate
 * collection with parallel runs turned off, it also checks that DataManager writes a new save and
 * reads every changed key back on restart. Day stamps are day-of-year integers, so tests set them
 * to today or yesterday to choose whether counters reset and panels open on their own.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

public class MenuTests
{
    /// <summary>
    /// The three day stamps moved together to open or keep shut the daily panels.
    /// </summary>
    static readonly string[] Days = { "LotteryTime", "DailyRewardTime", "SignInRewardTime" };
    /// <summary>
    /// Matches the four stat lines (atk, def, speed, hp) in any order and the indent of the next
    /// line, so it can sit between a card's node and the node after it.
    /// </summary>
    const string Stats = @"(\n\s+(atk|def|speed|hp) [^\n]*){4}\n\s+";

    [Fact]
    public void ALongDragSwipesToTheNextOwnedCardAndAShortOneSnapsBack()
    {
        using var game = new GameRun();
        // Repeated ids set the copy counts the stack shows: 37 once, 34 ten times, 27 twice, 13
        // once.
        game.FinishedGuide(500, 37, 34, 34, 34, 34, 34, 34, 34, 34, 34, 34, 27, 27, 13);
        game.EditSave(s =>
        {
            // The store is stamped today with card 13 everywhere, so opening it keeps this stock.
            s["StoreRefreshTime"] = DateTime.Now.DayOfYear;
            s["StoreCardId"] = new JsonArray(13, 13, 13, 13);
            s["StoreCardSoldOut"] = new JsonArray(false, false, false, false);
        });
        // Both drags start at x 540: the 60 px move snaps back and the 200 px move swipes to the
        // next card.
        var a = game.Play("wait 10", "drag mid/handle/card1 540 900 600 900", "show", "drag mid/handle/card1 540 900 740 900", "wait 1", "show",
            "click bottom/storebtn", "click item1", "click root/closebtn", "show");
        // Start state: card2 shows card 34 and card1 on top shows card 37 with count x1.
        string start = @"card2 \(button\) \[card_34\]" + Stats + @"furymode\n\s+card1 \(button\) \[card_37\]" + Stats + @"value\n\s+count ""x1""";
        Assert.Matches(start, a[2]);
        // the card that went under is refilled with card 27 (two copies) and takes input again
        Assert.Matches(@"card1 \(button\) \[card_27\]" + Stats + @"card2 \(button\) \[card_34\]" + Stats + @"furymode\n\s+value\n\s+count ""x10""", a[5]);
        // a purchase redraws the stack after that odd swipe: card 37 is on top again with its count
        Assert.Matches(start, a[9]);
    }

    [Fact]
    public void TheIdleFingerThePrivacyDialogAndMoreGamesOnOppo()
    {
        // The channel setting enables the more-games button used at the end.
        using var game = new GameRun { Channel = "Oppo" };
        game.FinishedGuide(500, 0, 1, 2);
        // The finger is absent at 10 s and appears after 31 more idle seconds; opening the privacy
        // panel hides it, and confirm closes the panel.
        var a = game.Play("wait 10", "show", "wait 31", "show", "click mid/privacybtn", "show", "click popup/confirmbtn", "show", "click mid/moregamesbtn");
        Assert.Null(GameRun.Line(a[1], "finger"));
        Assert.NotNull(GameRun.Line(a[3], "finger"));
        Assert.Null(GameRun.Line(a[5], "finger"));
        Assert.Contains("prefab_ui_privacypanel(Clone)", a[5]);
        Assert.DoesNotContain("prefab_ui_privacypanel(Clone)", a[7]);
        // The more-games click's answer begins with the ad log line.
        Assert.StartsWith("[ad] more games shown", a[8]);
    }

    [Fact]
    public void ANewDayResetsTheDailyCountersAndOpensThePanelsWithRedPoints()
    {
        using var game = new GameRun();
        game.FinishedGuide(1234, 0, 1, 2);
        // Both stamps are days of the year; around the new year yesterday wraps to the year's last
        // day, which still differs from today.
        int today = DateTime.Now.DayOfYear, yesterday = DateTime.Now.AddDays(-1).DayOfYear;
        game.EditSave(s =>
        {
            foreach (var day in Days) s[day] = today;
            s["LotteryTimes"] = 0;
            s["DailyRewardTimes"] = 5;
            // Every daily thing is used and every package gained, so no panel opens by itself on
            // the first run.
            s["TimeLimitedPackageIsGained"] = new JsonArray(true, true, true);
        });
        var a = game.Play("wait 10", "show");
        Assert.Contains("gold \"1,234\"", a[1]);
        Assert.Null(GameRun.Line(a[1], "dailyrewardbtn"));
        // With the menu panel's name removed, no other panel may remain.
        Assert.DoesNotContain("panel(Clone)", a[1].Replace("prefab_ui_menupanel(Clone)", ""));

        // Moving the stamps back one day brings back the daily reward button, opens the sign-in
        // panel and refills the lottery to 10/10.
        game.EditSave(s => { foreach (var day in Days) s[day] = yesterday; });
        var b = game.Play("wait 10", "show");
        Assert.NotNull(GameRun.Line(b[1], "dailyrewardbtn"));
        Assert.Contains("prefab_ui_signinpanel(Clone)", b[1]);
        Assert.Contains("times \"10/10\"", b[1]);
    }
}

/// <summary>In-process DataManager against the one save folder of the test process: run alone.</summary>
[CollectionDefinition(nameof(SaveRoundTripTests), DisableParallelization = true)]
[Collection(nameof(SaveRoundTripTests))]
public class SaveRoundTripTests
{
    /// <summary>
    /// Five rows of three, used for both the enemy card ids and their counts.
    /// </summary>
    const string Ids = "[[1,2,3],[4,5,6],[7,8,9],[1,3,5],[2,4,6]]";

    [Fact]
    public void EveryKeyOfANewSaveIsReadBackOnRestart()
    {
        // Deleted first, so Start writes a fresh default save.
        string file = Path.Combine(UnityEngine.Application.persistentDataPath, "SaveFile.es3");
        File.Delete(file);
        new DataManager().Start();
        var first = JsonNode.Parse(File.ReadAllText(file)).AsObject();
        // Day stamps are set to today so that loading does not reset the daily counters stored
        // with them.
        int t = DateTime.Now.DayOfYear;
        // Every value must differ from the default; Head uses (old+1)%50 to differ while staying
        // below 50.
        var changed = JsonNode.Parse($$"""
            {"Head":{{((int)first["Head"] + 1) % 50}},"Coin":4321,"StoreRefreshTime":{{t}},"StoreCardId":[1,2,3,4],"StoreCardSoldOut":[true,false,true,false],
            "LotteryTime":{{t}},"LotteryTimes":3,"FreeLottery":false,"TimeLimitedGiftTime":"2020-01-02T03:04:05","TimeLimitedPackageTime":{{t}},
            "TimeLimitedPackageTimes":[1,2,3],"TimeLimitedPackageIsGained":[true,false,true],"OnlineTotalTime":99,"DailyRewardTime":{{t}},"DailyRewardTimes":2,
            "SignInRewardTime":{{t}},"SignInRewardTimes":3,"GuideIndex":24,"DinosaurCardCount":[{{string.Join(",", Enumerable.Range(1, 80))}}],
            "DinosaurCardSlot":[5,4,3],"DinosaurCardUnlockReward":[{{string.Join(",", Enumerable.Repeat("true", 80))}}],"MapIndex":7,"BattleRewardProgress":2,
            "FirstBattle":false,"BattleEnemyState":[true,false,true,false,true],"BattleEnemyDifficulty":[0,1,2,1,0],"BattleEnemyHead":[1,2,3,4,5],
            "BattleEnemyReward":[1,2,3,4,5],"BattleEnemyPower":[1,2,3,4,5],"BattleEnemyCardId":{{Ids}},"BattleEnemyCardCount":{{Ids}}}
            """).AsObject();
        // The changes are merged into a clone of the first save, so keys not listed, such as
        // DataInit, keep their written values.
        var save = first.DeepClone().AsObject();
        foreach (var (key, value) in changed) save[key] = value.DeepClone();
        File.WriteAllText(file, save.ToJsonString());

        var restarted = new DataManager();
        restarted.Start();
        // The file is deleted before the asserts, so a failing check still leaves no save behind.
        File.Delete(file);
        // The changed keys must be exactly the saved keys except DataInit, so every key is
        // covered.
        Assert.Equal(first.Select(p => p.Key).Where(k => k != "DataInit").Order(), changed.Select(p => p.Key).Order());
        foreach (var (key, value) in changed)
        {
            // A changed value that equals the default would prove nothing; the public field of the
            // same name, serialized, must match the written JSON.
            Assert.NotEqual(first[key].ToJsonString(), value.ToJsonString());
            Assert.Equal(value.ToJsonString(), JsonSerializer.Serialize(typeof(DataManager).GetField(key).GetValue(restarted)));
        }
    }
}
