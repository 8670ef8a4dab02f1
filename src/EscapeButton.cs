/*
 * Clicking asks, in a yes/no modal built from localized text, whether to leave the quest. On yes
 * it hides the menu popup and calls Escape on the quest, which it finds through a lazily fetched
 * parent MenuPopup.
 */
using UnityEngine;

public class EscapeButton : MonoBehaviour
{
	private void OnClick()
	{
		Modal _modal = Common.instance.modal;
		_modal.Init(Localization.instance.Get("C_ESCAPEBUTTON_TITLE_ESCAPE"), false);
		string _message = Localization.instance.Get("C_ESCAPEBUTTON_INFO_ESCAPE_CONF");
		_message += Localization.instance.Get("C_ESCAPEBUTTON_INFO_ESCAPE_CONF_2");
        _message += Localization.instance.Get("C_ESCAPEBUTTON_INFO_ESCAPE_CONF_3");
		_modal.SetBody(_message);
		_modal.SetCallback(delegate
		{
			// The quest is read before Hide runs, because the property reaches it through
			// menuPopup.
			Quest _quest = quest;
			menuPopup.Hide();
			_quest.Escape();
		});
		_modal.ShowYesNoModal();
	}

	public MenuPopup menuPopup;

	public Quest quest
	{
		get
		{
			if (menuPopup == null)
			{
				menuPopup = transform.parent.GetComponent<MenuPopup>();
			}
			return menuPopup.quest;
		}
	}
}
