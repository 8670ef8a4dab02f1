/*
 * Exercises the footer Menu page: the rows of its settings panel, the tap-effect toggle, and
 * navigation to the item list. It then checks the BGM volume slider and that its value persists
 * when the game is relaunched on the same data folder. Settings rows sit under settingParts/panel
 * with four-digit row names. Sliders are moved with Host.Execute's "slide path value" command.
 */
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
        Assert.Contains("header/titleRightLabel: Menu", Harness.Screen);

        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingButton");
        // The condition never holds, so the settings panel gets half a second to build its rows
        // before the screen is read.
        Harness.Until(() => false, 0.5f);
        Assert.Contains("settingParts/TitleLabel: " + Localization.instance.Get("MENU_TITLE_VARIOUS_SETTING"), Harness.Screen);
        Assert.Contains(Localization.instance.Get("MENU_TITLE_NOTIFICATION_SETTING"), Harness.Screen);
        // Each row shows its title; tapping the tap-effect row's checkbox turns the effect off.
        var panel = "Common/pageBaseTr/" + menu.name + "/settingParts/panel/";
        Assert.Contains(panel + "0302/Title: " + Localization.instance.Get("MENU_LABEL_OFF_TAP_EFFECT"), Harness.Screen);
        Assert.True(UserInfo.Instance.TapEffect);
        // A tap on the row itself flips the flag that UserInfo.Instance exposes: it is true before
        // the tap and false after.
        Harness.Tap(panel + "0302/");
        Assert.False(UserInfo.Instance.TapEffect);
        Harness.Tap("Common/pageBaseTr/" + menu.name + "/settingParts", "Hide");

        Harness.Tap("Common/pageBaseTr/" + menu.name, "ItemClick");
        Assert.True(Harness.Until(() => common.currentPage.type == "UserItemsV2" && common.currentPage.IsShown()));
        Assert.Contains("header/titleRightLabel: Items", Harness.Screen);
    }

    [Fact]
    public void BgmSliderAtZeroStopsTheBgmAndStaysAfterRestart()
    {
        var data = Harness.NewDataFolder();
        var common = Harness.Home(data);
        // The playing BGM source is captured here so that the slide to 0 can be checked against
        // that very source.
        Assert.True(Harness.Until(() => common.audioManager.currentBgm != null && common.audioManager.currentBgm.isPlaying));
        var bgm = common.audioManager.currentBgm;
        Harness.OpenMenu(common);
        Harness.Tap(Harness.Page(common) + "/settingButton");
        // The sound section's first row is the BGM volume; the player drags its slider to the left.
        var slider = Harness.Page(common) + "/settingParts/panel/0100/Slider";
        Host.Execute("slide " + slider + " 0");
        Assert.False(bgm.isPlaying);

        // Relaunching on the same folder must bring the slider back at 0 and leave every
        // AudioSource on the audio manager silent.
        common = Harness.Home(data);
        Harness.OpenMenu(common);
        Harness.Tap(Harness.Page(common) + "/settingButton");
        slider = Harness.Page(common) + "/settingParts/panel/0100/Slider";
        Assert.Equal(0f, Host.Find(slider).GetComponent<UISlider>().sliderValue);
        Assert.DoesNotContain(common.audioManager.GetComponents<AudioSource>(), source => source.isPlaying);
        // Raising the slider to 0.5 restarts playback, and the value is applied unchanged as the
        // source's volume.
        Host.Execute("slide " + slider + " 0.5");
        Assert.True(common.audioManager.currentBgm.isPlaying);
        Assert.Equal(0.5f, common.audioManager.currentBgm.volume);
    }
}
