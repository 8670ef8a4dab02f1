/*
 * A guild member row that shows management buttons based on the viewer's role and the member's
 * role. UpdateContents reads guildId from the cached user and the viewer's role from the cached
 * guild_role, so it must run before any action. Each action sends a yes/no confirmation carrying a
 * guilds endpoint URL built from guildId and the member's id. On success the list reloads and its
 * panels fade in.
 */
using UnityEngine;

public class GuildMemberListRow : ListRowBase
{
	public GameObject ChangeMasterButtonsGO;
	public GameObject ChangeSubMasterButtonsGO;
	public GameObject DropoutButtonsGO;
	public GameObject FireSubMasterButtonsGO;

	public string guildId;

	/// <summary>
	/// Only a Master viewer gets buttons. For a SubMaster member: fire, promote to master and
	/// dropout. For an ordinary member: make sub-master, promote to master and dropout. For a
	/// Master member: none.
	/// </summary>
	private void ButtonsDisplayUpdateByGuildRole(GuildTop.Role _myRole)
	{
		// The member's role comes from the row document, while the viewer's role is passed in.
		GuildTop.Role currentRole = (GuildTop.Role)document.doc("guild_role").i("id");
		GuildTop.Role myRole = _myRole;

		switch (myRole) {
		case GuildTop.Role.Master:
			if (currentRole != GuildTop.Role.Master) {
				if (currentRole == GuildTop.Role.SubMaster) {
					FireSubMasterButtonsGO.SetActive(true);
					ChangeMasterButtonsGO.SetActive(true);
					ChangeSubMasterButtonsGO.SetActive(false);
					DropoutButtonsGO.SetActive(true);
				} else {
					FireSubMasterButtonsGO.SetActive(false);
					ChangeSubMasterButtonsGO.SetActive(true);
					DropoutButtonsGO.SetActive(true);
					ChangeMasterButtonsGO.SetActive(true);
				}
			} else {
				FireSubMasterButtonsGO.SetActive(false);
				ChangeMasterButtonsGO.SetActive(false);
				ChangeSubMasterButtonsGO.SetActive(false);
				DropoutButtonsGO.SetActive(false);
			}
			break;
		default:
			FireSubMasterButtonsGO.SetActive(false);
			ChangeMasterButtonsGO.SetActive(false);
			ChangeSubMasterButtonsGO.SetActive(false);
			DropoutButtonsGO.SetActive(false);
			break;
		}
	}

	public override void UpdateContents()
	{
		base.UpdateContents();

		Document user = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user");
		guildId = user.s("guild_id");

		GuildTop.Role myRole = (GuildTop.Role)SingletonAppMonoBehaviour<Common>.instance.cache.Get("guild_role").i("id");
		ButtonsDisplayUpdateByGuildRole(myRole);
	}

	void ChangeMaster()
	{
		// The target is the member this row shows; the callback reloads rows so the changed roles
		// and buttons are redrawn.
		string url = "/guilds/change_master/?id=" + guildId + "&target_user_id=" + document.s("id");

		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("C_GUILDMEMBERLISTROW_INFO_CHANGE_GUILD_MASTER_CONF"),
			url,
			_json => {
				list.LoadListRows();
				list.ChangeRowsFadeInPanels(1f);
			}
		);
	}

	void ChangeSubMaster()
	{
		// Same flow as ChangeMaster; only the endpoint and message differ.
		string url = "/guilds/change_sub_master/?id=" + guildId	+ "&target_user_id=" + document.s("id");

		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("C_GUILDMEMBERLISTROW_INFO_CHANGE_GUILD_SUB_MASTER_CONF"),
			url,
			_json => {
				list.LoadListRows();
				list.ChangeRowsFadeInPanels(1f);
			}
		);
	}

	void FireSubMaster()
	{
		string url = "/guilds/fire_sub_master/?id=" + guildId
			+ "&target_user_id=" + document.s("id");

		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("C_GUILDMEMBERLISTROW_INFO_RELIEVE_GUILD_SUB_MASTER_CONF"),
			url,
			_json => {
				list.LoadListRows();
				list.ChangeRowsFadeInPanels(1f);
			}
		);
	}

	void Dropout()
	{
		string url = "/guilds/dropout/?id=" + guildId
			+ "&target_user_id=" + document.s("id");

		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("C_GUILDMEMBERLISTROW_INFO_DROPOUT_GUILD_CONF"),
			url,
			_json => {
				list.LoadListRows();
				list.ChangeRowsFadeInPanels(1f);
			}
		);
	}
}
