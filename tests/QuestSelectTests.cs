using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestSelectTests
{
    readonly ITestOutputHelper output;
    public QuestSelectTests(ITestOutputHelper output) { this.output = output; }

    static void Tree(Transform tr, string path, StringBuilder sb, int depth)
    {
        var comps = string.Join(",", tr.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
        sb.AppendLine((tr.gameObject.activeInHierarchy ? "+ " : "- ") + path + " [" + comps + "]");
        if (depth > 0) foreach (Transform c in tr) Tree(c, path + "/" + c.name, sb, depth - 1);
    }

    [Fact]
    public void Explore()
    {
        var log = new System.IO.StreamWriter("/tmp/j3/log.txt") { AutoFlush = true };
        Console.SetOut(log);
        var common = Harness.Boot(registered: true);
        Harness.Until(() => common.top.touchCollider.activeInHierarchy);
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        Harness.Until(() => common.currentPage != null && common.currentPage.type == "Home" && common.currentPage.IsShown(), 15);
        Harness.Until(() => !common.isLoading, 10);
        common.ShowPage(System.IO.File.ReadAllText("/tmp/j3/msg.txt").Trim());
        Harness.Until(() => false, float.Parse(System.IO.File.ReadAllText("/tmp/j3/wait.txt").Trim()));
        var sb = new StringBuilder();
        sb.AppendLine(Harness.Screen);
        var p = common.currentPage.transform; var full = p.name; while (p.parent != null) { p = p.parent; full = p.name + "/" + full; }
        sb.AppendLine(full);
        Tree(common.currentPage.transform, common.currentPage.name, sb, 4);
        System.IO.File.WriteAllText("/tmp/j3/out.txt", sb.ToString()); log.Flush(); Console.SetOut(new System.IO.StreamWriter(Console.OpenStandardOutput()));
    }
}
