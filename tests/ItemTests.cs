/*
 * Covers the item list reached from the footer menu, and the medal exchange shop. The number modal
 * is spawned under Common/HUD0 with a "(Clone)" suffix, so the tests wait for it to exist before
 * tapping its buttons. Host.Tap is asserted false wherever a tap must have no effect, which is how
 * the count bounds and the refused exchange are proven.
 */
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Fact]
    public void ItemListUseLeadsToExchangeOfTheChosenCount()
    {
        var common = Harness.Home();
        var page = Harness.OpenFromMenu(common, "ItemClick", "UserItemsV2");
        var list = "Common/pageBaseTr/" + page.name + "/List/grid/";
        Assert.Contains(list + "0000/nameLabel: AP Potion", Harness.Screen);
        Assert.Contains(list + "0001/useButton/Label: Exchange", Harness.Screen);

        Harness.Tap(list + "0000/useButton");
        Assert.True(Harness.Until(() => Host.Find("Common/HUD0/NumberSelectModal(Clone)") != null));
        Assert.Contains("NumberSelectModal(Clone)/titleLabel: Exchange AP Potions", Harness.Screen);
        Harness.Tap("Common/HUD0/NumberSelectModal(Clone)/upButton");
        // One up tap from the starting count of 1 gives 2, and the cost label reads 4 medals,
        // which is 2 per potion.
        Assert.Contains("NumberSelectModal(Clone)/countLabel: 2", Harness.Screen);
        Assert.Contains("NumberSelectModal(Clone)/bodyLabel: Medals needed: 4", Harness.Screen);

        Harness.Tap("Common/HUD0/NumberSelectModal(Clone)/executeButton");
        // The exchange result appears in the shared modal, whose labels are dumped as "modal:
        // title / body".
        Assert.True(Harness.Until(() => common.modal.gameObject.activeInHierarchy));
        Assert.Contains("modal: Exchanged / The items were exchanged.", Harness.Screen);
    }

    [Fact]
    public void TheMusicBoxPickerListsTheServersTracksByTitle()
    {
        var common = Harness.Home();
        var page = "Common/pageBaseTr/" + Harness.OpenFromMenu(common, "ItemClick", "UserItemsV2").name;
        Harness.Tap(page + "/Buttons", "List2Button");
        // Switching to the second list happens asynchronously, so the Music Box row is waited for
        // rather than read at once.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(page + "/List/grid/0000/nameLabel: Music Box")));
        Harness.Tap(page + "/List/grid/0000/useButton");
        // The first scene's row opens the picker of the server's options.
        Harness.Tap(page + "/Buttons/bgmSettingModal/grid/000/Select");
        // The option rows are all clones of rowPrefab under one path, so each title is matched as
        // path plus text rather than by index.
        var rows = page + "/Buttons/bgmSettingModal/SelectModal/grid/rowPrefab(Clone)/Title: ";
        Assert.True(Harness.Until(() => Harness.Screen.Contains(rows + "Morning Field")));
        Assert.Contains(rows + "Night Castle", Harness.Screen);
    }

    [Fact]
    public void CountStaysWithinMinAndMaxAndUncoveredMedalExchangeIsRefused()
    {
        var common = Harness.Home();
        var page = Harness.OpenFromMenu(common, "ItemClick", "UserItemsV2");
        Harness.Tap("Common/pageBaseTr/" + page.name + "/List/grid/0000/useButton");
        Assert.True(Harness.Until(() => Host.Find("Common/HUD0/NumberSelectModal(Clone)") != null));
        var modal = "Common/HUD0/NumberSelectModal(Clone)";
        // The count starts at 1, which is its minimum, so the down button refuses the tap.
        Assert.False(Host.Tap(modal + "/downButton"));
        for (int i = 0; i < 2; i++) Harness.Tap(modal + "/upButton");
        // Two up taps reach 3, and the next one is refused, so 3 is the maximum for this item.
        Assert.False(Host.Tap(modal + "/upButton"));
        Assert.Contains(modal + "/countLabel: 3", Harness.Screen);
        Harness.Tap(modal, "CancelButton");
        Harness.Until(() => Host.Find(modal) == null);

        // The medal shop: 10 medals cover the 5-medal unit, not the 30-medal one.
        common = Harness.Home();
        page = Harness.OpenFromMenu(common, "MedalClick", "MedalExchange");
        var table = "Common/pageBaseTr/" + page.name + "/Body/BodyBase/BodyDefault/Base/Table/";
        Assert.True(Harness.Until(() => Host.Find(table + "0002/button1Label") != null));
        Assert.Contains(table + "0001/button1Label: " + Localization.instance.Get("COMMON_BTN_EXCHANGE"), Harness.Screen);
        Assert.Contains(table + "0002/button1Label: " + Localization.instance.Get("COMMON_BTN_SHORT_MEDAL"), Harness.Screen);
        // The short row's button refuses the tap, and no modal opens in response.
        Assert.False(Host.Tap(table + "0002/button1"));
        Assert.False(common.modal.gameObject.activeInHierarchy);
    }
}
