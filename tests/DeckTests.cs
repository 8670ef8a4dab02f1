using UnityEngine;
using Xunit;

public class DeckTests
{
    [Fact]
    public void APartySlotTakesAUnitPickedFromTheUnits()
    {
        var common = Harness.Home();
        var decks = UnitTests.OpenFromMenu(common, "DecksClick", "UserDecks");
        var party = "Common/pageBaseTr/" + decks.name + "/List/grid/001/";
        Assert.Contains(party + "UserUnitListRow(Clone)/namePrefixNameLabelSpace: Archer Bran", Harness.Screen);
        Assert.Contains("List/grid/002/UserUnitListRow(Clone)/namePrefixNameLabelSpace: Lancer Dain", Harness.Screen);

        // Party 1's third slot is empty: the units open without the "remove" row.
        var list = decks.GetComponentInChildren<UserDeckListParts>();
        var empty = list.rows.Find(r => r.document.Count == 0);
        empty.RowAction("RowClick");
        Assert.True(Harness.Until(() => common.currentPage.type == "UserUnits" && common.currentPage.IsShown() && !common.isLoading));
        Assert.DoesNotContain(common.currentPage.GetComponentInChildren<UnitListParts>().rows, r => r is RemoveDeckListRow);
        Harness.Tap("Common/pageBaseTr/" + common.currentPage.name + "/List/grid/0004");
        Assert.True(Harness.Until(() => common.currentPage.type == "UserDecks" && !common.isLoading));
        Assert.Equal("15", common.cache.Get("user_decks").doc("parties").docs("1")[2].json.str);
    }
}
