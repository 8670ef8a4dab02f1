using System;
using UnityEngine;
using Xunit;

public class QuestSelectTests
{
    // The shown page's object path, for tapping what it holds.
    public static string Page(Common common) => "Common/pageBaseTr/" + common.currentPage.name;

    public static void WaitFor(Common common, string type)
    {
        Assert.True(Harness.Until(() => common.currentPage != null && common.currentPage.type == type && !common.isLoading), "page " + type);
    }

    // Home → footer Quest → the first stage → the first area's quest of that name, as the player goes.
    static Common ToQuest(string questRow)
    {
        var common = Harness.Home();
        Harness.Tap("Common/footer/buttonsGo", "QuestButton");
        WaitFor(common, "StageSelect");
        Harness.Tap(Page(common) + "/List/grid/0000");
        WaitFor(common, "AreaSelect");
        Harness.Tap(Page(common) + "/AreaSelect/grid/002/QuestGrid/" + questRow, "RowClick");
        WaitFor(common, "QuestSelect");
        return common;
    }

    [Fact]
    public void StartOnAQuestBeginsLoadingTheBattlePage()
    {
        var common = ToQuest("99998");
        Assert.Contains("titleRightLabel: Forest Path", Harness.Screen);
        Assert.Contains("QuestSelect/normalButton/apLabel: AP.5", Harness.Screen);
        Assert.Contains("QuestSelect/hardButton/apLabel: AP.10", Harness.Screen);

        Harness.Tap(Page(common) + "/QuestSelect/startButton", "StartClick");
        Assert.Equal("Quest", common.loadingPage.type);
        Assert.Equal("1", common.loadingPage.pageMessage.data["id"]);
        Assert.Equal("normal", common.loadingPage.pageMessage.data["difficulty_id"]);
    }

    [Fact]
    public void HardBeforeNormalIsClearedAsksFirstAndNoStaysOnTheQuest()
    {
        var common = ToQuest("99997");
        var quest = Page(common) + "/QuestSelect";
        Harness.Tap(quest + "/hardButton", "DifficultyClick");
        Harness.Tap(quest + "/startButton", "StartClick");
        Assert.True(common.modal.IsShow());
        Assert.Contains("C_QUESTSELECTPARTS_INFO_OVER_DIFFICULTY_TRY_CONF", Harness.Screen);

        Harness.Tap("Common/modal/panelGo/noButton", "NoClicked");
        Harness.Until(() => false, 0.5f);
        Assert.False(common.modal.IsShow());
        Assert.Equal("QuestSelect", common.currentPage.type);
        Assert.Equal("QuestSelect", common.loadingPage.type);
        Assert.Contains("titleRightLabel: Deep Woods", Harness.Screen);
    }
}
