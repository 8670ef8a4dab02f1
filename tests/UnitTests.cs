/*
 * Checks the unit list opened from Home's menu: row labels, the detail page for a tapped row, and
 * making that unit leader through a confirm modal. The second test checks two refusals against the
 * shared server data: a level-up the player's points cannot cover and a sale that would leave too
 * few units. Rows are addressed by four-digit names under List/grid, 0000 through 0005 for the six
 * units.
 */
using UnityEngine;
using Xunit;

public class UnitTests
{
    [Fact]
    public void UnitListOpensADetailThatSetsTheLeader()
    {
        var common = Harness.Home();
        var units = Harness.OpenFromMenu(common, "UnitClick", "UserUnits");
        var list = "Common/pageBaseTr/" + units.name + "/List/grid/";
        Assert.Contains(list + "0000/namePrefixNameLabelSpace: Knight Aria", Harness.Screen);
        Assert.Contains(list + "0005/namePrefixNameLabelSpace: Rogue Finn", Harness.Screen);

        // Row 0001 is Archer Bran, whose unit id the leader check expects to be 12.
        Harness.Tap(list + "0001");
        Assert.True(Harness.Until(() => common.currentPage is UserUnitDetail && common.currentPage.IsShown()));
        var detail = Harness.Page(common);
        Assert.Contains("header/titleRightLabel: Archer Bran", Harness.Screen);
        Assert.Contains(detail + "/summaryRareTypeLabel: UC", Harness.Screen);

        Harness.Tap(detail + "/setLeaderButton");
        Assert.Contains("modal: " + Localization.instance.Get("C_USERUNITDETAIL_TITLE_SET_LEADER_CONF"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        // The leader is read back from common.user's leader_unit_id, and the set-leader button
        // must then be disabled.
        Assert.True(Harness.Until(() => common.user.i("leader_unit_id") == 12));
        Assert.False(((UserUnitDetail)common.currentPage).setLeaderButton.isEnabled);
        // The confirm modal must close on its own afterwards.
        Assert.True(Harness.Until(() => !Harness.Screen.Contains("modal:")));
    }

    [Fact]
    public void LevelUpBeyondThePointsAndSellingBelowFiveAreRefused()
    {
        var common = Harness.Home();
        var units = Harness.OpenFromMenu(common, "UnitClick", "UserUnits");
        var page = "Common/pageBaseTr/" + units.name;

        // Cleo's next level costs 1,500 points; the player holds 1,200.
        Harness.Tap(page + "/Buttons/trainingButton");
        // In training mode a row tap opens UnitLevelupModal for that unit instead of the detail
        // page.
        Harness.Tap(page + "/List/grid/0002");
        var modal = units.GetComponentInChildren<UnitLevelupModal>();
        Assert.Equal("Mage Cleo", modal.nameLabel.text);
        Assert.Equal("1,200", modal.currentGpLabel.text);
        // With the points short, the level-up button must stay disabled; CancelButton closes the
        // modal directly without a tap.
        Assert.False(modal.levelupButton.isEnabled);
        modal.CancelButton();

        // Six units: selling two of them would leave four.
        Harness.Tap(page + "/Buttons/sellButton");
        // The no answer dismisses the sell mode's opening prompt before rows are picked.
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/noButton");
        Harness.Tap(page + "/List/grid/0001");
        Harness.Tap(page + "/List/grid/0004");
        Harness.Tap(page + "/Buttons/decidedButton");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_ERR") + " / " + Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_LEAVE_MIN_VERIFY"), Harness.Screen);
        // The cache still holding all six user_units shows nothing was sold.
        Assert.Equal(6, common.cache.Get("user_units").Count);
    }
}
