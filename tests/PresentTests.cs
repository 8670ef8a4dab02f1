/*
 * Checks the present box and the login bonus, both reached from icons on the home page. Filled
 * turns a localized text into a pattern, so Assert.Matches accepts whatever value fills its
 * placeholder. Receiving a present removes its row and moves the next one up. The login bonus can
 * be taken once, after which the same tap tells the time left.
 */
using Xunit;

public class PresentTests
{
    // The text of key with some value in its {0}, as a pattern.
    static string Filled(string key) => System.Text.RegularExpressions.Regex.Escape(Localization.instance.Get(key)).Replace(@"\{0}", ".+");

    [Fact]
    public void PresentIconListsPresentsAndReceivesOne()
    {
        var common = Harness.Home();
        var home = Harness.Page(common);
        Assert.Contains("IconPresent/noticeGo/countLabel: 2", Harness.Screen);
        Harness.Tap(home + "/IconPresent");
        Harness.WaitFor(common, "UserPresents");
        var list = Harness.Page(common) + "/List/grid";
        var screen = Harness.Screen;
        Assert.Contains("grid/0000/nameLabel: Knight", screen);
        Assert.Contains("grid/0000/countLabel: ×1", screen);
        Assert.Contains("grid/0001/nameLabel: Gacha points", screen);

        Harness.Tap(list + "/0000", "ReceiveClick");
        Assert.True(Harness.Until(() => common.modal.panelGo.activeInHierarchy));
        screen = Harness.Screen;
        Assert.Contains("List(Clone)/titleLabel: Received", screen);
        Assert.Contains("/Label: Knight", screen);
        // After the Knight is received, Gacha points moves from row 0001 to 0000, and no second
        // row is left.
        Assert.Contains("grid/0000/nameLabel: Gacha points", screen);
        Assert.DoesNotContain("grid/0001/", screen);
    }

    [Fact]
    public void LoginBonusReceivedOnceShowsTheRemainingTimeNext()
    {
        var common = Harness.Home();
        Harness.Tap(Harness.Page(common) + "/IconSpring");
        Harness.WaitFor(common, "LoginBonus");
        var page = Harness.Page(common);
        Assert.Contains("contentsLabel: 35.0％", Harness.Screen);

        Harness.Tap(page, "ClickPage");
        Assert.Matches("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + Filled("C_MESSAGE_INFO_RECEIVE_LOGINBONUS_CONFIRM"), Harness.Screen);
        Harness.Tap("Common/modal", "YesClicked");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("List(Clone)/titleLabel: " + Localization.instance.Get("C_LOGINBONUS_TITLE_LOGIN_BONUS_GET"))));
        Assert.Contains("/Label: 30 gacha points", Harness.Screen);
        Harness.Tap("Common/modal", "OkClicked");
        Harness.Until(() => !common.modal.panelGo.activeInHierarchy);

        // Received: the next tap tells the time left instead of the contents.
        Harness.Tap(page, "ClickPage");
        var screen = Harness.Screen;
        // The modal's title is empty here, so the line reads "modal:  / " followed by the body.
        Assert.Matches("modal:  / " + Filled("C_MESSAGE_INFO_RECEIVE_LOGINBONUS_NONE"), screen);
        Assert.DoesNotContain("30 gacha points", screen);
    }
}
