/*
 * Reaches the events tab of the stage list and checks released and locked event banners. A
 * released banner opens its area select and its ranking, and the ranking's second button switches
 * to a later range of ranks. A locked banner first asks for confirmation: no leaves the stage list
 * as it was, and yes releases the event and opens its areas.
 */
using UnityEngine;
using Xunit;

public class EventTests
{
    // Home → footer Quest → the events tab of the stage list.
    static Common ToEvents()
    {
        var common = Harness.Home();
        Harness.Tap("Common/footer/buttonsGo", "QuestButton");
        Harness.WaitFor(common, "StageSelect");
        Harness.Tap(Harness.Page(common) + "/List", "ClickButton3");
        return common;
    }

    [Fact]
    public void AReleasedEventOpensItsAreasAndTheRanking()
    {
        var common = ToEvents();
        // Only the text before the {0} placeholder is matched, because the remaining time that
        // fills it varies.
        Assert.Contains("List/grid/0000/restLabel: " + Localization.instance.Get("C_COUNTDOWN_REST_TIME").Split("{0}")[0], Harness.Screen);
        Harness.Tap(Harness.Page(common) + "/List/grid/0000", "BannerClick");
        Harness.WaitFor(common, "ReleasedEventAreaSelect");
        Assert.Contains("areaLabel: Festival Square", Harness.Screen);
        Assert.Contains("questLabel: Lantern Walk", Harness.Screen);

        Harness.Tap(Harness.Page(common) + "/Ranking/tempTr/RankingButton", "Click");
        Harness.WaitFor(common, "EventRanking");
        Assert.Contains("Ranking/grid/0000/rank_and_name: 1. Silver Wolves", Harness.Screen);
        Harness.Tap(Harness.Page(common) + "/Ranking", "ButtonRanking2Click");
        Assert.Contains("Ranking/grid/0000/rank_and_name: 101. Blue Herons", Harness.Screen);
    }

    [Fact]
    public void ALockedEventAsksBeforeItIsReleased()
    {
        var common = ToEvents();
        var locked = Harness.Page(common) + "/List/grid/0001";
        Harness.Tap(locked, "BannerClick");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + string.Format(Localization.instance.Get("C_EVENTLIST_RELEASE_CONF"), "10"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/noButton");
        // A predicate that never holds makes Until simply wait for 0.5 before the modal is checked
        // as closed.
        Harness.Until(() => false, 0.5f);
        Assert.False(common.modal.IsShow());
        Assert.Equal("StageSelect", common.currentPage.type);

        Harness.Tap(locked, "BannerClick");
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Harness.WaitFor(common, "ReleasedEventAreaSelect");
        Assert.Contains("areaLabel: Moon Lake", Harness.Screen);
    }
}
