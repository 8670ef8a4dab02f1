/*
 * UI tests that drive the guild pages through Harness, tapping named objects and reading
 * Harness.Screen text lines. OpenGuildCreate sets the shared server fake's user level to 25, opens
 * the guild top for a player without a guild and moves to the create page. CreateGuild builds on
 * it by naming and creating the guild "Dawn". Each test then checks the pages and modals that
 * follow and puts the user level back to 0 in a finally block.
 */
using Xunit;

public class GuildTests
{
    // A level-25 player without a guild taps the footer's guild button and opens the create page.
    static Common OpenGuildCreate()
    {
        // This setting lives on the shared server fake and outlives the test, which is why every
        // test below resets it in finally.
        Harness.Server.UserLevel = 25;
        var common = Harness.Home();
        Harness.Tap("Common/footer/buttonsGo", "GuildButton");
        // Waiting for isLoading to clear as well as the page type keeps the next tap from landing
        // on a page that is still loading.
        Assert.True(Harness.Until(() => common.currentPage.type == "GuildTopNotJoined" && !common.isLoading));
        Harness.Tap("Common/pageBaseTr/" + common.currentPage.name + "/createButton");
        Assert.True(Harness.Until(() => common.currentPage.type == "GuildCreate" && !common.isLoading));
        Assert.Contains("guildPolicyButtonLabel: Casual", Harness.Screen);
        return common;
    }

    // ... and creates the guild "Dawn", up to its top page.
    static Common CreateGuild()
    {
        var common = OpenGuildCreate();
        var page = "Common/pageBaseTr/" + common.currentPage.name;
        // The host's type command fills the name input, so CreateClick reads "Dawn" rather than an
        // empty name.
        Host.Execute("type " + page + "/guildNameInput Dawn");
        Harness.Tap(page, "CreateClick");
        Assert.True(Harness.Until(() => common.currentPage.type == "GuildTop" && !common.isLoading));
        return common;
    }

    [Fact]
    public void APlayerWithoutAGuildCreatesOneAndSeesItsTop()
    {
        try
        {
            var common = CreateGuild();
            var screen = Harness.Screen;
            Assert.Contains("guildNameLabel: Dawn", screen);
            Assert.Contains("masterNameLabel: Player", screen);
            Assert.Contains("ratingLabel: 1,200(B)", screen);
            // The cooperative battle's monster walks the field; once the battle room has fetched
            // the messages, the last minute's attacks run between the homes.
            Harness.Tap("Common/pageBaseTr/" + common.currentPage.name + "/battleMessageButton");
            // The battle room shows the battle's comments from the start.
            Assert.True(Harness.Until(() => Harness.Screen.Contains("/textLabel: Dawn, hold the east gate")));
            // Exactly one monster and two units must be on the guild map, so a duplicate spawn
            // fails the check.
            Assert.True(Harness.Until(() => UnityEngine.Object.FindObjectsOfType<GuildMapMonster>().Length == 1
                && UnityEngine.Object.FindObjectsOfType<GuildMapUnit>().Length == 2));

            // The master holds the deck's second monster down and removes it from the guild deck.
            Harness.Tap("Common/pageBaseTr/" + UnityEngine.Object.FindObjectOfType<GuildTop>().name, "SeedButtonClick");
            Assert.True(Harness.Until(() => common.currentPage.type == "GuildDeck" && !common.isLoading));
            Harness.Tap("Common/pageBaseTr/" + common.currentPage.name, "ChangePartyClick");
            Assert.True(Harness.Until(() => common.currentPage.type == "GuildDefenceDecks" && !common.isLoading));
            var deck = "Common/pageBaseTr/" + common.currentPage.name + "/List/grid/001/";
            Assert.Contains(deck + "GuildMonsterListRow(Clone)/nameLabel: Goblin", Harness.Screen);
            // The "#2" suffix picks the second row with this name. The confirm modal is asserted
            // right after the hold with no wait, so the 0.7 s hold must open it before Hold
            // returns.
            Host.Hold(deck + "GuildMonsterListRow(Clone)#2", 0.7f);
            Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + string.Format(Localization.instance.Get("C_GUILDDECKBUTONSLISTCOMPONENT_INFO_REMOVE_FROM_GUILD_DECK_CONF"), "Goblin"), Harness.Screen);
            Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
            // The total falling to 500 shows that the server's answer to the removal has reached
            // the list.
            Assert.True(Harness.Until(() => Harness.Screen.Contains(deck + "TotalHpLabel: 500")));
            Assert.DoesNotContain(deck + "GuildMonsterListRow(Clone)/nameLabel: Goblin", Harness.Screen);
        }
        finally { Harness.Server.UserLevel = 0; }
    }

    [Fact]
    public void AfterLeavingTheGuildTheGuildButtonFindsNone()
    {
        try
        {
            var common = CreateGuild();
            Harness.Tap(Harness.Page(common), "SettingButtonClick");
            Harness.WaitFor(common, "GuildSettings");
            Harness.Tap(Harness.Page(common), "DropoutClick");
            Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
            // The answer leaves the player with no guild as the code reads it.
            Assert.True(Harness.Until(() => common.user.s("guild_id") == string.Empty));
            Harness.Tap("Common/footer/buttonsGo", "GuildButton");
            Harness.WaitFor(common, "GuildTopNotJoined");
        }
        finally { Harness.Server.UserLevel = 0; }
    }

    [Fact]
    public void AGuildWithAnEmptyNameIsNotCreated()
    {
        try
        {
            var common = OpenGuildCreate();
            Harness.Tap("Common/pageBaseTr/" + common.currentPage.name, "CreateClick");
            // The condition never holds, so this only waits one second, giving a wrong create call
            // time to change the page before the checks below.
            Harness.Until(() => false, 1f);
            Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + Localization.instance.Get("C_GUILDNOTJOINEDPAGEBASE_INFO_INPUT_GUILD_NAME_EMPTY_VERIFY"), Harness.Screen);
            // The page type staying GuildCreate shows that no guild was created.
            Assert.Equal("GuildCreate", common.currentPage.type);
        }
        finally { Harness.Server.UserLevel = 0; }
    }
}
