/*
 * Boots the game against its own server whose data differs from the shared test data in one JSON
 * document, to reach title states the shared data never produces. ServerWith copies the data
 * folder into a fresh temp directory, applies the change to the parsed document, writes it back
 * and starts a server on a free port, returning the base URL that Harness.Boot or Harness.Home
 * then use.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class TitleTests
{
    // A server stand-in of its own, on a copy of the data with one document changed.
    static string ServerWith(string file, Action<JsonNode> change)
    {
        var from = Path.Combine(AppContext.BaseDirectory, "data");
        // A GUID in the folder name keeps repeated or parallel runs from copying into the same
        // directory.
        var dir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // GetRelativePath keeps the subfolder layout, so each file sits at the same relative
            // path under the new root.
            var to = Path.Combine(dir, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        // file is relative to the data root; the callback edits the parsed node in place, and the
        // result is written back before the server is even constructed.
        var node = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file)));
        change(node);
        File.WriteAllText(Path.Combine(dir, file), node.ToJsonString());
        var server = new GameServer.Server(GameServer.Server.FreePort(), dir).Start();
        server.Registered = true;
        return "http://localhost:" + server.Port;
    }

    [Fact]
    public void ANewerVersionOnTheServerBlocksTheTitleBehindTheUpdateModal()
    {
        // An android_version of 101 must count as newer than the installed build, so the title
        // shows the update modal and its touch collider stays inactive.
        var common = Harness.Boot(baseUrl: ServerWith("asset_info.json", d => d["android_version"] = 101));
        Assert.True(Harness.Until(() => common.modal.IsShow()));
        Assert.Equal(Localization.instance.Get("C_COMMON_TITLE_VERSION_UP"), common.modal.title);
        Assert.Contains("yesButton/Label: " + Localization.instance.Get("MODAL_FORCE_UPDATE_TO_STORE"), Harness.Screen);
        Assert.False(common.top.touchCollider.activeInHierarchy);

        // The store button opens the store and ends the app.
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void ARestingPageRequestedFromHomeStaysClosedBehindItsModal()
    {
        // With GuildTop listed in restPageNames, the footer's guild button must only raise the
        // rest-page modal.
        var baseUrl = ServerWith("app_conf.json", d => d["restPageNames"] = new JsonArray("GuildTop"));
        var common = Harness.Home(baseUrl: baseUrl);

        Harness.Tap("Common/footer/buttonsGo", "GuildButton");
        // A condition that is never true makes Until just run frames for one second, giving a
        // wrongly opened page time to appear before the checks.
        Harness.Until(() => false, 1f);
        Assert.True(common.modal.IsShow());
        Assert.Equal(Localization.instance.Get("C_COMMON_TITLE_REST_PAGE"), common.modal.title);
        Assert.Equal("Home", common.currentPage.type);
        // No GuildTop page may exist in common.pages at all, not merely be hidden.
        Assert.DoesNotContain(common.pages.Values, p => p.type == "GuildTop");
    }
}
