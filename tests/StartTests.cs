/*
 * Boots the game from nothing and checks three things: the title screen on a new device, the
 * communication error when no server answers, and that a stored UUID is dropped when its stored
 * hash does not match.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewDeviceBootsToTheTitleScreen()
    {
        var common = Harness.Boot();
        Assert.True(common.IsPrepared());
        Assert.Same(common.top, common.currentPage);
        Assert.Equal("ver.100", common.top.versionLabel.text);
        Assert.True(Harness.Until(() => common.top.touchCollider.activeInHierarchy));
        Assert.Equal("2/2", common.top.restLabel.text);
        // After the boot, a new device has a non-empty UUID stored.
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("UUID")));
    }

    [Fact]
    public void WithoutServerTheCommunicationErrorModalShows()
    {
        // Nothing listens on the port FreePort returns, so the first request fails.
        var common = Harness.Boot(baseUrl: "http://localhost:" + GameServer.Server.FreePort());
        Assert.True(Harness.Until(() => common.modal.gameObject.activeInHierarchy));
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"), Harness.Screen);
        Assert.False(common.IsPrepared());
    }

    [Fact]
    public void AStoredUuidWithAWrongHashIsNotUsed()
    {
        var data = Harness.NewDataFolder();
        // Storage is pointed at the fresh folder before the prefs are written and saved, and the
        // boot is given that same folder.
        Application.persistentDataPath = data;
        PlayerPrefs.SetString("UUID", "copied-uuid");
        PlayerPrefs.SetString("UUID_H", "not-its-hash");
        PlayerPrefs.Save();

        Harness.Boot(data: data);
        Assert.True(UserInfo.Instance.IsUUIDBlank());
    }
}
