using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FooterMenuOpensTheSettingsAndTheListPages()
    {
        var common = Harness.Home();
        var menu = Harness.OpenMenu(common);
        Assert.Contains("header/titleRightLabel: MENU", Harness.Screen);

        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton", "ShowSetting");
        Harness.Until(() => false, 0.5f);
        Assert.Contains("settingParts/TitleLabel: " + Localization.instance.Get("MENU_TITLE_VARIOUS_SETTING"), Harness.Screen);
        Assert.Contains(Localization.instance.Get("MENU_TITLE_NOTIFICATION_SETTING"), Harness.Screen);
        // Each row shows its title; tapping the tap-effect row's checkbox turns the effect off.
        var panel = "Common/pageBaseTr/" + menu.name + "/settingParts/panel/";
        Assert.Contains(panel + "0302/Title: " + Localization.instance.Get("MENU_LABEL_OFF_TAP_EFFECT"), Harness.Screen);
        Assert.True(UserInfo.Instance.TapEffect);
        Harness.Tap(panel + "0302/");
        Assert.False(UserInfo.Instance.TapEffect);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingParts", "Hide");

        Harness.Tap("Common/pageBaseTr/" + menu.name, "ItemClick");
        Assert.True(Harness.Until(() => common.currentPage.type == "UserItemsV2" && common.currentPage.IsShown()));
        Assert.Contains("header/titleRightLabel: MENU_ITEM", Harness.Screen);
    }

    [Fact]
    public void BgmVolumeZeroStopsTheBgmAndStaysAfterRestart()
    {
        var data = Harness.NewDataFolder();
        var common = Harness.Home(data);
        Assert.True(common.audioManager.isPlayBGM);
        var menu = Harness.OpenMenu(common);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton", "ShowSetting");
        // The first slider of the sound section is the BGM volume; the player drags it to the left.
        var bgmSlider = menu.settingParts.GetComponentsInChildren<UISlider>().First();
        bgmSlider.sliderValue = 0f;
        Assert.False(common.audioManager.isPlayBGM);
        Assert.Equal(0f, common.audioManager.currentBgm == null ? 0f : common.audioManager.currentBgm.volume);

        common = Harness.Home(data);
        Assert.Equal(0f, UserInfo.Instance.BGMVolume);
        Assert.False(common.audioManager.isPlayBGM);
        Assert.Null(common.audioManager.currentBgm);
        menu = Harness.OpenMenu(common);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton", "ShowSetting");
        Assert.Equal(0f, menu.settingParts.GetComponentsInChildren<UISlider>().First().sliderValue);
    }
}
