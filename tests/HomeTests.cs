/*
 * Drives the home screen end to end through Harness, which returns the Common root and exposes a
 * text dump of the visible labels as Harness.Screen. Each assertion matches a "path: text" line of
 * that dump, taps go to a widget path or a named handler, and WaitFor blocks until the named page
 * is current. The tests cover the header, footer and pickup panels, skipping a pickup already seen
 * in the same data folder, the hold-to-show status popup, and an immediate message fetch when the
 * app resumes.
 */
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void RegisteredPlayerReachesHomeWithHeaderFooterAndPickupInfo()
    {
        var common = Harness.Home();
        var screen = Harness.Screen;
        // Screen is read once after Home, so these checks depend on both the full label paths and
        // the seeded player values.
        Assert.Contains("status_partial_1Status/tempTr/name: Player", screen);
        Assert.Contains("status_partial_1Status/tempTr/level: Lv.12", screen);
        Assert.Contains("status_partial_1Status/tempTr/coin: 50", screen);
        Assert.Contains("status_partial_1ApGauge/valueLabel: 30/40", screen);
        Assert.Contains("status_partial_1ExpGauge/valueLabel: 320/500", screen);
        Assert.Contains("IconPresent/noticeGo/countLabel: 2", screen);
        Assert.Contains("pickupInfoPanel/titleLabel: Summer event", screen);

        // The footer's Menu stacks on Home; the header's back button returns to it.
        Harness.Tap("Common/footer/buttonsGo", "MenuButton");
        Harness.WaitFor(common, "Menu");
        Harness.Tap("Common/header/backButtonGo");
        Harness.WaitFor(common, "Home");
    }

    [Fact]
    public void APickupInfoAlreadySeenIsNotShownAgain()
    {
        // Both launches share this folder, and that is what lets the second launch treat Summer
        // event as already seen.
        var data = Harness.NewDataFolder();
        Harness.Home(data);
        Assert.Contains("pickupInfoPanel/titleLabel: Summer event", Harness.Screen);

        Harness.Home(data);
        // The condition never holds, so this only lets one second pass for the pickup panel to
        // settle before the screen is read.
        Harness.Until(() => false, 1f);
        var screen = Harness.Screen;
        Assert.DoesNotContain("Summer event", screen);
        Assert.Contains("pickupInfoPanel/titleLabel: New gacha", screen);
    }

    [Fact]
    public void PressingTheHeaderStatusShowsItsPopupUntilReleased()
    {
        var common = Harness.Home();
        var page = Harness.Page(common);
        // The popup object is looked up before any press so that its activeInHierarchy can be
        // polled after the release.
        var popup = Host.Find(page + "/status_partial_1StatusPopup").GetComponent<StatusPopup>().popupGo;

        // The finger rests on the AP gauge, in the status row: the popup tells the experience still needed.
        Host.Press(Host.Find(page + "/status_partial_1ApGauge"), true);
        Assert.True(Harness.Until(() => Harness.Screen.Contains("status_partial_1StatusPopup/popupGo/expLabel: 180"), 2f));
        Host.Press(Host.Find(page + "/status_partial_1ApGauge"), false);
        Assert.True(Harness.Until(() => !popup.activeInHierarchy, 2f));

        // A press elsewhere leaves it hidden.
        Host.Press(Host.Find(page + "/IconPresent"), true);
        // Half a second passes with no condition to wait on, so a popup that opened late would
        // still be caught.
        Harness.Until(() => false, 0.5f);
        Assert.False(popup.activeInHierarchy);
    }

    [Fact]
    public void ResumingTheAppFetchesTheMessagesAtOnce()
    {
        var common = Harness.Home();
        Assert.DoesNotContain("footerLabels/TextLabel", Harness.Screen);

        // Back from the background: messages come in without waiting for the next interval.
        PlayerLoop.SendApplicationPause(true);
        PlayerLoop.SendApplicationPause(false);
        Assert.True(Harness.Until(() => Harness.Screen.Contains("message/footerLabels/TextLabel: [008bd1]Guild battle at nine"), 10f));
        Assert.Equal("Home", common.currentPage.type);
    }
}
