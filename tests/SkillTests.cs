/*
 * Covers setting skills on units from both sides, and the skill power-up. From a unit's detail,
 * the skills page shows a slot panel, and OK asks for confirmation before unit_id is written to
 * the cached skill. From the skill list, picking a rune and then a unit ends in a set_all request
 * that lists the unit's full set. Harness.Output captures the log written during its action, so
 * the request URL can be matched.
 */
using UnityEngine;
using Xunit;

public class SkillTests
{
    [Fact]
    public void AUnitsSkillsAreSetAllFromItsDetail()
    {
        var common = Harness.Home();
        Harness.OpenFromMenu(common, "UnitClick", "UserUnits");
        Harness.Tap(Harness.Page(common) + "/List/grid/0000");
        // The detail must be current, shown and done loading before its handlers are called.
        Assert.True(Harness.Until(() => common.currentPage is UserUnitDetail && common.currentPage.IsShown() && !common.isLoading));
        var detail = Harness.Page(common);

        // As with the monster's unit slot, the skill slot needs a press followed by a release.
        Harness.Tap(detail, "SkillButtonPress");
        Harness.Tap(detail, "SkillButtonRelease");
        Harness.WaitFor(common, "UserSkillsWithUnit2", shown: true);
        var page = Harness.Page(common);
        Assert.Contains(page + "/Buttons/unitNameLabel: Knight Aria", Harness.Screen);

        // Aria holds Flame Rune in her first slot; Gale Rune goes into the second.
        Harness.Tap(page + "/List/grid/0002");
        Assert.Contains(page + "/Buttons/runeNameLabel: Gale Rune", Harness.Screen);
        Assert.Contains(page + "/Buttons/runeLevelLabel: (28.00/atk)", Harness.Screen);
        Harness.Tap(page + "/Buttons", "OkClick");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + Localization.instance.Get("C_SKILLBUTTONSLISTCOMPONENT_CONFIRM_BODY"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(Harness.Until(() => common.currentPage is UserUnitDetail && !common.isLoading));
        // The cached skill s-3 now records unit 11 as its unit.
        Assert.Equal("11", common.cache.FindByKey("user_skills", "uuid", "s-3").s("unit_id"));
    }

    [Fact]
    public void ASkillIsSetOnAUnitPickedFromTheSkillList()
    {
        var common = Harness.Home();
        var skills = Harness.OpenFromMenu(common, "SkillClick", "UserSkills");
        var log = Harness.Output(() =>
        {
            // Frost Rune, Yes, then Aria (Flame Rune in her first slot) in the unit list; the modal's OK.
            Harness.Tap(Harness.Page(common) + "/List/grid/0001");
            Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
            Harness.WaitFor(common, "UserUnits", shown: true);
            Harness.Tap(Harness.Page(common) + "/List/grid/0000");
            Harness.Tap(Harness.Page(common) + "/Buttons/skillWithUnitModal", "OkClick");
            Assert.True(Harness.Until(() => common.currentPage == skills && skills.IsShown() && !common.isLoading));
        });
        // The request carries both of the unit's skills: s-1, kept in the first slot, and s-2, the
        // one just picked.
        Assert.Contains("/user_skills/set_all?unit_id=11&uuids[]=s-1&uuids[]=s-2", log);
    }

    [Fact]
    public void ASkillRowShowsTheNameAndLevelOfItsDocument()
    {
        var common = Harness.Home();
        var skills = Harness.OpenFromMenu(common, "SkillClick", "UserSkills");
        // The row option's label widgets take "name" and "level" (format "Lv.{0}") from the row's skill.
        var row = "Common/pageBaseTr/" + skills.name + "/List/grid/0002/temporaryTr/";
        // Row labels fill in after the list appears, so the name is waited for before the level is
        // read.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(row + "name: Gale Rune")));
        Assert.Contains(row + "level: Lv.28", Harness.Screen);
    }

    [Fact]
    public void SkillPowerUpStopsAtTheSeedsHeld()
    {
        var common = Harness.Home();
        var skills = Harness.OpenFromMenu(common, "SkillClick", "UserSkills");
        var page = "Common/pageBaseTr/" + skills.name;

        Harness.Tap(page + "/Buttons/powerupButton");
        Harness.Tap(page + "/List/grid/0001");
        Assert.Contains(page + "/Buttons/skillPowerupModal/nameLabel: Frost Rune", Harness.Screen);
        // 12 is the number of seeds held, and the up button is already disabled at that count.
        Assert.Contains(page + "/Buttons/skillPowerupModal/maxItemCountLabel: 12", Harness.Screen);
        var modal = skills.GetComponentInChildren<SkillPowerupModal>();
        Assert.False(modal.upButton.isEnabled);
        var next = modal.nextCountLabel.text;
        // Calling UpButton directly bypasses the disabled button, and the next count must still
        // not change.
        modal.UpButton();
        Assert.Equal(next, modal.nextCountLabel.text);
        modal.CancelButton();

        // Kinds 16 to 32 have no power-up item: the player is told so in place of the dialog.
        common.cache.FindByKey("user_skills", "uuid", "s-2").AddField("skill_id", 16);
        Harness.Tap(page + "/List/grid/0001");
        Assert.Contains("modal: " + Localization.instance.Get("C_POWERUPMODAL_TITLE_POWERUP") + " / " + Localization.instance.Get("C_POWERUPMODAL_INFO_POWERUP_POWERUPITEM_NULL"), Harness.Screen);
    }
}
