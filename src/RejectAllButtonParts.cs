/*
 * Shows the guild's reject-all button to members whose role is above User when subscriptions are
 * pending. OnPrepare reads the role id from the cached "guild_role", and OnShow checks it together
 * with the cached "guild_subscriptions" list. OnClick opens a yes/no modal with the
 * "/guilds/reject_all_subscription" path and a response handler.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 「まとめて却下」ボタン
/// </summary>
public class RejectAllButtonParts : PagePartsBase
{
	// =================================================================================
	// data member
	// =================================================================================

	public UIImageButton rejectButton = null;

	/// <summary>
	/// Defaults to User until OnPrepare runs, so the button stays hidden if the role is never read.
	/// </summary>
	public GuildTop.Role role = GuildTop.Role.User;

	// =================================================================================
	// event handler
	// =================================================================================

	public override IEnumerator OnPrepare()
	{
		role = (GuildTop.Role)Common.instance.cache.Get("guild_role").i("id");
		yield break;
	}

	public override IEnumerator OnShow()
	{
		// 権限により表示・非表示を切替える
		if (role != GuildTop.Role.User &&
		    Common.instance.cache.Get("guild_subscriptions").docList.Count > 0)
		{
			// This only activates the button; it is never hidden here.
			rejectButton.gameObject.SetActive(true);
		}
		yield break;
	}
	
	void OnClick()
	{
		// 「却下ボタン」を押したら確認ダイアログ表示
		Common.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"), 
			Localization.instance.Get("C_GUILDMEMBER_REJECT_ALL_CONFIRM"), 
			"/guilds/reject_all_subscription", 
			delegate(JSONObject json) {
				// The server response goes through the common filter.
				Common.instance.ResponseFilter(json);
			});
	}
}
