/*
 * Opens the menu and pauses the quest, but only during live user play with no modal showing.
 */
using UnityEngine;

public class MenuPopupButton : MonoBehaviour {
  public Quest quest;

  void OnClick() {
    if (! quest.IsPlaying()) return;
    if (! quest.IsUserPlayPlaying()) return;
    if (quest.isShowingModal) return;

    quest.PauseByUser();
    quest.menuPopup.Show();
  }
}
