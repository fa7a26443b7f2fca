/*
 * Checks the battle panel's five challengers and its reward bar on games built by
 * FightTests.Lineup. ToBattle opens the panel, with its screen at answer 3. Enemy cuts one
 * challenger's block out of a screen, so an assertion cannot match text from a neighbouring
 * challenger.
 */
using System.Text.Json.Nodes;

public class ChallengeTests
{
    static readonly string[] ToBattle = { "wait 10", "click bottom/battlebtn", "wait 1", "show" };

    /// <summary>The rendered block of challenger i.</summary>
    static string Enemy(string screen, int i)
    {
        int from = screen.IndexOf("enemy" + i + " (");
        // The block ends at the next challenger's label, or at bottom after the last one, enemy4.
        return screen.Substring(from, screen.IndexOf(i < 4 ? "enemy" + (i + 1) + " (" : "bottom", from) - from);
    }

    [Fact]
    public void BeatingAChallengerMarksItAndLightsAProgressStep()
    {
        using var game = FightTests.Lineup(0, 11, 10, 9);
        game.Play("wait 8");
        // Rolled challengers are far stronger than this team: the third becomes a weak one.
        game.EditSave(s =>
        {
            // Challenger 2 gets cards 0, 1 and 2 at one copy each.
            s["BattleEnemyCardId"][2] = new JsonArray(0, 1, 2);
            s["BattleEnemyCardCount"][2] = new JsonArray(1, 1, 1);
        });
        int reward = (int)game.Save["BattleEnemyReward"][2];
        // Picks challenger 2, starts and skips the fight, then confirms the result.
        var a = game.Play(ToBattle.Concat(new[] { "click mid/enemy2", "wait 1", "click mid/startbtn", "wait 8", "click skipbtn", "wait 40", "click btns/confirmbtn", "wait 1", "show" }).ToArray());
        Assert.Equal(1000 + reward, (int)game.Save["Coin"]);
        // Checks right after the fight and again on a fresh visit, so the win must be kept in the
        // save and not only on screen.
        foreach (var screen in new[] { a[^2], game.Play(ToBattle)[^2] })
        {
            Assert.Contains("enemy2 (button, off)", screen);
            Assert.Contains("defeat", Enemy(screen, 2));
            Assert.DoesNotContain("defeat", Enemy(screen, 1));
            Assert.Contains("step0", screen);
            Assert.DoesNotContain("step1", screen);
        }
    }

    [Fact]
    public void RolledChallengersKeepThePowerFloorAndThreeDistinctCards()
    {
        using var game = FightTests.Lineup(0, 11, 10, 9);
        var a = game.Play(ToBattle.Concat(new[] { "click switchbtn", "wait 1", "show" }).ToArray());
        var save = game.Save;
        for (int i = 0; i < 5; i++)
        {
            // The team's 58790 power is lifted to the 400000 floor, give or take GetEnemySlot's 10000.
            int power = (int)save["BattleEnemyPower"][i];
            Assert.InRange(power, 390000, 410000);
            Assert.Contains("power \"" + power + "\"", Enemy(a[^2], i));
            Assert.Equal(3, save["BattleEnemyCardId"][i].AsArray().Select(c => (int)c).Distinct().Count());
            // The reward follows the difficulty index: 0 pays 500, 1 pays 300 and 2 pays 150.
            Assert.Equal(new[] { 500, 300, 150 }[(int)save["BattleEnemyDifficulty"][i]], (int)save["BattleEnemyReward"][i]);
        }
        // switchbtn rolls new challengers, so the first and last differ from those on answer 3.
        Assert.NotEqual(Enemy(a[3], 0) + Enemy(a[3], 4), Enemy(a[^2], 0) + Enemy(a[^2], 4));
    }

    [Fact]
    public void TheGainButtonPaysThreeThousandAtTenStepsAndEmptiesTheBar()
    {
        using var game = FightTests.Lineup(0, 11, 10, 9);
        game.EditSave(s => s["BattleRewardProgress"] = 9);
        // At 9 steps the gain button pays nothing, and the coins stay at 1000.
        game.Play(ToBattle.Concat(new[] { "click top/gainbtn" }).ToArray());
        Assert.Equal(1000, (int)game.Save["Coin"]);
        game.EditSave(s => s["BattleRewardProgress"] = 10);
        // At 10 steps, step9 shows before the click and no step0 after it, 3000 is paid, and
        // progress returns to 0.
        var a = game.Play(ToBattle.Concat(new[] { "click top/gainbtn", "wait 1", "show" }).ToArray());
        Assert.Contains("step9", a[3]);
        Assert.DoesNotContain("step0", a[^2]);
        Assert.Equal(4000, (int)game.Save["Coin"]);
        Assert.Equal(0, (int)game.Save["BattleRewardProgress"]);
    }
}
