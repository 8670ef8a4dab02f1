using Xunit;

public class MessageTests
{
    static Messages OpenMessages(Common common)
    {
        Harness.Tap("Common/footer/buttonsGo", "LogButton");
        Assert.True(Harness.Until(() => common.currentPage is Messages && !common.isLoading));
        return (Messages)common.currentPage;
    }

    [Fact]
    public void TheLogShowsTheGuildCommentsAndSendsAComment()
    {
        var common = Harness.Home();
        var messages = OpenMessages(common);
        var screen = Harness.Screen;
        Assert.Contains("textLabel: Guild battle at nine tonight", screen);
        Assert.Contains("nameLabel: Mika", screen);
        // A long press on a comment copies it.
        Host.Hold("Common/pageBaseTr/" + messages.name + "/grid/410883647/textLabel", 1.6f);
        Assert.Equal("Guild battle at nine tonight", NativeUtils.clipboard);
        Assert.Contains("modal: " + Localization.instance.Get("C_COMMON_TITLE_COPIED") + " / Guild battle at nine tonight", Harness.Screen);
        Harness.Tap("Common/modal/panelGo/okPanelGo/okButton");
        // The ticker shows the guild's comments on every page as they come in.
        Assert.True(Harness.Until(() => Harness.Screen.Contains("message/footerLabels/TextLabel: [008bd1]")));

        // A player without a guild posts in the community's log (the guild's takes a guild).
        var page = "Common/pageBaseTr/" + messages.name;
        Harness.Tap(page + "/button4");
        Host.Execute("type " + page + "/input Hello all");
        Harness.Tap(page + "/submitButton");
        Assert.Contains(page + "/modal/panelGo/bodyLabel: Hello all", Harness.Screen);
        Harness.Tap(page + "/modal/panelGo/yesNoPanelGo/yesButton");
        // The comment went out: the code clears the input once the server answers success.
        Assert.True(Harness.Until(() => messages.input.text == string.Empty));
    }

    [Fact]
    public void AnEmptyCommentIsNotSent()
    {
        var common = Harness.Home();
        var messages = OpenMessages(common);
        Harness.Tap("Common/pageBaseTr/" + messages.name + "/button4");
        Harness.Tap("Common/pageBaseTr/" + messages.name + "/submitButton");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_ERR") + " / " + Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE_EMPTY_VERIFY"), Harness.Screen);
        Assert.DoesNotContain(Localization.instance.Get("COMMON_TITLE_CONTRIBUTE_CONF"), Harness.Screen);
    }
}
