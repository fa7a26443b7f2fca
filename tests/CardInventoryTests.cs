/*
 * Drives the card inventory through clicks on named screen paths, as a player would, and checks
 * both the rendered screens and the save. Each test starts past the guide with 500 coins, chosen
 * cards and a chosen slot lineup. It then filters the grid, swaps slot cards through the switch
 * popup, and recycles copies through the recycle popup, whose count stays between one and the
 * copies owned.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public class CardInventoryTests
{
    /// <summary>
    /// These are the paths of a card tile in the inventory grid and in the switch popup's list, so
    /// a click picks a card without naming its id.
    /// </summary>
    const string Top = "content/prefab_ui_card(Clone)/card", SwitchTop = "switchpopup/scrollview/viewport/content/prefab_ui_card(Clone)/card";

    /// <summary>
    /// Returns a game past the guide with 500 coins and the given card ids, where a repeated id
    /// adds a copy; DinosaurCardSlot is then overwritten with slots.
    /// </summary>
    static GameRun Owning(int[] slots, params int[] cards)
    {
        var game = new GameRun();
        game.FinishedGuide(500, cards);
        game.EditSave(s => s["DinosaurCardSlot"] = new JsonArray(slots.Select(c => (JsonNode)c).ToArray()));
        return game;
    }

    [Fact]
    public void FilterSwitchRecycleAndClaimAsAPlayerDoes()
    {
        using var game = Owning(new[] { 37, 34, 27 }, 37, 34, 27, 13, 12, 7, 6, 5, 3, 2, 1, 1, 1, 0);
        // Answers line up with commands: a[3] is the grid under filter2, a[6] is the screen after
        // clicking a tile under filter8, and a[15] is the end after the video recycle and the
        // reward claim.
        var a = game.Play("wait 10", "click bottom/cardinventorybtn", "click filter2", "show", "click filter8", "click " + Top, "show",
            "click filter0", "click mycard1/switchbtn", "click " + SwitchTop,
            "click " + Top, "click detail/recyclebtn", "click recycle/addbtn", "click recycle/adrecyclebtn", "click reward", "show");
        Assert.Contains("[card_12]", a[3]);
        Assert.DoesNotContain("[card_01]", a[3]);
        Assert.Null(GameRun.Line(a[6], "detail"));
        // The coins go from 500 to 530, so the video recycle paid 30 in all.
        Assert.Contains("gold \"530\"", a[15]);
        // card 1's tile, the last of the grid: one copy left and its reward button gone
        Assert.Matches(@"\[card_01\] \(button\)(\n\s+(atk|def|speed|hp) [^\n]*){4}\n\s+count ""x1""\n\s+closebtn", a[15]);
        Assert.True((bool)game.Save["DinosaurCardUnlockReward"][1]);

        // This second Play runs on the same game: the slot swapped earlier now holds card 0, and
        // the battle panel shows the power of slots 37, 0 and 27.
        var b = game.Play("wait 10", "click bottom/cardinventorybtn", "show", "click bottom/battlebtn", "show");
        Assert.Matches(@"mycard1\n\s+card \[card_00\]", b[2]);
        Assert.Contains("我的战力:122500", b[4]);
        Assert.Equal("[37,0,27]", game.Save["DinosaurCardSlot"].ToJsonString());
    }

    [Fact]
    public void ACardFromAnotherSlotSwapsPlaces()
    {
        // Card 0 sits in slot 2, so putting it in slot 0 sends slot 0's card 5 to slot 2, and
        // [5,1,0] becomes [0,1,5].
        using var game = Owning(new[] { 5, 1, 0 }, 0, 1, 2, 5);
        var a = game.Play("wait 10", "click bottom/cardinventorybtn", "click mycard0/switchbtn", "click " + SwitchTop, "show");
        Assert.Equal("[0,1,5]", game.Save["DinosaurCardSlot"].ToJsonString());
        Assert.Matches(@"mycard0\n\s+card \[card_00\]", a[4]);
        Assert.Matches(@"mycard2\n\s+card \[card_05\]", a[4]);
    }

    [Fact]
    public void TheRecycleCountStaysWithinOneAndTheCopiesOwned()
    {
        // The player owns three copies of card 0 and one of card 1, with card 1 in slot 0; the
        // tile clicked below is card 0's.
        using var game = Owning(new[] { 1, -1, -1 }, 0, 0, 0, 1);
        var a = game.Play("wait 10", "click bottom/cardinventorybtn", "click mycard0/switchbtn", "click switchpopup/closebtn",
            "click " + Top, "click detail/recyclebtn", "click recycle/reducebtn", "show",
            "click recycle/addbtn", "click recycle/addbtn", "click recycle/addbtn", "show", "click recycle/recyclebtn", "click mycard0/switchbtn", "show");
        // Pressing reducebtn at a count of 1 leaves 1, priced 5. Three addbtn clicks stop at 3,
        // the copies owned, priced 15, and recycling them moves the coins from 500 to 515.
        Assert.Equal("recyclecount \"1\"", GameRun.Line(a[7], "recyclecount").Trim());
        Assert.Equal("price \"5\"", GameRun.Line(a[7], "price").Trim());
        Assert.Equal("recyclecount \"3\"", GameRun.Line(a[11], "recyclecount").Trim());
        Assert.Equal("price \"15\"", GameRun.Line(a[11], "price").Trim());
        Assert.Equal(515, (int)game.Save["Coin"]);
        Assert.Equal(0, (int)game.Save["DinosaurCardCount"][0]);
        // the reopened switch list leaves out the card with no copies left
        Assert.DoesNotContain("[card_00]", a[14].Substring(a[14].IndexOf("switchpopup")));
    }
}
