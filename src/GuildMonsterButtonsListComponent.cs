/*
 * Drives the GuildMonsters list in select or view mode, with the mode taken from the page message.
 * On load it records the uuids and ids of monsters in the five cached guild_deck slots. In select
 * mode, a row whose monster id is already in the deck under another uuid is overlaid and cannot be
 * picked, unless its id matches select_id (the monster being replaced). A pick is passed to the
 * page's "select" callback. When the page is opened from GuildDefenceDecks with a select_id, a
 * remove row is added after loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildMonsterButtonsListComponent : ButtonsListComponentBase
{
	string selecteId;
	public List<string> uuids = new List<string>();
	public List<string> ids = new List<string>();
	public Queue<ListRowBase> selectedRows = new Queue<ListRowBase>();
	public UIImageButton decidedButton;

	public override void OnLoadOption ()
	{
		if( this.list.page.pageMessage.data.ContainsKey("mode") ) {
			this.mode = this.list.page.pageMessage.data["mode"];
		} else {
			this.mode = "select_guild_monster";
		}

		// Empty when no select_id was passed, so no deck monster is exempt from the duplicate
		// filter.
		this.selecteId = !this.list.page.pageMessage.data.ContainsKey("select_id") ? string.Empty : this.list.page.pageMessage.data["select_id"];

		this.OnModeChanged ();

		Document _doc = SingletonAppMonoBehaviour<Common>.instance.cache.Get ("guild_deck");
		// Slots are keyed "0" to "4"; empty slots give empty strings, which are skipped.
		for (int i = 0; i < 5; i++) {
			Document _tmp = _doc.doc (i.ToString ());
			string _uuid = _tmp.s ("uuid");
			if (_uuid != string.Empty)
				uuids.Add (_uuid);
			string _id = _tmp.s ("id");
			if (_id != string.Empty)
				ids.Add (_id);
		}
	}

	// Called when mode changed
	public override void OnModeChanged ()
	{
		switch (this.mode) {
		case "select_guild_monster":
			this.SetButtonState(this.decidedButton, false, false);
			this.list.common.footer.UpdateDescription(Localization.instance.Get("GUILDMONSTER_LABEL_SELECT_MONSTER_INFO"));
			break;
		case "view_guild_monster":
			this.SetButtonState(this.decidedButton, false, false);
			this.list.common.footer.UpdateDescription(Localization.instance.Get("GUILDMONSTER_LABEL_VIEW_MONSTER_INFO"));
			break;
		}
	}

	/// <summary>
	/// A duplicate is another copy of a deck monster. With a deck entry of id 12 and uuid a, a row
	/// with id 12 and uuid b is a duplicate, but the row with uuid a is not.
	/// </summary>
	public bool IsSameMonsterId(Document _doc)
	{
		// has same monster id with other?
		return this.ids.Contains(_doc.s("id")) && !uuids.Contains(_doc.s("uuid"));
	}

	public override void AfterLoadListRows ()
	{
		if (this.list.page.parentPage != null && this.list.page.parentPage.type == "GuildDefenceDecks" && this.list.page.pageMessage.data.ContainsKey("select_id")) {
			this.CreateRemoveDeckListRow();
		}
	}
	
	public override void AfterLoadListRow (ListRowBase _row)
	{
		if (_row.document == null) return;

		// Listrow Filters
		switch (this.mode)
		{
		case "select_guild_monster":
			// Duplicates are greyed with overlay condition 1; the cast assumes rows in this mode
			// are MonsterListRow.
			if (this.IsSameMonsterId(_row.document) && _row.document.s("id") != this.selecteId) {
				((MonsterListRow)_row).UpdateOverlayCondition(this.mode, 1);
			}
			break;
		case "view_guild_monster":
			break;
		}
	}

	public override bool RowClick (ListRowBase _row)
	{
		// Row Click Actions
		switch (this.mode)
		{
		case "select_guild_monster":
			// The same test as the overlay blocks the pick. Rows without a document skip the test
			// and go straight to the callback.
			if (_row.document != null && this.IsSameMonsterId(_row.document) && _row.document.s("id") != this.selecteId) {
				return false;
			}
			this.list.page.ExecCallback("select", _row);
			this.list.common.audioManager.PlaySE("sound/S-2");
			break;
		case "view_guild_monster":
			// In view mode, empty rows do nothing; other rows open the detail page.
			if (_row.document.Count <= 0) return false;
			this.ShowDetailPage(_row);
			break;
		}
		return false;
	}

	public override bool RowLongPress (ListRowBase _row)
	{
		// Row long press actions
		switch (this.mode)
		{
		case "select_guild_monster":
			if (_row.document == null || _row.document.Count <= 0) return false;
			this.ShowDetailPage(_row);
			break;
		case "view_guild_monster":
			break;
		}
		return false;
	}

	void ShowDetailPage(ListRowBase _row)
	{
		list.common.audioManager.PlaySE("sound/S-1");
		// Opens the monster detail as a stacked, info-only page keyed by guild_monsters and the
		// row's uuid.
		PageMessage message = new PageMessage(
			"name=GuildMonsterDetail&base=Common/Pages/UserMonsterDetail&method=Stack&key=guild_monsters&onlyInfo=true&uuid="
			+ _row.document.s("uuid"));
		list.common.ShowPage(message);
	}
}
