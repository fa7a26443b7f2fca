using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public class FightTests
{
    /// <summary>A finished-guide save (1000 coins) whose three slots hold these cards, at this stage.</summary>
    internal static GameRun Lineup(int mapIndex, params int[] slots)
    {
        var game = new GameRun();
        game.FinishedGuide(1000, slots);
        game.EditSave(s =>
        {
            s["DinosaurCardSlot"] = new JsonArray(slots.Select(c => (JsonNode)c).ToArray());
            s["MapIndex"] = mapIndex;
        });
        return game;
    }

    static readonly string[] ToFight = { "wait 10", "click bottom/mapbtn", "wait 1", "click selectbtn", "wait 1", "click mid/startbtn" };

    /// <summary>Selects the current stage, starts, and shows the screen every two seconds for 80 s (the last answer is quit's).</summary>
    static string[] Fight(GameRun game, params string[] after) =>
        game.Play(ToFight.Concat(Enumerable.Range(0, 40).SelectMany(_ => new[] { "wait 2", "show" })).Concat(after).ToArray());

    [Fact]
    public void PrepareSwitchListServesTheSlotInspectedLastEvenIfItsInfoWasClosedFirst()
    {
        using var game = Lineup(0, 11, 10, 9, 20);
        game.EditSave(s => s["DinosaurCardSlot"] = new JsonArray(11, 10, 9));
        const string Item = "switchpopup/scrollview/viewport/content/prefab_ui_card(Clone)/card";
        game.Play(ToFight.Take(5).Concat(new[] { "click mycard/card1", "click infopopup/switchbtn", "click switchpopup/closebtn",
            "click mycard/card2", "click infopopup/mask", "click mycard/card2", "click infopopup/switchbtn", "click " + Item }).ToArray());
        // slot 1's list (cards 20, 11, 9): its last card, 9, swaps places with slot 1's card 10
        Assert.Equal("[11,9,10]", game.Save["DinosaurCardSlot"].ToJsonString());
    }

    [Fact]
    public void StageOneIsFoughtFromSelectToReward()
    {
        using var game = Lineup(0, 11, 10, 9);
        var a = Fight(game, "click btns/confirmbtn", "wait 1", "show");
        string all = string.Join("\n", a);
        Assert.Contains("roundnum \"第 3 回 合\"", all);
        // Card 11 (speed 205) strikes first, 4100 into card 0's 9000; card 0's 3000 is under defence
        // 3480, so half of it comes back (9000 - 4100 - 1500); the next strike knocks it out.
        Assert.Contains("reflecttext2 \"反伤-1500\"", all);
        Assert.Contains("hp \"3400\"", all);
        Assert.Contains("hp \"0\"", all);
        Assert.DoesNotContain("hp \"9300\"", all); // the knockout ends the round before card 0 strikes again
        Assert.Contains("result \"3:0\"", all);
        Assert.Contains("gold \"1,020\"", a[^2]);
        Assert.Matches(new Regex("selectbtn \\(button\\)\\n\\s*num \"2\""), a[^2]);
        Assert.Equal(1, (int)game.Save["MapIndex"]);
    }

    [Fact]
    public void ALostFightReflectsTheWeakAttackAndPaysNothing()
    {
        // Stage 31: cards 15-17 with two copies each, against the three weakest cards.
        using var game = Lineup(30, 0, 1, 2);
        var a = Fight(game, "click btns/gainbtn", "click btns/confirmbtn", "click btns/closebtn", "wait 1");
        string all = string.Join("\n", a);
        // Card 0's attack 3000 is under card 15's defence 4861: 1500 comes back to card 0.
        Assert.Contains("reflecttext1 \"反伤-1500\"", all);
        Assert.Contains("result \"0:3\"", all);
        Assert.StartsWith("error", a[^5]);
        Assert.StartsWith("error", a[^4]);
        Assert.Contains("clicked", a[^3]);
        Assert.Equal(1000, (int)game.Save["Coin"]);
        Assert.Equal(30, (int)game.Save["MapIndex"]);
    }

    [Fact]
    public void TheFifthStageAddsItsCardAndTheAdPaysFiveTimes()
    {
        using var game = Lineup(4, 11, 10, 9);
        // Unskipped this fight ends 83 s after start; skipped at 8 s it ends by 38 s.
        var a = game.Play(ToFight.Concat(new[] { "wait 8", "click skipbtn", "wait 30", "click list/confirmbtn", "wait 2", "click btns/gainbtn", "wait 1" }).ToArray());
        Assert.Contains("clicked", a[^5]);
        Assert.Contains("clicked", a[^3]);
        var save = game.Save;
        Assert.Equal(1000 + 5 * 40, (int)save["Coin"]);
        Assert.Equal(1, (int)save["DinosaurCardCount"][5]);
        Assert.Equal(5, (int)save["MapIndex"]);
    }
}
