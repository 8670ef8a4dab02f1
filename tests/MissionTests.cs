/*
 * Checks the quest missions reached from the home mission icon. OpenQuestMissions asserts the
 * summary, one cleared out of three, before it opens the quest group. It returns the list grid
 * path, to which the tests append row names. A cleared row is received through a confirm modal
 * whose body is built from localized formats. An uncleared row is refused both by its hidden
 * button and by its own handler.
 */
using Xunit;

public class MissionTests
{
    static string OpenQuestMissions(Common common)
    {
        Harness.Tap(Harness.Page(common) + "/IconMission");
        Harness.WaitFor(common, "Missions");
        Assert.Contains("/summary0: 1 / 3", Harness.Screen);
        Assert.Contains("/cleared0: 1", Harness.Screen);
        Harness.Tap(Harness.Page(common), "OpenQuest");
        Harness.WaitFor(common, "MissionItems");
        return Harness.Page(common) + "/List/grid";
    }

    [Fact]
    public void ClearedMissionRewardIsReceived()
    {
        var common = Harness.Home();
        var list = OpenQuestMissions(common);
        Assert.Contains("grid/0000/nameLabel: Clear stage 1", Harness.Screen);
        Assert.Contains("header/titleRightLabel: Quest missions", Harness.Screen);

        Harness.Tap(list + "/0000/receiveButton");
        // The body nests two formatted strings, the description and the reward, inside the confirm
        // format, so a change to any of these localized keys changes the expected line.
        Assert.Contains("modal: " + Localization.instance.Get("MISSION_CONFIRM_TITLE") + " / " + string.Format(Localization.instance.Get("MISSION_CONFIRM_BODY"), string.Format(Localization.instance.Get("MISSION_DESCIPTION_MODAL_LABEL_FORMAT"), "Clear stage 1"), string.Format(Localization.instance.Get("MISSION_REWARD_MODAL_LABEL_FORMAT"), "Gacha points x100")), Harness.Screen);
        Harness.Tap("Common/modal", "YesClicked");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: " + Localization.instance.Get("MISSION_RESULT_TITLE"))));
        // Once the reward has been received, the row's receive button is hidden.
        Assert.False(Host.Find(list + "/0000/receiveButton").activeInHierarchy);
    }

    [Fact]
    public void UnclearedMissionCannotBeReceived()
    {
        var common = Harness.Home();
        var list = OpenQuestMissions(common);
        Assert.Contains("grid/0001/nameLabel: Clear stage 5", Harness.Screen);
        Assert.False(Host.Find(list + "/0001/receiveButton").activeInHierarchy);
        // Even the row's own handler refuses it.
        Harness.Tap(list + "/0001", "ReceiveButtonClick");
        // The modal panel stays inactive, so no confirmation was raised.
        Assert.False(common.modal.panelGo.activeInHierarchy);
    }
}
