/*
 * Exercises the user page reached from Home's menu: the own page's invitation code and its copy
 * button, searching another player by code, following and blocking them, and refusals for bad
 * names and unknown codes. OwnPage opens the page and confirms it is the player's own by the name
 * Player. Search opens the search modal, fills its input directly, submits, then runs half a
 * second of frames so a result page or modal can appear before the caller checks.
 */
using UnityEngine;
using Xunit;

public class UserPageTests
{
    // Home → footer Menu → the player's own page, as the player goes there.
    static UserPage OwnPage(Common common)
    {
        var page = (UserPage)Harness.OpenFromMenu(common, "MyUserPageClick", "UserPage");
        Assert.Equal("Player", page.nameLabel.text);
        return page;
    }

    static void Search(UserPage page, string code)
    {
        var path = "Common/pageBaseTr/" + page.name;
        Harness.Tap(path, "SearchUserButtonClick");
        // The text is set on the SearchUserModal's input directly rather than typed through Host.
        page.searchUserGo.GetComponent<SearchUserModal>().input.text = code;
        Harness.Tap(path + "/searchUserGo", "SubmitButtonClick");
        Harness.Until(() => false, 0.5f);
    }

    [Fact]
    public void SearchByInvitationCodeOpensAPlayerToFollowAndBlock()
    {
        var common = Harness.Home();
        var own = OwnPage(common);
        // The own page shows the player's invitation code; its button copies it.
        Assert.Contains(Harness.Page(common) + "/CopyValuePanel/label: PLAY1001", Harness.Screen);
        Harness.Tap(Harness.Page(common) + "/CopyValuePanel", "CopyClicked");
        // CopyClicked must put the code on NativeUtils.clipboard and raise an OK modal, which is
        // dismissed before searching.
        Assert.Equal("PLAY1001", NativeUtils.clipboard);
        Harness.Tap("Common/modal/panelGo/okPanelGo/okButton");
        Search(own, "MIKA2002");
        // Success means a UserPage for user 1002 that is shown and done loading; the server data
        // maps MIKA2002 to that id.
        Assert.True(Harness.Until(() => common.currentPage is UserPage p && p.userId == "1002" && p.IsShown() && !common.isLoading));
        var mika = Harness.Page(common);
        // Another player's page has no CopyValuePanel, and its button offers Follow.
        Assert.DoesNotContain(mika + "/CopyValuePanel", Harness.Screen);
        Assert.Contains(mika + "/nameLabel: Mika", Harness.Screen);
        Assert.Contains(mika + "/guildNameLabel: Dawn Knights", Harness.Screen);
        Assert.Contains(mika + "/buttonLabel: " + Localization.instance.Get("C_USERPAGE_BTN_FOLLOW_USER"), Harness.Screen);

        Harness.Tap(mika, "FollowClick");
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        // After confirming, the follow label must switch to the already-followed text; blocking
        // likewise flips its label to unblock.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(mika + "/buttonLabel: " + Localization.instance.Get("C_USERPAGE_BTN_FOLLOW_USER_ALREADY"))));
        Harness.Tap(mika, "BlockButtonClick");
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(Harness.Until(() => Harness.Screen.Contains(mika + "/blockLabel: " + Localization.instance.Get("C_USERPAGE_BTN_UN_BLOCK_USER"))));

        Harness.Tap(mika, "ShowFollowClick");
        Assert.True(Harness.Until(() => common.currentPage is UserFollow && common.currentPage.IsShown() && !common.isLoading));
        // ShowFollowClick opens UserFollow, whose counter must read 2/30 for this data.
        Assert.Contains("countLabel: 2/30", Harness.Screen);
    }

    [Fact]
    public void EmptyOrLongNamesAndUnknownCodesAreRefused()
    {
        var common = Harness.Home();
        var page = OwnPage(common);
        var path = "Common/pageBaseTr/" + page.name;

        Harness.Tap(path, "ChangeUserNameButtonClick");
        // Only spaces and brackets must count as an empty name, raising the empty-name error.
        page.changeNameModal.input.text = " [] ";
        Harness.Tap(path + "/changeNameModal", "SubmitButtonClick");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_ERR") + " / " + Localization.instance.Get("C_CHANGENAMEMODAL_INFO_INPUT_NAME_EMPTY_VERIFY"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/okPanelGo/okButton");

        // Alexandria has ten characters, over the allowed length, so the same caution as the
        // tutorial's nine-character refusal appears.
        page.changeNameModal.input.text = "Alexandria";
        Harness.Tap(path + "/changeNameModal", "SubmitButtonClick");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CAUTION") + " / " + Localization.instance.Get("COMMON_INFO_NAME_INPUT_VERIFY"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/okPanelGo/okButton");

        Search(page, "NOPE0000");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: Not found / No player has that invitation code.")));
        // An unknown code leaves the own page current.
        Assert.Same(page, common.currentPage);
    }
}
