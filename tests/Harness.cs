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

    // A registered player taps start on the title screen and reaches a loaded Home, closing the
    // day's login stamp popup on the way as the player would (it shows once a day per device).
    public static Common Home(string data = null, string baseUrl = null)
    {
        var common = Boot(registered: true, data: data, baseUrl: baseUrl);
        Until(() => common.top.touchCollider.activeInHierarchy);
        Tap("Common/top/touchCollider", "GameStartClick");
        Until(() =>
        {
            if (Host.Find("Common/HUD0/PopupParts") != null) Host.Tap("Common/HUD0/PopupParts", "PopupClose");
            return common.currentPage != null && common.currentPage.type == "Home" && !common.isLoading;
        });
        return common;
    }
}
