/*
 * Buys card packs from the package panel and checks the coins, the reveal and the summary list
 * against the save. Buy leads up to a purchase and a drag over the pack, with the opened pack's
 * screen at answer 8. Reveal clicks through eight cards. Summary and Gained turn the last screen
 * and the save's card counts into id lists, which are compared regardless of order.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public class CardPackageTests
{
    /// <summary>
    /// Eight mask clicks, each followed by 1.2 seconds, give one click per card of a pack.
    /// </summary>
    static readonly string[] Reveal = Enumerable.Range(0, 8).SelectMany(_ => new[] { "click root/mask", "wait 1.2" }).ToArray();

    static string[] Buy(int pack) => new[] { "wait 8", "click bottom/cardpackagebtn", "wait 1", "click item" + pack, "click popup/confirmbtn", "wait 1", "drag 540 600 540 1200", "wait 3", "show" };

    /// <summary>The card ids of the summary list, in order.</summary>
    static List<int> Summary(string screen) =>
        Regex.Matches(screen.Substring(screen.IndexOf("\n    list\n")), @"\n\s+card\d \[card_(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)).ToList();

    /// <summary>Each card id once per copy gained since the given counts.</summary>
    static List<int> Gained(GameRun game, int before) =>
        game.Save["DinosaurCardCount"].AsArray().SelectMany((c, id) => Enumerable.Repeat(id, (int)c - before)).ToList();

    [Fact]
    public void TooFewCoinsShowTheTipAndTakeNothing()
    {
        using var game = new GameRun();
        game.FinishedGuide(50);
        // 50 coins are short of pack 0's price, so the tip shows, no confirm popup opens and the
        // coins stay unchanged.
        var answers = game.Play("wait 8", "click bottom/cardpackagebtn", "wait 1", "click item0", "wait 0.2", "show");
        Assert.Contains("text \"钻石不足\"", answers[5]);
        Assert.Null(GameRun.Line(answers[5], "popup"));
        Assert.Equal(50, (int)game.Save["Coin"]);
    }

    [Fact]
    public void BuyingAPackRevealsEightCardsAndListsThem()
    {
        using var game = new GameRun();
        game.FinishedGuide(900);
        var answers = game.Play(Buy(2).Concat(Reveal).Append("show").ToArray());
        Assert.Contains("num \"第1张\"", answers[8]);
        // 900 minus 800 leaves 100, so pack 2 costs 800.
        Assert.Equal(100, (int)game.Save["Coin"]);
        var listed = Summary(answers[^2]);
        Assert.Equal(8, listed.Count);
        Assert.Equal(Gained(game, 0).Order(), listed.Order());
    }

    [Fact]
    public void RecyclingADuplicatePaysItsPriceOnceOrTwiceAfterTheVideo()
    {
        using var game = new GameRun();
        // The player starts with five copies of each of the 80 cards, so every card revealed is a
        // duplicate that can be recycled.
        game.FinishedGuide(900, Enumerable.Range(0, 400).Select(i => i % 80).ToArray());
        // The first revealed card is recycled plainly and the second with the video.
        // Reveal.Skip(4) then leaves six clicks, one per card still hidden.
        var answers = game.Play(Buy(0).Concat(new[] { "click root/btn", "click popup/recyclebtn", "wait 1.2", "show", "click root/btn", "click popup/adrecyclebtn", "wait 1.2" })
            .Concat(Reveal.Skip(4)).Append("show").ToArray());
        var qualities = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/data/data_dinosaur_all.json")))["DinosaurDatas"].AsArray();
        Func<string, int> price = screen =>
        {
            // Reads the id of the card shown as card1 in the opened package, then maps its
            // QualityNumber, counted from 1, into DinosaurRecyclePrice.
            int id = int.Parse(Regex.Match(screen.Substring(screen.IndexOf("openpackagepanel")), @"card1 \[card_(\d+)\]\n\s+atk").Groups[1].Value);
            return new DataManager().DinosaurRecyclePrice[(int)qualities[id]["QualityNumber"] - 1];
        };
        // Pack 0 leaves 800 coins; answers[8] and answers[12] show the first and second cards,
        // which pay their price once and twice.
        Assert.Equal(800 + price(answers[8]) + 2 * price(answers[12]), (int)game.Save["Coin"]);
        var listed = Summary(answers[^2]);
        Assert.Equal(6, listed.Count);
        // Every count started at 5, so Gained lists only the kept cards: counts 6, 5 and 7 for ids
        // 0 to 2 would give [0, 2, 2].
        Assert.Equal(Gained(game, 5).Order(), listed.Order());
    }
}
