/*
 * Covers the news page opened from the home info icon. It checks the list table, the detail that
 * takes the list's place and later gives it back, and the home badge that clears once the newest
 * entry has been read. The read mark is kept in PlayerPrefs under info_last_read_id.
 */
using UnityEngine;
using Xunit;

public class NewsTests
{
    [Fact]
    public void InfoIconListsNewsAndShowsADetail()
    {
        var common = Harness.Home();
        Harness.Tap(Harness.Page(common) + "/IconInfo");
        Harness.WaitFor(common, "Infos");
        var page = Harness.Page(common);
        var screen = Harness.Screen;
        Assert.Contains("table/0/InfoDetailButton/TitleLabel: Maintenance finished", screen);
        Assert.Contains("table/1/InfoDetailButton/TitleLabel: New scout started", screen);
        Assert.Contains("table/0/InfoDetailButton/DateLabel: 2025/01/12 10:00", screen);

        // The detail replaces the list, and its back button brings the list back alone.
        Harness.Tap(page + "/ListWindow/draggablePanel/table/1/InfoDetailButton");
        // The detail has opened once the first list row's title is gone from the screen.
        Assert.True(Harness.Until(() => !Harness.Screen.Contains("TitleLabel: Maintenance finished")));
        screen = Harness.Screen;
        Assert.Contains("/titleLabel: New scout started", screen);
        Assert.Contains("/bodyLabel: The limited scout is on.", screen);
        Harness.Tap(page + "/HUD1/InfoDetail/BackButton");
        Assert.True(Harness.Until(() => !Harness.Screen.Contains("/bodyLabel: The limited scout is on.")));
        screen = Harness.Screen;
        Assert.Contains("table/0/InfoDetailButton/TitleLabel: Maintenance finished", screen);
        Assert.DoesNotContain("/titleLabel: New scout started", screen);
    }

    [Fact]
    public void ReadingTheNewestInfoClearsTheHomeBadge()
    {
        var common = Harness.Home();
        var home = Harness.Page(common);
        Assert.True(Host.Find(home + "/IconInfo/noticeGo").activeInHierarchy);
        Harness.Tap(home + "/IconInfo");
        Harness.WaitFor(common, "Infos");
        // The page is closed with the overlay close button, not a header back button.
        Harness.Tap("Common/overlayModalGo/overlayModalCloseButtonGo_");
        Harness.WaitFor(common, "Home");
        Assert.False(Host.Find(home + "/IconInfo/noticeGo").activeInHierarchy);
        // Besides the badge being hidden, the read mark is saved: 7 is stored under
        // info_last_read_id.
        Assert.Equal(7, PlayerPrefs.GetInt("info_last_read_id"));
    }
}
