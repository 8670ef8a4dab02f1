using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NotificationTests
{
    const int MaxApRecoveryTime = 2000000000; // user.max_ap_recovery_time in the preset data
    static readonly string ApKey = "ap_update".GetHashCode().ToString();

    // What the Java NotificationUtils stand-in logged while booting to Home.
    static string[] NotificationCalls(Action boot)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { boot(); }
        finally { Console.SetOut(output); }
        return log.ToString().Split('\n').Where(l => l.Contains("NotificationUtils.")).ToArray();
    }

    [Fact]
    public void ApFullNotificationIsScheduledAndTheSettingCancelsIt()
    {
        Common common = null;
        var calls = NotificationCalls(() => common = Harness.Home());
        var register = calls.Single(l => l.Contains(".register(") && l.Contains(ApKey + ")"));
        var epoch = int.Parse(Regex.Match(register, @", (\d+), ").Groups[1].Value);
        Assert.InRange(epoch, MaxApRecoveryTime - 5, MaxApRecoveryTime + 5);

        // The player turns the AP notification off in the Menu's settings.
        var menu = Harness.OpenMenu(common);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton", "ShowSetting");
        var apCheckbox = menu.settingParts.GetComponentsInChildren<UICheckbox>().First(c => c.onStateChange == MenuSettingPopup.ApNotificationToggle);
        Assert.True(apCheckbox.isChecked);
        // The checkbox's click toggles it.
        calls = NotificationCalls(() => apCheckbox.SendMessage("OnClick"));
        Assert.Contains(calls, l => l.Contains(".cancel(" + ApKey + ")"));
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
        Assert.DoesNotContain(calls, l => l.Contains(".register(") && l.Contains(ApKey + ")"));

        calls = NotificationCalls(() => Harness.Home());
        Assert.Contains(calls, l => l.Contains(".register(") && l.Contains(ApKey + ")"));
    }
}
