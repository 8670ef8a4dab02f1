using System.IO;
using UnityEngine;
using Xunit;

public class UnitTests
{
    static GameServer.Server scratchServer;

    [Fact]
    public void Scratch()
    {
        if (!File.Exists("/tmp/j5/cmds.txt")) return;
        var log = new StreamWriter("/tmp/j5/log.txt") { AutoFlush = true };
        System.Console.SetOut(log);
        var outp = new System.Text.StringBuilder();
        if (scratchServer == null) scratchServer = new GameServer.Server(GameServer.Server.FreePort(), "/work/main/stubs/GameServer/data").Start();
        scratchServer.Registered = true;
        var common = Harness.Boot(registered: true, baseUrl: "http://localhost:" + scratchServer.Port);
        scratchServer.Registered = true;
        Harness.Until(() => common.top.touchCollider.activeInHierarchy);
        Harness.Tap("Common/top/touchCollider", "GameStartClick");
        Harness.Until(() => common.currentPage != null && common.currentPage.type == "Home");
        Harness.Until(() => false, 2);
        foreach (var line in File.ReadAllLines("/tmp/j5/cmds.txt"))
        {
            var w = line.Split(' ', 2);
            log.WriteLine("### " + line);
            outp.AppendLine("### " + line);
            switch (w[0])
            {
                case "page": common.isLoading = false; common.ShowPage(w[1]); Harness.Until(() => false, 3); break;
                case "tap": var a = w[1].Split(' '); Host.Tap(a[0], a.Length > 1 ? a[1] : "OnClick"); PlayerLoop.Frame(); break;
                case "row": var r = Host.Find(w[1]).GetComponent<ListRowBase>(); r.RowAction("RowClick"); PlayerLoop.Frame(); break;
                case "long": Host.Find(w[1]).GetComponent<ListRowBase>().RowAction("RowLongPress"); PlayerLoop.Frame(); break;
                case "wait": Harness.Until(() => false, float.Parse(w[1])); break;
                case "status":
                    var pg = common.currentPage; outp.AppendLine("page " + pg.name + " " + pg.status + " req=" + pg.requireDataLoaded);
                    foreach (var pp in pg.pagePartsList) outp.AppendLine("  part " + pp.name + " " + pp.status + " " + pp.GetType().Name);
                    break;
                case "screen": outp.Append(Harness.Screen); break;
                case "tree":
                    foreach (var t in Object.FindObjectsOfType<Transform>()) if (t.parent == null) Dump(t, t.name, outp);
                    break;
            }
        }
        File.WriteAllText("/tmp/j5/out.txt", outp.ToString());
    }

    static void Dump(Transform tr, string path, System.Text.StringBuilder sb)
    {
        if (!tr.gameObject.activeInHierarchy) return;
        sb.Append("+ ").Append(path).Append("  [");
        foreach (var c in tr.GetComponents<Component>()) if (!(c is Transform)) sb.Append(c.GetType().Name).Append(' ');
        var l = tr.GetComponent<UILabel>(); if (l != null) sb.Append("] '" + l.text + "'\n"); else sb.Append("]\n");
        foreach (Transform ch in tr) Dump(ch, path + "/" + ch.name, sb);
    }
}
