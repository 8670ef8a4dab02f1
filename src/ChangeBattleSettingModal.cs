/*
 * Modal with seven checkboxes and labels: OnShow sets each box from defaultValue and a click
 * relabels every entry. Yes sends the seven states to /guilds/set_shifts, with touch disabled
 * until the reply; both Yes and No zoom the modal out.
 */
using UnityEngine;
using System.Collections.Generic;

// 団員　団体バトルに参加する曜日・時間を変更 モーダル
public class ChangeBattleSettingModal : MonoBehaviour
{
	public  UserPage		userPage;
	public  System.Action	callback;
	[SerializeField] private UICheckbox[]	checkboxes;
	[SerializeField] private UILabel[]		labels;

	/// <summary>
	/// Every loop here runs over indices 0–6, so checkboxes and labels need at least seven entries.
	/// </summary>
	public   bool [] defaultValue = new bool[7];

	public void OnShow()
	{
		for (int i = 0; i < 7; i++) {
			checkboxes[i].isChecked = defaultValue[i];
		}
	}

	private void ButtonClick()
	{
		for (int i = 0; i < 7; i++) {
			labels[i].text = !checkboxes[i].isChecked ? Localization.instance.Get("C_CHANGEBATTLESETTINGMODAL_STATE_UN_ENTRY") : Localization.instance.Get("C_CHANGEBATTLESETTINGMODAL_STATE_ENTRY") ;
		}
	}

	private void YesClicked()
	{
		// タッチを無効化
		Common.instance.TouchDisable();

		Dictionary<string, string> param = new Dictionary<string, string>();
		for (int i = 0; i < 7; i++) {
			// Keys are "0" to "6" and values are bool.ToString(), that is "True" or "False".
			param[i.ToString()] = checkboxes[i].isChecked.ToString();
		}

		JSONRequester.SendToServer(Setting.getBaseURL() + "/guilds/set_shifts", param, (_jsonReturnedFinished) => {
			Common.instance.TouchEnable();
			Common.instance.ResponseFilter(_jsonReturnedFinished, false);
		}, true);

		// The zoom-out starts at once, without waiting for the server reply.
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo);
	}

	private void NoClicked()
	{
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo);
	}
}
