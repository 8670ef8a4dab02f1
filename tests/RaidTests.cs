// Raids: a raid monster appears after a quest, the Raid page lists the raids, calls
// for help, shows the members and starts the raid battle.
using UnityEngine;
using Xunit;

public class RaidTests
{
    static bool Active(Common common, string child) => common.currentPage.transform.Find(child).gameObject.activeSelf;

    [Fact]
    public void AfterAHardQuestTheRaidMonsterAppearsAndItsRaidPageLeadsToTheRaidBattle()
    {
        // Home → footer Quest → the first stage → Forest Path on hard → Start, as the player goes.
        var common = Harness.Home();
        Harness.ToQuestSelect(common, "0000", "002", "99998");
        Harness.Tap(Harness.Page(common) + "/QuestSelect/hardButton");
        Harness.Tap(Harness.Page(common) + "/QuestSelect/startButton");
        var quest = Harness.PastTips(common);
        var path = Harness.Page(common);
        Harness.Tap(path + "/L4/UnitControllerPanel1");
        Harness.Tap(path + "/L4/UnitControllerPanel2");

        // The clear screen waits for taps; then the raid animation waits for one more.
        Assert.True(Harness.TapThrough(quest, () => Host.Find(path + "/HUD4/AnimBase(Clone)") != null, 90));
        Assert.True(Harness.Until(() =>
        {
            Host.Tap(path + "/HUD4", "RaidAppearClick");
            return Harness.Screen.Contains("RaidAppearModal(Clone)/labelBody: Troll King Lv.12 appeared!");
        }, 20));
        Harness.Tap(path + "/HUD0/RaidAppearModal(Clone)/rightButton");

        // The appearance leads to the Raid page: the own raid and the guild's calls for help.
        Harness.WaitFor(common, "Raid", shown: true);
        var screen = Harness.Screen;
        Assert.Contains("MyRaid/Has/Attr/LabelName: Troll King", screen);
        Assert.Contains("MyRaid/Has/Attr/Gauge/ValueLabel: 7,500", screen);
        Assert.Contains("grid/000/name: Stone Golem", screen);
        Assert.Contains("grid/001/time: " + Localization.instance.Get("RAID_CLEARED"), screen);
        Harness.Tap(Harness.Page(common), "ClickTab2");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("grid/000/name: Ice Wyrm")));
        Assert.Equal("tab2", PlayerPrefs.GetString("raidTabPlayerPrefsKey"));

        // Fight it: the raid's quest select, then the raid battle.
        Harness.Tap(Harness.Page(common), "BattleClick");
        Harness.WaitFor(common, "RaidQuestSelect", shown: true);
        Assert.Contains("titleRightLabel: Troll King Lv.12", Harness.Screen);
        Assert.Contains("QuestLimitBase/Gauge/ValueLabel: 7,500", Harness.Screen);
        Harness.Tap(Harness.Page(common) + "/QuestSelect/StartButton", "StartClick");
        Harness.PastTips(common);
        Assert.True(((Quest)common.currentPage).isRaidBattle);
        Assert.Contains("TitleBar/DifficultyLabel: Raid Normal", Harness.Screen);
    }

    [Fact]
    public void HelpAlreadyCalledIsNotOfferedAgainAndTheMembersShowInstead()
    {
        var common = Harness.Home();
        // The page message the raid appearance sends.
        common.ShowPage("name=Raid&base=Common/Pages/Raid");
        Harness.WaitFor(common, "Raid", shown: true);
        var raid = Harness.Page(common);
        Assert.True(Active(common, "L5/MyRaid/Has/Buttons/ButtonHelpCall"));
        Assert.False(Active(common, "L5/MyRaid/Has/Buttons/ButtonMembers"));

        // Call the guild: its button is no longer offered, the community's still is.
        Harness.Tap(raid, "HelpCallClick");
        Harness.Tap(raid + "/HUD0/RaidHelpModal", "OnGuildButtonClicked");
        Assert.True(Harness.Until(() => PlayerPrefs.GetString(Raid.GuildHelpCallRaidMonsterId) == "501"));
        var modal = common.currentPage.transform.Find("HUD0/RaidHelpModal/Panel/ButtonPanel");
        Assert.False(modal.Find("GuildButton").GetComponent<UIImageButton>().isEnabled);
        Assert.True(modal.Find("CommunityButton").GetComponent<UIImageButton>().isEnabled);
        Assert.True(Active(common, "L5/MyRaid/Has/Buttons/ButtonHelpCall"));

        // Then the community: help is called everywhere, so the page offers the members instead.
        Harness.Tap(raid, "HelpCallClick");
        Harness.Tap(raid + "/HUD0/RaidHelpModal", "OnCommunityButtonClicked");
        Assert.True(Harness.Until(() => !Active(common, "L5/MyRaid/Has/Buttons/ButtonHelpCall")));
        Assert.True(Active(common, "L5/MyRaid/Has/Buttons/ButtonMembers"));

        // Reloading the page keeps it so.
        Harness.Tap(raid, "ReloadClick");
        Assert.True(Harness.Until(() => common.currentPage.type == "Raid" && Harness.Page(common) != raid && common.currentPage.IsShown() && !common.isLoading));
        Assert.False(Active(common, "L5/MyRaid/Has/Buttons/ButtonHelpCall"));

        Harness.Tap(Harness.Page(common), "HelpMemberClick");
        Harness.WaitFor(common, "RaidMembers", shown: true);
        Assert.Contains("member1: Tester  2,500", Harness.Screen);
    }
}
