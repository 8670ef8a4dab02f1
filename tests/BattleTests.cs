// Scratch exploration for j6 (replaced before the report).
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
    readonly ITestOutputHelper o;
    public BattleTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void J6Explore()
    {
        var steps = Environment.GetEnvironmentVariable("J6_STEPS");
        if (steps == null) return;
        var log = new System.IO.StreamWriter("/tmp/j6/log.txt") { AutoFlush = true };
        var stdout = Console.Out; var stderr = Console.Error;
        Console.SetOut(log); Console.SetError(log);
        try
        {
            var common = Harness.Home();
            Console.WriteLine("J6 home shown=" + common.currentPage.IsShown() + " loading=" + common.isLoading);
            foreach (var step in steps.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var w = step.Trim().Split(' ', 3);
                Console.WriteLine("J6 STEP " + step);
                if (w[0] == "page") common.ShowPage(w[1]);
                else if (w[0] == "tap") Host.Tap(w[1], w.Length > 2 ? w[2] : "OnClick");
                else if (w[0] == "wait") PlayerLoop.Run(float.Parse(w[1]));
                else if (w[0] == "screen") Console.WriteLine(Harness.Screen);
                else if (w[0] == "info")
                {
                    var q = common.currentPage as Quest;
                    Console.WriteLine("J6 page=" + common.currentPage?.name + " loading=" + common.isLoading + " modal=" + common.modal.gameObject.activeInHierarchy);
                    if (q != null) foreach (var pn in q.unitControllerPanel) { var pp = pn.transform; var full = pp.name; while (pp.parent != null) { pp = pp.parent; full = pp.name + "/" + full; } Console.WriteLine("J6 panel " + full + " active=" + pn.gameObject.activeInHierarchy + " usable=" + pn.isUsable + " title=" + pn.titleLabel.text + " unit=" + (pn.unit != null)); }
                    if (q != null) Console.WriteLine("J6 quest state=" + q.state + " user=" + q.userPlayState + " wave=" + (int)q.currentWaveId + " units=" + q.units?.Count + " monsters=" + q.monsters?.Count + " power=" + q.powerupButton.power + " rest=" + q.restMonster.count + " curtain=" + q.swfQuestCurtain?.loaded + " cutin=" + q.swfQuestCutin?.loaded + " mc=" + (q.mainCharacter != null));
                }
            }
        }
        finally { Console.SetOut(stdout); Console.SetError(stderr); log.Flush(); log.Close(); }
    }
}
