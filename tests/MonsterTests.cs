/*
 * Walks the monster list from the menu into a monster's detail, where attaching the monster to a
 * unit goes through the unit list and a confirm modal. It then checks the power-up and sell modes
 * on the list itself. Where a value is missing from the screen dump, the tests read it from
 * components such as MonsterPowerupModal and MonsterButtonsListComponent. They read the cache to
 * prove that nothing was sold.
 */
using UnityEngine;
using Xunit;

public class MonsterTests
{
    [Fact]
    public void MonsterListOpensADetailThatAttachesItToAUnit()
    {
        var common = Harness.Home();
        var monsters = Harness.OpenFromMenu(common, "MonsterClick", "UserMonsters");
        var list = "Common/pageBaseTr/" + monsters.name + "/List/grid/";
        Assert.Contains(list + "0000/nameLabel: Slime", Harness.Screen);
        Assert.Contains(list + "0002/nameLabel: Wisp", Harness.Screen);

        Harness.Tap(list + "0002");
        // The detail counts as ready only once it is current, shown and done loading; reading any
        // earlier could pick up the list's labels.
        Assert.True(Harness.Until(() => common.currentPage is UserMonsterDetail && common.currentPage.IsShown() && !common.isLoading));
        var detail = Harness.Page(common);
        Assert.Contains("header/titleRightLabel: Wisp", Harness.Screen);
        Assert.Contains(detail + "/unitInfoCenterLabel: " + Localization.instance.Get("C_USERMONSTERDETAIL_STATE_MONSTER_NO_SET_UNIT"), Harness.Screen);

        // A tap on the unit slot opens the units to pick one.
        Harness.Tap(detail, "UnitButtonPress");
        Harness.Tap(detail, "UnitButtonRelease");
        Harness.WaitFor(common, "UserUnits", shown: true);
        Harness.Tap(Harness.Page(common) + "/List/grid/0001");
        // The confirmation names the unit first and the monster second, in the order of the
        // format's arguments.
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + string.Format(Localization.instance.Get("COMMON_INFO_SET_CONF"), "Archer Bran", "Wisp"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(Harness.Until(() => common.currentPage is UserMonsterDetail && Harness.Screen.Contains(detail + "/unitInfoLeftLabel: Archer Bran")));
    }

    [Fact]
    public void PowerUpStopsAtTheSeedsHeldAndAProtectedMonsterIsNotSold()
    {
        var common = Harness.Home();
        var monsters = Harness.OpenFromMenu(common, "MonsterClick", "UserMonsters");
        var page = "Common/pageBaseTr/" + monsters.name;

        // Slime's power-up starts at the 12 fire seeds held and can't go higher.
        Harness.Tap(page + "/Buttons/powerupButton");
        Harness.Tap(page + "/List/grid/0000");
        var modal = monsters.GetComponentInChildren<MonsterPowerupModal>();
        Assert.Equal("Slime", modal.nameLabel.text);
        // 12 is the number of seeds held, and the up button is already disabled at that count.
        Assert.Equal("12", modal.maxItemCountLabel.text);
        Assert.False(modal.upButton.isEnabled);
        var next = modal.nextCountLabel.text;
        // Calling UpButton directly bypasses the disabled button, and the next count must still
        // not change.
        modal.UpButton();
        Assert.Equal(next, modal.nextCountLabel.text);
        modal.CancelButton();

        // Goblin is protected: a tap in sell mode leaves nothing selected to sell.
        Harness.Tap(page + "/Buttons/sellButton");
        Harness.Tap(page + "/List/grid/0001");
        Assert.Contains(page + "/List/grid/0001/overlayBaseGo/overlayLabel: " + Localization.instance.Get("C_MONSTERLISTROW_STATE_NOT_SELL_PROTECTED"), Harness.Screen);
        var buttons = monsters.GetComponentInChildren<MonsterButtonsListComponent>();
        Assert.False(buttons.decidedButton.isEnabled);
        // The cache still holds all three monsters, so the sell mode removed none.
        Assert.Equal(3, common.cache.Get("user_monsters").Count);
    }
}
