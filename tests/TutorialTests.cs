// The tutorial: a new player's way from the title's start to Home, and its refusals.
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // A device that stopped at this tutorial step, booted to the title and tapped start.
    static Common StartAt(Common.TutorialStep step, System.Action beforeTap = null)
    {
        var data = Harness.NewDataFolder();
        Application.persistentDataPath = data;
        PlayerPrefs.SetInt(Common.TUTORIAL_STEP_KEY, (int)step);
        PlayerPrefs.Save();
        var common = Harness.Boot(data: data);
        Assert.True(Harness.Until(() => common.top.touchCollider.activeInHierarchy));
        beforeTap?.Invoke();
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        return common;
    }

    [Fact]
    public void ANewPlayerGoesThroughTheTutorialToHome()
    {
        var common = Harness.Boot();
        Assert.True(Harness.Until(() => common.top.touchCollider.activeInHierarchy));
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        // A new player must accept the terms before the tutorial begins.
        Assert.True(Harness.Until(() => Harness.Shown("Common/top/termGo/yesButton")));
        Harness.Tap("Common/top/termGo/yesButton");

        // The player taps whatever the screen waits for, until Home.
        var lines = new System.Collections.Generic.List<string>();
        // Each poll handles every prompt the screen may show at that moment and returns true only
        // once Home is current; 240 is the Until limit, far above the one- and half-second waits
        // used elsewhere.
        bool home = Harness.Until(() =>
        {
            if (common.currentPage is Home) return true;
            // Both story viewers are checked because the story can run on HUD6 or HUD3; each line
            // is recorded before its tap so the greeting can be asserted afterwards.
            foreach (var viewer in new[] { "Common/HUD6/StoryViewer", "Common/HUD3/StoryViewer" })
                if (Harness.Shown(viewer + "/nextIconGo"))
                {
                    lines.Add(Host.Find(viewer).GetComponent<StoryViewer>().textLabel.text);
                    Harness.Tap(viewer);
                }
            if (Harness.Shown("Common/HUD0/InputName/InputName"))
            {
                // The name is set directly on the UIInput, and one frame runs before the finish
                // tap so the new text is processed first.
                Host.Find("Common/HUD0/InputName/InputName").GetComponent<UIInput>().text = "Hana";
                PlayerLoop.Frame();
                Harness.Tap("Common/HUD0/InputName/InputNameSelectImageButton", "InputNameFinish");
            }
            if (common.currentPage is IntroduceText && Harness.Shown(Harness.Page(common) + "/swfPrologue/touchGo"))
                Harness.Tap(Harness.Page(common) + "/swfPrologue");
            if (Harness.Shown("Common/cursor/touchPanelGO"))
                Harness.Tap("Common/cursor/touchPanelGO", "Release");
            var clear = Object.FindObjectOfType<SWFQuestClear>();
            // The quest-clear screen is tapped only once its onClick is set, so no tap goes to it
            // while it has no handler.
            if (clear != null && clear.gameObject.activeInHierarchy && clear.onClick != null)
                Harness.Tap(Harness.Page(common) + "/" + clear.name, "ScreenClick");
            var gacha = "Common/HUD3/GachaAnimation/New Game Object";
            // The gacha object is tapped only when its first UIButtonMessage names a function,
            // skipping taps while that name is empty.
            if (Harness.Shown(gacha) && Host.Find(gacha).GetComponents<UIButtonMessage>().First().functionName != "")
                Harness.Tap(gacha);
            return false;
        }, 240);

        // On timeout the message carries the reached step and the screen dump, showing where the
        // run stalled.
        Assert.True(home, "stopped at " + common.tutorialStep + "\n" + Harness.Screen);
        Assert.Equal(Common.TutorialStep.ServerUserRegistFinish, common.tutorialStep);
        // The recorded greeting must contain the entered name, proving it reached the story text.
        Assert.Contains("Hanaさんですね。よろしくお願いします！", lines);
        Assert.Equal("Hana", UserInfo.Instance.NickName);
        Assert.True(Harness.Server.Registered);
        Assert.False(common.IsTutorial());
    }

    [Fact]
    public void ANameOfNineCharactersIsRefusedAndTheInputStaysOpen()
    {
        StartAt(Common.TutorialStep.Story1);
        // Story lines are tapped through until the name input shows.
        Assert.True(Harness.Until(() =>
        {
            if (Harness.Shown("Common/HUD6/StoryViewer/nextIconGo")) Harness.Tap("Common/HUD6/StoryViewer");
            return Harness.Shown("Common/HUD0/InputName/InputName");
        }));

        // Nine characters is over the allowed length, so the caution modal must appear, the input
        // stay open and NickName stay unchanged.
        Host.Find("Common/HUD0/InputName/InputName").GetComponent<UIInput>().text = "123456789";
        PlayerLoop.Frame();
        Harness.Tap("Common/HUD0/InputName/InputNameSelectImageButton", "InputNameFinish");
        Harness.Until(() => false, 0.5f);

        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CAUTION") + " / " + Localization.instance.Get("COMMON_INFO_NAME_INPUT_VERIFY"), Harness.Screen);
        Assert.True(Harness.Shown("Common/HUD0/InputName"));
        Assert.NotEqual("123456789", UserInfo.Instance.NickName);
    }

    [Fact]
    public void AFailedRegistrationOffersARetry()
    {
        // The answer to /users/update never comes: the server is gone by the time of the tap.
        var common = StartAt(Common.TutorialStep.End, () => Harness.PointAt("http://localhost:" + GameServer.Server.FreePort()));
        // Nothing listens on a fresh free port, so the request fails: the communication error must
        // show, the step stays End and the shared server records no registration.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(Localization.instance.Get("C_COMMON_INFO_COMMUNICATION_ERR_2"))));
        Assert.Equal(Common.TutorialStep.End, common.tutorialStep);
        Assert.False(Harness.Server.Registered);

        // Pointing back at the shared server before OK lets the retry from the error modal reach
        // it and complete registration.
        Harness.PointAt("http://localhost:" + Harness.Server.Port);
        Harness.Tap("Common/modal/panelGo/okPanelGo/okButton");
        Assert.True(Harness.Until(() => common.currentPage is Home));
        Assert.True(Harness.Server.Registered);
    }
}
