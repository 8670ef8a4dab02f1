// Test harness: starts the game server stand-in in-process on a free loopback port, points the
// client's settings at it and boots the client through host's own scene building.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public static readonly GameServer.Server Server = new GameServer.Server(GameServer.Server.FreePort()).Start();
    static readonly string ResourcesCopy = CopyResources();
    static readonly Dictionary<FieldInfo, object> Statics = SnapshotStatics();

    static string CopyResources()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        var from = Path.Combine(AppContext.BaseDirectory, "Resources");
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(dir, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        return dir;
    }

    // The game's own static fields as they are before any boot, put back before each boot.
    static Dictionary<FieldInfo, object> SnapshotStatics()
    {
        return typeof(Common).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters && (t.Namespace == null || t.Namespace == "UnityEngine"))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));
    }

    // Points the client at a server address (ours by default, or one where nothing listens).
    public static void PointAt(string baseUrl)
    {
        File.WriteAllText(Path.Combine(ResourcesCopy, "Setting.json"),
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Setting.json"))
                .Replace("http://localhost:3000", baseUrl));
        UnityEngine.Resources.root = ResourcesCopy;
    }

    // A fresh device (or the given data folder) booting to the title screen.
    public static Common Boot(bool registered = false, string data = null, string baseUrl = null)
    {
        PlayerLoop.Reset();
        foreach (var kv in Statics) kv.Key.SetValue(null, kv.Value);
        Server.Registered = registered;
        PointAt(baseUrl ?? "http://localhost:" + Server.Port);
        Application.persistentDataPath = data ?? NewDataFolder();
        var common = Host.BuildScene();
        Until(() => common.IsPrepared() && common.currentPage == common.top || common.modal.gameObject.activeInHierarchy);
        return common;
    }

    public static string NewDataFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static bool Until(Func<bool> condition, float seconds = 30f)
    {
        return PlayerLoop.RunUntil(condition, seconds);
    }

    public static void Tap(string path, string message = "OnClick")
    {
        Assert.True(Host.Tap(path, message), "tap " + path);
        PlayerLoop.Frame();
    }

    public static string Screen => Host.Screen();

    // What the program printed while it ran (the stand-ins' calls, the requests it made).
    public static string Output(Action run)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(output); }
        return log.ToString();
    }

    public static bool Shown(string path)
    {
        var go = Host.Find(path);
        return go != null && go.activeInHierarchy;
    }

    // A registered player taps start on the title screen and reaches a loaded Home, closing the
    // day's login stamp popup on the way as the player would (it shows once a day per device).
    public static Common Home(string data = null, string baseUrl = null)
    {
        var common = Boot(registered: true, data: data, baseUrl: baseUrl);
        Until(() => common.top.touchCollider.activeInHierarchy);
        Tap("Common/top/touchCollider", "GameStartClick");
        UntilHome(common);
        return common;
    }

    // Until Home is loaded, closing the login stamp popup if it shows on the way.
    public static bool UntilHome(Common common)
    {
        return Until(() =>
        {
            if (Host.Find("Common/HUD0/PopupParts") != null) Host.Tap("Common/HUD0/PopupParts", "PopupClose");
            return common.currentPage != null && common.currentPage.type == "Home" && !common.isLoading;
        });
    }

    // The shown page's object path, for tapping what it holds.
    public static string Page(Common common) => "Common/pageBaseTr/" + common.currentPage.name;

    // Waits for the page of that type (and, when asked, for its showing to end) with loading done.
    public static void WaitFor(Common common, string type, bool shown = false)
    {
        Assert.True(Until(() => common.currentPage != null && common.currentPage.type == type && (!shown || common.currentPage.IsShown()) && !common.isLoading), "page " + type);
    }

    public static Menu OpenMenu(Common common)
    {
        Tap("Common/footer/buttonsGo", "MenuButton");
        Assert.True(Until(() => common.currentPage is Menu && common.currentPage.IsShown() && !common.isLoading));
        return (Menu)common.currentPage;
    }

    // Footer Menu → the Menu's button for a page (its click handler) → that page, shown and settled.
    public static PageBase OpenFromMenu(Common common, string click, string type)
    {
        OpenMenu(common);
        Tap(Page(common), click);
        Assert.True(Until(() => common.currentPage.type == type && common.currentPage.IsShown() && !common.isLoading));
        Until(() => false, 0.5f);
        return common.currentPage;
    }

    // Footer Quest → a stage row → the quest row in an area, up to that quest's select page.
    public static void ToQuestSelect(Common common, string stage, string area, string quest)
    {
        Tap("Common/footer/buttonsGo", "QuestButton");
        WaitFor(common, "StageSelect");
        Tap(Page(common) + "/List/grid/" + stage);
        WaitFor(common, "AreaSelect");
        Tap(Page(common) + "/AreaSelect/grid/" + area + "/QuestGrid/" + quest);
        WaitFor(common, "QuestSelect");
    }

    // The loading tips wait for a tap once the battle is ready; then the battle plays.
    public static Quest PastTips(Common common)
    {
        Assert.True(Until(() => common.loading.touchGo.activeInHierarchy));
        Tap("Common/loading/touchGo");
        Assert.True(Until(() => common.currentPage is Quest q && q.IsPlaying()));
        return (Quest)common.currentPage;
    }

    // Taps the screen whenever the clear effect waits for a tap, until the condition holds.
    public static bool TapThrough(Quest quest, Func<bool> condition, float seconds)
    {
        float next = 0f;
        return Until(() =>
        {
            var clear = quest.swfQuestClear;
            if (clear != null && !clear.hasBeenDestroyed && clear.onClick != null && Time.realtimeSinceStartup > next)
            {
                next = Time.realtimeSinceStartup + 0.5f;
                Host.Tap("Common/pageBaseTr/" + quest.name + "/SWFQuestClear(Clone)", "ScreenClick");
            }
            return condition();
        }, seconds);
    }
}
