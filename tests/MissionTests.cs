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

        Harness.Tap(list + "/0000/receiveButton", "ReceiveButtonClick");
        Assert.Contains("modal: MISSION_CONFIRM_TITLE / MISSION_CONFIRM_BODY", Harness.Screen);
        Harness.Tap("Common/modal", "YesClicked");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: MISSION_RESULT_TITLE / MISSION_RESULT_BODY")));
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
        Assert.False(common.modal.panelGo.activeInHierarchy);
    }
}
