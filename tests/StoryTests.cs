// Reading stories: Menu → stories → a chapter → a story, and the page story shown once.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from Home. TriggerViewer is the viewer for a page's own first-visit story, and
/// Viewer is the one the Story page plays in; both are found by object path.
/// </summary>
public class StoryTests
{
    const string Viewer = "Common/HUD6/StoryViewer";
    const string TriggerViewer = "Common/HUD3/StoryViewer";

    /// <summary>
    /// Reads the viewer's label directly, so it returns whatever is shown at that moment without
    /// waiting.
    /// </summary>
    static string Text(string viewer) => Host.Find(viewer).GetComponent<StoryViewer>().textLabel.text;

    // Taps the viewer until the line is shown whole and waits for the tap.
    static string Line(string viewer)
    {
        // This only waits for the next icon, which appears once the line is fully shown; the tap
        // to advance is left to the caller. The screen dump is the failure message.
        Assert.True(Harness.Until(() => Harness.Shown(viewer + "/nextIconGo")), Harness.Screen);
        return Text(viewer);
    }

    static void OpenStories(Common common)
    {
        Harness.OpenFromMenu(common, "StoryClick", "ChaptersAndStories");
    }

    /// <summary>
    /// Titles come from each row's data document rather than its labels, so the lists compare as
    /// plain chapter and story titles.
    /// </summary>
    static string[] Rows(Common common) =>
        common.currentPage.GetComponentInChildren<StoryListParts>().rows.Select(r => r.document.s("title")).ToArray();

    [Fact]
    public void AStoryFromTheListPlaysLineByLineAndOffersTheNext()
    {
        var common = Harness.Home();
        OpenStories(common);
        Assert.Contains("header/titleRightLabel: Story", Harness.Screen);
        // The page's own story comes first, the first time.
        Assert.Equal("Here you can read the stories again.", Line(TriggerViewer));
        Harness.Tap(TriggerViewer);
        Assert.Equal("Pick a chapter, then a story.", Line(TriggerViewer));
        Harness.Tap(TriggerViewer);
        // The trigger viewer is destroyed when its story ends, so null marks the list as usable
        // again.
        Assert.True(Harness.Until(() => Host.Find(TriggerViewer) == null));

        Assert.Equal(new[] { "Chapter 1", "Chapter 2" }, Rows(common));
        Harness.Tap(Harness.Page(common) + "/List/grid/0001");
        // No wait is needed here: Tap runs a frame, and by then the list already holds the
        // chapter's stories.
        Assert.Equal(new[] { "The Old Fort" }, Rows(common));
        Harness.Tap(Harness.Page(common) + "/StoryButtons/backButton");
        Assert.Equal(new[] { "Chapter 1", "Chapter 2" }, Rows(common));
        Harness.Tap(Harness.Page(common) + "/List/grid/0000");
        Assert.Equal(new[] { "The Journey Begins", "The Forest Road" }, Rows(common));

        Harness.Tap(Harness.Page(common) + "/List/grid/0000");
        Harness.WaitFor(common, "Story");
        Assert.Equal("Player, someone is waiting at the gate.", Line(Viewer));
        Assert.Contains("NaviActressPanel(Clone)/nameLabel: Navi", Harness.Screen);
        Harness.Tap(Viewer);
        Assert.Equal("Who goes there?", Line(Viewer));
        Assert.True(Harness.Until(() => Harness.Screen.Contains("Actress(Clone)/nameLabel: Aria")), Harness.Screen);
        // Back shows the line before again; skip runs to the end.
        Harness.Tap(Viewer + "/prevButtonGo");
        Assert.Equal("Player, someone is waiting at the gate.", Line(Viewer));
        Harness.Tap(Viewer + "/skipButtonGo");

        // Skipping to the end of the chapter's first story opens a modal that offers the following
        // story by its part title.
        Assert.True(Harness.Until(() => common.modal.IsShow()));
        Assert.Contains("modal: " + Localization.instance.Get("C_STORY_TITLE_STORY_CONF") + " / " + string.Format(Localization.instance.Get("C_STORY_INFO_STORY_CONF"), "Part 2 The Forest Road"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.Equal("The forest is quiet today.", Line(Viewer));
        Harness.Tap(Viewer);
        Assert.Equal("Too quiet. Stay close.", Line(Viewer));
        Harness.Tap(Viewer);

        // The chapter's last story offers nothing more and goes back to the list.
        Harness.WaitFor(common, "ChaptersAndStories");
        Assert.False(common.modal.IsShow());
        Assert.Equal(new[] { "The Journey Begins", "The Forest Road" }, Rows(common));

        // A next story in another chapter isn't offered either: the story goes back to the list.
        common.cache.Get("stories").doc("1").docList[0].AddField("next_story_id", "103");
        Harness.Tap(Harness.Page(common) + "/List/grid/0000");
        Harness.WaitFor(common, "Story");
        // Waits for the first line so that the skip acts on a running story.
        Line(Viewer);
        Harness.Tap(Viewer + "/skipButtonGo");
        Harness.WaitFor(common, "ChaptersAndStories");
        Assert.False(common.modal.IsShow());
    }

    [Fact]
    public void ThePageStoryIsShownOnlyOnce()
    {
        var data = Harness.NewDataFolder();
        var common = Harness.Home(data);
        OpenStories(common);
        Assert.Equal("Here you can read the stories again.", Line(TriggerViewer));
        Harness.Tap(TriggerViewer);
        Line(TriggerViewer);
        Harness.Tap(TriggerViewer);
        Assert.True(Harness.Until(() => Host.Find(TriggerViewer) == null));

        OpenStories(common);
        // This runs a fixed second of frames, because the condition never holds, giving the page
        // time to open its story if it were going to.
        Harness.Until(() => false, 1f);
        Assert.Null(Host.Find(TriggerViewer));

        // Nor after the app starts again on this device.
        common = Harness.Home(data);
        OpenStories(common);
        Harness.Until(() => false, 1f);
        Assert.Null(Host.Find(TriggerViewer));
        Assert.Equal(new[] { "Chapter 1", "Chapter 2" }, Rows(common));
    }

    // Home → footer Quest → the second stage → Dune Road → Start, as the player goes.
    static void StartDuneRoad(Common common)
    {
        Harness.ToQuestSelect(common, "0001", "002", "99994");
        Harness.Tap(Harness.Page(common) + "/QuestSelect/startButton");
    }

    static Quest Battle(Common common)
    {
        // Either the loading tips are waiting for a tap or the battle has already begun; only the
        // first case needs the tap.
        Assert.True(Harness.Until(() => common.loading.touchGo.activeInHierarchy || common.currentPage is Quest q && q.IsPlaying()));
        if (common.loading.touchGo.activeInHierarchy) Harness.Tap("Common/loading/touchGo");
        Assert.True(Harness.Until(() => common.currentPage is Quest q && q.IsPlaying()), Harness.Screen);
        return (Quest)common.currentPage;
    }

    [Fact]
    public void AQuestsStoriesPlayBeforeAndAfterItsFirstClearAndNotAgainOnceRead()
    {
        var common = Harness.Home();
        StartDuneRoad(common);
        // The before story plays on Start, ahead of the battle, as a Story page.
        Assert.Equal("The road ahead is buried in sand.", Line(Viewer));
        Assert.Equal("Story", common.currentPage.type);
        Harness.Tap(Viewer);
        Assert.Equal("Watch for the worm.", Line(Viewer));
        Harness.Tap(Viewer);

        var quest = Battle(common);
        var panels = "Common/pageBaseTr/" + quest.name + "/L4/";
        Harness.Tap(panels + "UnitControllerPanel1");
        Harness.Tap(panels + "UnitControllerPanel2");
        // Tapping through the clear screen brings the after story.
        Assert.True(Harness.TapThrough(quest, () => common.currentPage.type == "Story" && Harness.Shown(Viewer + "/nextIconGo"), 60), Harness.Screen);
        // TapThrough already waited for the next icon, so Text reads the finished line without
        // Line's wait.
        Assert.Equal("We made it across.", Text(Viewer));
        Harness.Tap(Viewer);
        Assert.Equal("The oasis is near.", Line(Viewer));
        Harness.Tap(Viewer);
        Harness.WaitFor(common, "Home");

        // Read once, the before story is passed by: Start goes straight to the battle.
        StartDuneRoad(common);
        Battle(common);
        // With no Story component anywhere, the before story was not loaded at all.
        Assert.Null(Object.FindObjectOfType<Story>());
        Assert.Contains("waveLabel: WAVE 1/1", Harness.Screen);
    }
}
