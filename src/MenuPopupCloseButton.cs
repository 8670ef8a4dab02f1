/*
 * Resumes the quest and hides its menu; an unassigned popup is looked up on the parent on first
 * use.
 */
using UnityEngine;

public class MenuPopupCloseButton : MonoBehaviour {
  public MenuPopup menuPopup;

  public Quest quest {
    get {
      if (menuPopup == null)
        menuPopup = transform.parent.GetComponent<MenuPopup>();
      return menuPopup.quest;
    }
  }

  void OnClick() {
    quest.ResumeByUser();
    quest.menuPopup.Hide();
  }
}
