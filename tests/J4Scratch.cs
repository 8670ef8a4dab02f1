// Scratch exploration for j4 (removed before the report).
using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class J4Scratch
{
    readonly ITestOutputHelper o;
    public J4Scratch(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        var common = Harness.Boot(registered: true);
        Harness.Until(() => common.top.touchCollider.activeInHierarchy);
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        Harness.Until(() => common.currentPage != null && common.currentPage.type == "Home" && common.currentPage.IsShown(), 15);
        o.WriteLine("home shown=" + common.currentPage.IsShown() + " loading=" + common.isLoading);
        foreach (var step in (Environment.GetEnvironmentVariable("J4_STEPS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var w = step.Split(' ', 3);
            if (w[0] == "page") common.ShowPage(w[1]);
            else if (w[0] == "tap") Host.Tap(w[1], w.Length > 2 ? w[2] : "OnClick");
            else if (w[0] == "wait") PlayerLoop.Run(float.Parse(w[1]));
            else if (w[0] == "screen") o.WriteLine(Harness.Screen);
            else if (w[0] == "info") o.WriteLine("page=" + common.currentPage?.name + " loading=" + common.isLoading + " modal=" + common.modal.gameObject.activeInHierarchy);
        }
    }
}
