using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NotificationTests
{
    const int MaxApRecoveryTime = 2000000000; // user.max_ap_recovery_time in the preset data

    // What the Java NotificationUtils stand-in logged while booting to Home.
    static string[] NotificationCalls(Action boot)
    {
        return Harness.Output(boot).Split('\n').Where(l => l.Contains("NotificationUtils.")).ToArray();
    }

    // An earlier launch of the program in its own process (a string's hash differs in each one), on
    // that data folder to the title screen, pointed at the test's server: its NotificationUtils calls.
    static string[] PreviousLaunch(string data)
    {
        Harness.PointAt("http://localhost:" + Harness.Server.Port);
        var dir = Harness.NewDataFolder();
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        foreach (var file in Directory.GetFiles(Resources.root, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(dir, "Resources", Path.GetRelativePath(Resources.root, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        foreach (var arg in new[] { Path.Combine(dir, "Game.dll"), "--data", data, "wait 5", "quit" }) start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Split('\n').Where(l => l.Contains("NotificationUtils.")).ToArray();
    }

    [Fact]
    public void TheSettingCancelsTheApFullAlarmThatThePreviousLaunchRegistered()
    {
        // The first launch schedules the alarm for when AP is full (the only local alarm in the data).
        var data = Harness.NewDataFolder();
        var registered = Regex.Match(PreviousLaunch(data).Single(l => l.Contains(".register(")), @", (\d+), (-?\d+)\) \(static\)");
        Assert.InRange(int.Parse(registered.Groups[1].Value), MaxApRecoveryTime - 5, MaxApRecoveryTime + 5);

        // Started again on the same device, the player turns the AP notification off in the Menu's settings.
        var common = Harness.Home(data);
        var menu = Harness.OpenMenu(common);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton");
        var apCheckbox = menu.settingParts.GetComponentsInChildren<UICheckbox>().First(c => c.onStateChange == MenuSettingPopup.ApNotificationToggle);
        Assert.True(apCheckbox.isChecked);
        // The checkbox's click toggles it.
        var calls = NotificationCalls(() => apCheckbox.SendMessage("OnClick"));
        Assert.Contains(calls, l => l.Contains(".cancel(" + registered.Groups[2].Value + ")"));
        Assert.False(UserInfo.Instance.ApNotification);
    }

    [Fact]
    public void WithTheApSettingOffNoApFullNotificationIsScheduled()
    {
        var data = Harness.NewDataFolder();
        Application.persistentDataPath = data;
        PlayerPrefs.SetString("apNotificationFlag", "0");
        PlayerPrefs.Save();
        var calls = NotificationCalls(() => Harness.Home(data));
        Assert.DoesNotContain(calls, l => l.Contains(".register("));

        calls = NotificationCalls(() => Harness.Home());
        Assert.Contains(calls, l => l.Contains(".register("));
    }
}
