/*
 * Handles taps and long presses on guild deck slot rows. A tap opens the GuildMonsters page in
 * select mode, passing the slot's current monster id when the slot is filled. The page's one-shot
 * "select" callback sends either a remove or a set request, then closes the page. A long press on
 * a filled slot asks for confirmation before removing that monster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildDeckButtonsListComponent : ButtonsListComponentBase
{
	public override bool RowClick (ListRowBase _row)
	{
		string url;
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-1");
		// An empty document means an empty slot, so no select_id is passed and no monster is
		// exempt from the duplicate filter.
		string s = (_row.document.Count <= 0) ? string.Empty : "&select_id=" + _row.document.s("id");
		PageMessage pageMessage = new PageMessage ("name=GuildMonsters&method=Stack&mode=select_guild_monster&count=1" + s);
		PageBase page = this.list.common.ShowPage(pageMessage);
		if (page != null) {
			bool _selected = false;
			page.SetCallback("select", _object => {
				// The callback acts only on its first call, so the request cannot be sent twice.
				if (_selected) return;
				_selected = true;
				ListRowBase row = (ListRowBase)_object;
				// A RemoveDeckListRow clears the slot by the slot's own uuid; any other row is
				// placed into the slot's party_index by its own uuid.
				if (row is RemoveDeckListRow) {
					url = Setting.getBaseURL() + string.Format("/guilds/remove_from_deck?uuid={0}", _row.document.s("uuid"));
				} else {
					url = Setting.getBaseURL() + string.Format("/guilds/set_deck?party_index={0}&uuid={1}", _row.vals ["party_index"], row.document.s("uuid"));
				}
				// Touch stays disabled until the response arrives; the response is filtered before
				// the selection page closes.
				SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
				JSONRequester.GetFromServer(url, _json => {
					SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
					list.common.ResponseFilter(_json, false, true);
					list.common.CurrentPageCloseAndBack();
				});
			});
		}
		// Returning false marks the tap as handled so it does not propagate.
		return false;
	}
	public override bool RowLongPress (ListRowBase _row)
	{
		if (_row.document.Count <= 0) return false;
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2");
		Modal modal = this.list.common.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"));
		modal.SetBody(string.Format(Localization.instance.Get("C_GUILDDECKBUTONSLISTCOMPONENT_INFO_REMOVE_FROM_GUILD_DECK_CONF"), _row.document.s("name")));
		string url = string.Format("/guilds/remove_from_deck?uuid={0}", _row.document.s("uuid"));
		modal.SetCallback(url);
		modal.ShowYesNoModal();
		return false;
	}
}
