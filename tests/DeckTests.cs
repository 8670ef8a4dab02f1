/*
 * Drives the decks page and its round trips to the unit list, checking the cached user_decks
 * parties after each pick. Picking for an empty slot opens the units without the remove row and
 * stores the picked unit's id. Picking for a filled slot offers the remove row, which clears the
 * slot to an empty string. Another test goes from quest select to the decks and back, checking
 * that the centered party reaches the Quest start message and lastActivePartyId. The last test
 * changes a slot twice and checks that each party still shows once and still opens the units.
 */
using UnityEngine;
using Xunit;

public class DeckTests
{
    [Fact]
    public void APartySlotTakesAUnitPickedFromTheUnits()
    {
        var common = Harness.Home();
        var decks = Harness.OpenFromMenu(common, "DecksClick", "UserDecks");
        var party = "Common/pageBaseTr/" + decks.name + "/List/grid/001/";
        Assert.Contains(party + "UserUnitListRow(Clone)/namePrefixNameLabelSpace: Archer Bran", Harness.Screen);
        Assert.Contains("List/grid/002/UserUnitListRow(Clone)/namePrefixNameLabelSpace: Lancer Dain", Harness.Screen);

        // Party 1's third slot is empty: the units open without the "remove" row.
        var list = decks.GetComponentInChildren<UserDeckListParts>();
        // The empty slot is the row whose document has no fields.
        var empty = list.rows.Find(r => r.document.Count == 0);
        empty.RowAction("RowClick");
        Harness.WaitFor(common, "UserUnits", shown: true);
        Assert.DoesNotContain(common.currentPage.GetComponentInChildren<UnitListParts>().rows, r => r is RemoveDeckListRow);
        // Grid entry 0004 is the unit picked. The assert then expects its id, 15, in index 2 of
        // party 1's slots.
        Harness.Tap(Harness.Page(common) + "/List/grid/0004");
        Harness.WaitFor(common, "UserDecks");
        Assert.Equal("15", common.cache.Get("user_decks").doc("parties").docs("1")[2].json.str);
    }

    [Fact]
    public void AFilledSlotOffersTheRemoveRowWhichEmptiesIt()
    {
        var common = Harness.Home();
        var decks = Harness.OpenFromMenu(common, "DecksClick", "UserDecks");

        // Bran fills party 1's second slot: the units open with the "remove" row on top.
        var list = decks.GetComponentInChildren<UserDeckListParts>();
        list.rows.Find(r => r.document.s("name") == "Archer Bran").RowAction("RowClick");
        Harness.WaitFor(common, "UserUnits", shown: true);
        // Only a filled slot should put a RemoveDeckListRow into the unit list, so finding one
        // proves the slot was seen as filled.
        var remove = common.currentPage.GetComponentInChildren<UnitListParts>().rows.Find(r => r is RemoveDeckListRow);
        Assert.NotNull(remove);
        remove.RowAction("RowClick");
        Harness.WaitFor(common, "UserDecks");
        // Removal leaves an empty string at index 1 of party 1 and drops the unit from the deck
        // rows.
        Assert.Equal("", common.cache.Get("user_decks").doc("parties").docs("1")[1].json.str);
        Assert.DoesNotContain(list.rows, r => r.document.s("name") == "Archer Bran");
    }

    [Fact]
    public void TheQuestKeepsThePartyCenteredInTheDecksAsTheLastActiveOne()
    {
        var common = Harness.Home();
        Harness.ToQuestSelect(common, "0000", "002", "99998");
        var quest = Harness.Page(common);
        Assert.Contains(quest + "/Deck/grid/002/TabLabel: " + Localization.instance.Get("C_USERDECKSELECTPARTS_CONST_PARTY") + "2", Harness.Screen);

        // Party 2's button opens the decks on it; back on the quest, starting keeps it.
        Harness.Tap(quest + "/Deck/grid/002/changeButton");
        Harness.WaitFor(common, "UserDecks");
        // Leaving the decks with the header's back button, without picking anything, must still
        // keep party 2 as the chosen party.
        Harness.Tap("Common/header/backButtonGo");
        Harness.WaitFor(common, "QuestSelect");
        Harness.Tap(quest + "/QuestSelect/startButton");
        // Both the Quest start message and PlayerPrefs must carry 002, the party that was centered
        // in the decks.
        Assert.Equal("002", common.loadingPage.pageMessage.data["party_id"]);
        Assert.Equal("002", PlayerPrefs.GetString("lastActivePartyId"));
    }

    [Fact]
    public void BothPartiesStayTappableAfterTwoChanges()
    {
        var common = Harness.Home();
        var decks = Harness.OpenFromMenu(common, "DecksClick", "UserDecks");
        var grid = "Common/pageBaseTr/" + decks.name + "/List/grid/";

        // Party 1's third slot is set twice: each change reloads the parties.
        for (int i = 0; i < 2; i++)
        {
            // The #3 suffix picks one of several same-named rows, here the slot being set in party
            // 1.
            Harness.Tap(grid + "001/UserUnitListRow(Clone)#3");
            Harness.WaitFor(common, "UserUnits", shown: true);
            Harness.Tap(Harness.Page(common) + "/List/grid/0004");
            Harness.WaitFor(common, "UserDecks", shown: true);
        }
        var screen = Harness.Screen.Split('\n');
        // Each party must show exactly one bonus label after the two reloads; leftover rows from
        // an earlier load would make a second match. Party 2 must still open the units.
        Assert.Single(screen, l => l.StartsWith(grid + "001/SpBonusLabel"));
        Assert.Single(screen, l => l.StartsWith(grid + "002/SpBonusLabel"));
        Harness.Tap(grid + "002/UserUnitListRow(Clone)");
        Harness.WaitFor(common, "UserUnits", shown: true);
    }
}
