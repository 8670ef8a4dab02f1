/*
 * Drives the take-over flow through the running game by tapping and typing on named scene paths,
 * then checks the account's UUID and the screen dump. TakeOver is the shared step: it waits for
 * the title to take input, opens the form and shows that submit is refused while only the code is
 * filled. The tests rely on the server data accepting ABCD1234 with secret1, refusing WRONG999,
 * and giving the registered account the take-over code ABCD1234. A third test opens a check page
 * by its page message and expects the service-missing branch.
 */
using UnityEngine;
using Xunit;

public class TakeOverTests
{
    // On the title screen the player opens the take-over form and sends a code and a password.
    static void TakeOver(Common common, string code)
    {
        // Waiting for the touch collider keeps the tap from landing before the title accepts
        // input.
        Assert.True(Harness.Until(() => common.top.touchCollider.activeInHierarchy));
        Harness.Tap("Common/top", "TakeoverClick");
        // Send stays disabled until both fields are typed in.
        Host.Execute("type Common/top/takeOver/inputTakeOverCode " + code);
        // Host.Tap reports whether the tap was taken, which is why it is used wherever refusal is
        // the expected outcome.
        Assert.False(Host.Tap("Common/top/takeOver/submitButton"));
        Host.Execute("type Common/top/takeOver/inputUserPassword secret1");
        Harness.Tap("Common/top/takeOver/submitButton");
    }

    [Fact]
    public void TheTakeOverCodeMovesTheAccountToThisDeviceAndReachesHome()
    {
        var common = Harness.Boot(registered: true);
        // The UUID is captured first so the test can prove it changed, not merely that it has some
        // value.
        var before = UserInfo.Instance.UUID;
        TakeOver(common, "ABCD1234");
        Assert.True(Harness.UntilHome(common));
        Assert.NotEqual(before, UserInfo.Instance.UUID);
        // The new UUID must begin with the value the server gives a taken-over device, and the
        // name Player on screen shows the old account's data came along.
        Assert.StartsWith("5f0c7d2e-taken-over-device-0001", UserInfo.Instance.UUID);
        Assert.Contains("tempTr/name: Player", Harness.Screen);
    }

    [Fact]
    public void AWrongCodeKeepsTheAccountAndMismatchedPasswordsAreNotSent()
    {
        var common = Harness.Boot(registered: true);
        var before = UserInfo.Instance.UUID;
        TakeOver(common, "WRONG999");
        // A wrong code must raise the failure modal, leave the UUID untouched and keep the title
        // as the current page.
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: Take-over failed / The code or the password is wrong.")));
        Assert.Equal(before, UserInfo.Instance.UUID);
        Assert.Same(common.top, common.currentPage);

        // Harness.Home gives a fresh Common at Home; from here the test checks the password modal
        // on the player's own page.
        common = Harness.Home();
        var page = (UserPage)Harness.OpenFromMenu(common, "MyUserPageClick", "UserPage");
        var modal = "Common/pageBaseTr/" + page.name + "/passwordModal";
        Harness.Tap("Common/pageBaseTr/" + page.name, "PasswordButtonClick");
        // The modal shows the account's own take-over code, the same ABCD1234 the first test
        // accepts.
        Assert.Contains(modal + "/takeOverCodeLabel: ABCD1234", Harness.Screen);
        Host.Execute("type " + modal + "/input secret1");
        Host.Execute("type " + modal + "/inputConfirm secret2");
        Assert.False(Host.Tap(modal + "/submitButton"));
        // A type command with no text clears the field, so the second refusal covers two empty
        // entries after the mismatched pair.
        Host.Execute("type " + modal + "/input");
        Host.Execute("type " + modal + "/inputConfirm");
        Assert.False(Host.Tap(modal + "/submitButton"));
        // The modal still being active shows neither refusal closed it.
        Assert.True(page.passwordModal.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheAppStateCheckPageOnADeviceWithoutPlayServicesOffersTheLocalUuid()
    {
        var common = Harness.Home();
        // Nothing in the game links to this check page; it opens by its page message.
        common.ShowPage("name=DummyUiForAppState&base=Common/Pages/DummyUiForAppState&method=Stack");
        // All three must hold at once: the page type matches, loading has ended and a modal is up.
        Assert.True(Harness.Until(() => common.currentPage.type == "DummyUiForAppState" && !common.isLoading && common.modal.IsShow()));
        // The connection fails with ServiceMissing, which allows a local UUID instead of an error.
        Assert.Contains("modal: message / can force local uuid.", Harness.Screen);
        // This branch must not ask the app to quit, unlike the store button in the title tests.
        Assert.False(PlayerLoop.QuitRequested);
    }
}
