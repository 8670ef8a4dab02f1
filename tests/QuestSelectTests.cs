/*
 * Drives the quest select page the way a player reaches it from Home, and checks what it shows and
 * what Start does. Each test boots a fresh registered device through Harness, so the tests share
 * no game state. Assertions read either the rendered screen text or common.loadingPage, which
 * names the page last asked to load.
 */
using System;
using UnityEngine;
using Xunit;

public class QuestSelectTests
{
    // Home → footer Quest → the first stage → the first area's quest of that name, as the player goes.
    static Common ToQuest(string questRow)
    {
        var common = Harness.Home();
        Harness.ToQuestSelect(common, "0000", "002", questRow);
        return common;
    }

    [Fact]
    public void StartOnAQuestBeginsLoadingTheBattlePage()
    {
        var common = ToQuest("99998");
        Assert.Contains("titleRightLabel: Forest Path", Harness.Screen);
        Assert.Contains("QuestSelect/normalButton/apLabel: AP.5", Harness.Screen);
        Assert.Contains("QuestSelect/hardButton/apLabel: AP.10", Harness.Screen);

        Harness.Tap(Harness.Page(common) + "/QuestSelect/startButton");
        // This is read right after the tap, without waiting. With no difficulty tapped, Start asks
        // to load Quest with difficulty_id normal.
        Assert.Equal("Quest", common.loadingPage.type);
        Assert.Equal("1", common.loadingPage.pageMessage.data["id"]);
        Assert.Equal("normal", common.loadingPage.pageMessage.data["difficulty_id"]);
    }

    [Fact]
    public void HardBeforeNormalIsClearedAsksFirstAndNoStaysOnTheQuest()
    {
        var common = ToQuest("99997");
        var quest = Harness.Page(common) + "/QuestSelect";
        Harness.Tap(quest + "/hardButton");
        Harness.Tap(quest + "/startButton");
        Assert.True(common.modal.IsShow());
        Assert.Contains(string.Format(Localization.instance.Get("C_QUESTSELECTPARTS_INFO_OVER_DIFFICULTY_TRY_CONF"), Localization.instance.Get("C_QUESTSELECTPARTS_CONST_DIFFICULTY_HARD")), Harness.Screen);

        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/noButton");
        // This runs a fixed half-second of frames, because the condition never holds, so a late
        // page change would show in the checks below.
        Harness.Until(() => false, 0.5f);
        Assert.False(common.modal.IsShow());
        Assert.Equal("QuestSelect", common.currentPage.type);
        // loadingPage still names QuestSelect, so No did not start loading the battle.
        Assert.Equal("QuestSelect", common.loadingPage.type);
        Assert.Contains("titleRightLabel: Deep Woods", Harness.Screen);
    }

    [Fact]
    public void AnAreaWithNoQuestsYetIsListedAtNoneCleared()
    {
        var common = Harness.Home();
        Harness.Tap("Common/footer/buttonsGo", "QuestButton");
        Harness.WaitFor(common, "StageSelect");
        Harness.Tap(Harness.Page(common) + "/List/grid/0001");
        // shown: true waits for the page's showing to end, so the row labels are filled before the
        // screen is read.
        Harness.WaitFor(common, "AreaSelect", shown: true);
        var none = string.Format(Localization.instance.Get("C_AREALISTROW_STATE_ACHIEVEMENT"), 0);
        Assert.Contains("AreaSelect/grid/002/achivementLabel: " + none, Harness.Screen);
        Assert.Contains("AreaSelect/grid/001/areaLabel: Sunken Gate", Harness.Screen);
        Assert.Contains("AreaSelect/grid/001/achivementLabel: " + none, Harness.Screen);
    }
}
