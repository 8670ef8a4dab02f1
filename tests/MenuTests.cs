using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MenuTests
{
    readonly ITestOutputHelper output;
    public MenuTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Scratch()
    {
        var log = new System.IO.StreamWriter("/tmp/j2/log.txt") { AutoFlush = true };
        System.Console.SetOut(log);
        var common = Harness.Boot(registered: true);
        Harness.Until(() => common.top.touchCollider.activeInHierarchy);
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        Harness.Until(() => common.currentPage != null && common.currentPage.type == "Home");
        Harness.Until(() => false, 2);
        common.isLoading = false;
        common.ShowPage(System.Environment.GetEnvironmentVariable("J2_PAGE") ?? "name=Menu&base=Common/Pages/Menu&method=Stack");
        Harness.Until(() => false, 3);
        System.IO.File.WriteAllText("/tmp/j2/screen.txt", Harness.Screen);
        var sb = new System.Text.StringBuilder();
        foreach (var t in Object.FindObjectsOfType<Transform>()) if (t.parent == null) Dump(t, t.name, sb);
        System.IO.File.WriteAllText("/tmp/j2/tree.txt", sb.ToString());
    }
    static void Dump(Transform tr, string path, System.Text.StringBuilder sb)
    {
        sb.Append(tr.gameObject.activeInHierarchy ? "+ " : "- ").Append(path).Append("  [");
        foreach (var c in tr.GetComponents<Component>()) if (!(c is Transform)) sb.Append(c.GetType().Name).Append(' ');
        var l = tr.GetComponent<UILabel>(); if (l != null) sb.Append("] '" + l.text + "'\n"); else sb.Append("]\n");
        foreach (Transform ch in tr) Dump(ch, path + "/" + ch.name, sb);
    }
}
