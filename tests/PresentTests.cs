using Xunit;

public class PresentTests
{
    [Fact]
    public void PresentIconListsPresentsAndReceivesOne()
    {
        var common = Harness.Home();
        var home = "Common/pageBaseTr/" + common.currentPage.name;
        Assert.Contains("IconPresent/countLabel: 2", Harness.Screen);
        Harness.Tap(home + "/IconPresent");
        Assert.True(Harness.Until(() => common.currentPage.type == "UserPresents" && !common.isLoading));
        var list = "Common/pageBaseTr/" + common.currentPage.name + "/List/grid";
        var screen = Harness.Screen;
        Assert.Contains("grid/0000/nameLabel: Knight", screen);
        Assert.Contains("grid/0000/countLabel: ×1", screen);
        Assert.Contains("grid/0001/nameLabel: Gacha points", screen);

        Harness.Tap(list + "/0000", "ReceiveClick");
        Assert.True(Harness.Until(() => common.modal.panelGo.activeInHierarchy));
        screen = Harness.Screen;
        Assert.Contains("List(Clone)/titleLabel: Received", screen);
        Assert.Contains("/Label: Knight", screen);
        Assert.Contains("grid/0000/nameLabel: Gacha points", screen);
        Assert.DoesNotContain("grid/0001/", screen);
    }

    [Fact]
    public void LoginBonusReceivedOnceShowsTheRemainingTimeNext()
    {
        var common = Harness.Home();
        Harness.Tap("Common/pageBaseTr/" + common.currentPage.name + "/IconSpring");
        Assert.True(Harness.Until(() => common.currentPage.type == "LoginBonus" && !common.isLoading));
        var page = "Common/pageBaseTr/" + common.currentPage.name;
        Assert.Contains("contentsLabel: 35.0％", Harness.Screen);

        Harness.Tap(page, "ClickPage");
        Assert.Contains("modal: COMMON_TITLE_CONFIRM / C_MESSAGE_INFO_RECEIVE_LOGINBONUS_CONFIRM", Harness.Screen);
        Harness.Tap("Common/modal", "YesClicked");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("List(Clone)/titleLabel: C_LOGINBONUS_TITLE_LOGIN_BONUS_GET")));
        Assert.Contains("/Label: 30 gacha points", Harness.Screen);
        Harness.Tap("Common/modal", "OkClicked");
        Harness.Until(() => !common.modal.panelGo.activeInHierarchy);

        // Received: the next tap tells the time left instead of the contents.
        Harness.Tap(page, "ClickPage");
        var screen = Harness.Screen;
        Assert.Contains("modal:  / C_MESSAGE_INFO_RECEIVE_LOGINBONUS_NONE", screen);
        Assert.DoesNotContain("30 gacha points", screen);
    }
}
