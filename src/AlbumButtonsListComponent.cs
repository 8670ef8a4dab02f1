/*
 * Runs the album unit list in four modes: index, gallery, wait and back. It switches the mode
 * buttons, narrows the shared multi-filter and marks each row as selectable or blocked with an
 * overlay. A mode button sets mode and reloadFlag and then calls OnModeChanged, which checks every
 * row again; it refreshes the buttons, footer and filter only while the flag is set. In wait and
 * back, RowClick toggles row selection, UpdateRowSelectCondition keeps selectedDocuments in step
 * with the row, and selectedRowsCount enables the decide button. DecidedButton turns
 * selectedDocuments into a confirmation request, and a successful response resets the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AlbumButtonsListComponent : ButtonsListComponentBase
{
	public UIImageButton indexButton;

	public UIImageButton galleryButton;

	public UIImageButton waitButton;

	public UIImageButton backButton;

	public UIImageButton decidedButton;

	public GameObject buttonsGo;

	/// <summary>
	/// Starts true so the first OnModeChanged, called from OnLoadOption, applies the button state
	/// and filter. OnModeChanged then clears it, so later calls only check the rows again until a
	/// mode button sets it once more.
	/// </summary>
	private bool reloadFlag = true;

	/// <summary>
	/// Holds the documents currently marked as selected. It is replaced with an empty list on each
	/// full mode refresh and after a successful decide, and AlbumListRow reads it to restore
	/// selection when rows are reloaded.
	/// </summary>
	public List<Document> selectedDocuments = new List<Document>();

	/// <summary>
	/// Counts the selections made by clicks in wait and back mode, and the decide button is enabled
	/// only while it is positive. UpdateButtonDisplay sets it to 0 only when entering wait or back.
	/// </summary>
	private int selectedRowsCount;

	private MultiFilterAndSorterButtonListComponent multiFilter_;

	/// <summary>
	/// Searches list.components on first use. If several components match, the last one found is
	/// kept; if none match, the field stays null and the search runs again on the next access.
	/// </summary>
	private MultiFilterAndSorterButtonListComponent multiFilter
	{
		get
		{
			if (multiFilter_ == null)
			{
				foreach (ListComponentBase component in list.components)
				{
					if (component is MultiFilterAndSorterButtonListComponent)
					{
						multiFilter_ = (MultiFilterAndSorterButtonListComponent)component;
					}
				}
			}
			return multiFilter_;
		}
	}

	/// <summary>
	/// Runs after a successful decide request: it scrolls the list back to its start and drops the
	/// current selection.
	/// </summary>
	private void Initialize()
	{
		list.ResetPosition();
		selectedDocuments = new List<Document>();
	}

	public override void OnLoadOption()
	{
		// The mode comes from the page message's "mode" entry and defaults to "index". Because
		// reloadFlag is still true at this point, the full mode display is applied.
		if (list.page.pageMessage.data.ContainsKey("mode"))
		{
			mode = list.page.pageMessage.data["mode"];
		}
		else
		{
			mode = "index";
		}
		OnModeChanged();
	}

	public override void OnPrepareReshow()
	{
		// The header's left label shows the visible and total unit counts; it is refreshed when
		// the page is shown again and after the rows load.
		list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
	}

	public override void AfterLoadListRows()
	{
		list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
	}

	public override void AfterLoadListRow(ListRowBase _row)
	{
		OnModeChangeForRow(_row);
	}

	/// <summary>
	/// Activates the buttons object and checks every row on each call; the button, footer and
	/// filter refresh runs only when reloadFlag is set.
	/// </summary>
	public override void OnModeChanged()
	{
		buttonsGo.SetActive(true);
		foreach (ListRowBase row in list.rows)
		{
			OnModeChangeForRow(row);
		}
		if (reloadFlag)
		{
			UpdateButtonDisplay();
		}
		reloadFlag = false;
	}

	/// <summary>
	/// In each mode, that mode's own button stays visible but disabled while the other mode buttons
	/// are enabled. The decide button is visible only in wait and back, where it starts disabled.
	/// The extra filter is cleared in index and requires is_showable in gallery, is_user_unit in
	/// wait and is_waiting in back.
	/// </summary>
	private void UpdateButtonDisplay()
	{
		switch (mode)
		{
		case "index":
			SetButtonState(indexButton, true, false);
			SetButtonState(galleryButton, true, true);
			SetButtonState(waitButton, true, true);
			SetButtonState(backButton, true, true);
			SetButtonState(decidedButton, false, false);
			list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_LIST"));
			selectedDocuments = new List<Document>();
			multiFilter.SetAdditionalFilter(string.Empty, string.Empty);
			break;
		case "gallery":
			SetButtonState(indexButton, true, true);
			SetButtonState(galleryButton, true, false);
			SetButtonState(waitButton, true, true);
			SetButtonState(backButton, true, true);
			SetButtonState(decidedButton, false, false);
			list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_GALLERY"));
			multiFilter.SetAdditionalFilter("is_showable", "true");
			selectedDocuments = new List<Document>();
			break;
		case "wait":
			SetButtonState(indexButton, true, true);
			SetButtonState(galleryButton, true, true);
			SetButtonState(waitButton, true, false);
			SetButtonState(backButton, true, true);
			SetButtonState(decidedButton, true, false);
			selectedRowsCount = 0;
			selectedDocuments = new List<Document>();
			list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_LIST_WAIT"));
			multiFilter.SetAdditionalFilter("is_user_unit", "true");
			break;
		case "back":
			SetButtonState(indexButton, true, true);
			SetButtonState(galleryButton, true, true);
			SetButtonState(waitButton, true, true);
			SetButtonState(backButton, true, false);
			SetButtonState(decidedButton, true, false);
			selectedRowsCount = 0;
			selectedDocuments = new List<Document>();
			list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_LIST_ACCOMPANY"));
			multiFilter.SetAdditionalFilter("is_waiting", "true");
			break;
		}
	}

	/// <summary>
	/// Clears a row's selection and overlay. In wait and back it then puts a blocking overlay on
	/// rows that may not be chosen.
	/// </summary>
	public void OnModeChangeForRow(ListRowBase _row)
	{
		switch (mode)
		{
		case "index":
		case "gallery":
		{
			// ChangeSelectCondition reports whether the state changed; only then does
			// UpdateRowSelectCondition remove the document from selectedDocuments and clear its
			// selection overlay.
			bool changed = _row.ChangeSelectCondition(false);
			if (changed)
			{
				UpdateRowSelectCondition(_row);
			}
			_row.UpdateOverlayCondition(false, string.Empty);
			break;
		}
		case "wait":
		case "back":
		{
			// Wait mode requires is_user_unit and back mode requires is_waiting, the same keys the
			// filter uses for each mode.
			string filterKey = (!(mode == "wait")) ? "is_waiting" : "is_user_unit";
			bool changed = _row.ChangeSelectCondition(false);
			if (changed)
			{
				UpdateRowSelectCondition(_row);
			}
			_row.UpdateOverlayCondition(false, string.Empty);
			// The checks run in this order: leader unit (wait only), helper unit (wait only), a
			// filter key that is not "true", and then a protected unit with an alert. The first
			// match sets its overlay and ends the checks.
			if (mode == "wait" && SingletonAppMonoBehaviour<Common>.instance.user.i("leader_unit_id") == _row.document.i("id"))
			{
				_row.UpdateOverlayCondition(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT_LEADER"));
				break;
			}
			if (mode == "wait" && SingletonAppMonoBehaviour<Common>.instance.user.i("helper_unit_id") == _row.document.i("id"))
			{
				_row.UpdateOverlayCondition(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT_HELPER"));
				break;
			}
			if (_row.document.s(filterKey) != "true")
			{
				_row.UpdateOverlayCondition(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT"));
				break;
			}
			// In wait mode, a row with unit_alert or wait_alert is blocked only when its
			// user_units cache entry is protected. If that entry is missing or unprotected, the
			// overlay cleared earlier stays off.
			if (mode == "wait" && (_row.document.b("unit_alert") || _row.document.b("wait_alert")))
			{
				Document document = SingletonAppMonoBehaviour<Common>.instance.cache.FindByKey("user_units", "id", _row.document.s("id"));
				if (document != null && document.b("protected"))
				{
					_row.UpdateOverlayCondition(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT_DUPLICATE_RANK"));
				}
			}
			else
			{
				_row.UpdateOverlayCondition(false, string.Empty);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Casts the row to UnitListRow, so any other row type throws InvalidCastException. A selected
	/// row gets a 0.8 overlay, using the alert text in wait mode when the unit has an alert. An
	/// unselected row has its overlay cleared at 1.
	/// </summary>
	public void UpdateRowSelectCondition(ListRowBase _row)
	{
		UnitListRow unitListRow = (UnitListRow)(object)_row;
		if (unitListRow.selected)
		{
			if (mode == "wait" && (unitListRow.document.b("wait_alert") || unitListRow.document.b("unit_alert")))
			{
				unitListRow.SetOverlay(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_SELECTED_WAIT_ALERT"), 0.8f);
			}
			else
			{
				unitListRow.SetOverlay(true, Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_SELECTED"), 0.8f);
			}
			selectedDocuments.Add(_row.document);
		}
		else
		{
			unitListRow.SetOverlay(false, string.Empty, 1f);
			selectedDocuments.Remove(_row.document);
		}
		// Repeated Add calls, such as when a reloaded row applies its selection again, would
		// otherwise leave the same document in the list more than once.
		selectedDocuments = selectedDocuments.Distinct().ToList();
	}

	/// <summary>
	/// In any mode except index, a document update runs OnModeChanged again. With reloadFlag
	/// cleared, this only checks the rows again, which also clears their selections.
	/// </summary>
	public override void OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		if (!(mode == "index"))
		{
			OnModeChanged();
		}
	}

	/// <summary>
	/// Always returns false. In index mode it opens the detail page when the row has
	/// album_detail_message; in gallery mode it opens the gallery over the filtered documents,
	/// starting at this row.
	/// </summary>
	public override bool RowClick(ListRowBase _row)
	{
		switch (mode)
		{
		case "index":
			if (_row.document.has("album_detail_message"))
			{
				PageMessage pageMessage = new PageMessage(_row.document.s("album_detail_message"));
				SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage);
				list.common.audioManager.PlaySE("sound/S-1");
			}
			break;
		case "gallery":
			GalleryParts.Show(GalleryParts.TargetType.Unit, base.transform, ((AlbumSelectParts)(object)list).filteredDocuments, _row.document);
			break;
		case "wait":
		{
			// Only owned units that are neither the leader nor the helper can be toggled, which
			// matches the overlay rules in OnModeChangeForRow.
			if (_row.document.s("is_user_unit") == "true" && SingletonAppMonoBehaviour<Common>.instance.user.i("leader_unit_id") != _row.document.i("id") && SingletonAppMonoBehaviour<Common>.instance.user.i("helper_unit_id") != _row.document.i("id"))
			{
				// An owned unit missing from the user_units cache is treated as unprotected.
				Document document = SingletonAppMonoBehaviour<Common>.instance.cache.FindByKey("user_units", "id", _row.document.s("id"));
				// A unit can be toggled unless it is protected in the cache and also has an alert.
				// For example, protected with no unit_alert and no wait_alert can be toggled,
				// while protected with wait_alert cannot.
				if (document == null || !document.b("protected") || (!_row.document.b("unit_alert") && !_row.document.b("wait_alert")))
				{
					bool changed = _row.ChangeSelectCondition(!_row.selected);
					if (changed)
					{
						UpdateRowSelectCondition(_row);
						if (_row.selected)
						{
							selectedRowsCount++;
						}
						else
						{
							selectedRowsCount--;
						}
					}
				}
			}
			// Example: selecting two rows makes the count 2, and deselecting one makes it 1, so
			// the button stays enabled. The sound plays even when the click changed nothing.
			if (0 < selectedRowsCount)
			{
				decidedButton.isEnabled = true;
			}
			else
			{
				decidedButton.isEnabled = false;
			}
			list.common.audioManager.PlaySE("sound/S-3");
			break;
		}
		case "back":
		{
			// Back mode toggles only rows whose is_waiting is "true"; it has no leader or helper
			// check.
			if (_row.document.s("is_waiting") == "true")
			{
				bool changed = _row.ChangeSelectCondition(!_row.selected);
				if (changed)
				{
					UpdateRowSelectCondition(_row);
					if (_row.selected)
					{
						selectedRowsCount++;
					}
					else
					{
						selectedRowsCount--;
					}
				}
			}
			if (0 < selectedRowsCount)
			{
				decidedButton.isEnabled = true;
			}
			else
			{
				decidedButton.isEnabled = false;
			}
			list.common.audioManager.PlaySE("sound/S-3");
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// A long press opens the detail page in every mode except index, and rows whose document has
	/// no entries are skipped. The method always returns false.
	/// </summary>
	public override bool RowLongPress(ListRowBase _row)
	{
		if (mode == "index")
		{
			return false;
		}
		if (_row.document.Count <= 0)
		{
			return false;
		}
		if (_row.document.has("album_detail_message"))
		{
			PageMessage pageMessage = new PageMessage(_row.document.s("album_detail_message"));
			SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage);
		}
		return false;
	}

	private void IndexButton()
	{
		// Setting mode through the base property stores the old value in beforeMode. reloadFlag
		// forces OnModeChanged to refresh the buttons, footer and filter.
		mode = "index";
		reloadFlag = true;
		OnModeChanged();
	}

	private void GalleryButton()
	{
		mode = "gallery";
		reloadFlag = true;
		OnModeChanged();
	}

	private void WaitButton()
	{
		mode = "wait";
		reloadFlag = true;
		OnModeChanged();
	}

	private void BackButton()
	{
		mode = "back";
		reloadFlag = true;
		OnModeChanged();
	}

	/// <summary>
	/// Counts come from the cached document named by the list option "data_key". For example, 10
	/// entries with 3 flagged hide give the format arguments 7 and 10.
	/// </summary>
	private string GetHeaderLeftLabelText()
	{
		Document document = list.common.cache.Get(list.option.s("data_key"));
		int visibleCount = document.docList.Where((Document doc) => !doc.b("hide")).Count();
		int totalCount = document.docList.Count;
		return string.Format(Localization.instance.Get("COMMON_FORMAT_UNIT_NUM"), visibleCount, totalCount);
	}

	private void DecidedButton()
	{
		// Only wait and back can decide. An empty selection shows an error modal with the mode's
		// verify text.
		if (!(mode == "wait") && !(mode == "back"))
		{
			return;
		}
		bool isWait = mode == "wait";
		Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
		if (selectedDocuments.Count <= 0)
		{
			modal.Init("エラー", true);
			if (isWait)
			{
				modal.SetBody(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_LIST_WAIT_VERIFY"));
			}
			else
			{
				modal.SetBody(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_LIST_ACCOMPANY_VERIFY"));
			}
			modal.ShowOkModal();
		}
		else
		{
			string title = string.Empty;
			string body = string.Empty;
			string url;
			if (isWait)
			{
				title = Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_TITLE_UNIT_WAIT_CONF");
				body = string.Format(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_WAIT_CONF"));
				url = "/albums/wait?";
			}
			else
			{
				title = Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_TITLE_UNIT_ACCOMPANY_CONF");
				body = string.Format(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_ACCOMPANY_CONF"));
				url = "/albums/back?";
			}
			modal.Init(title);
			modal.SetBody(body);
			// Example: ids 5 and 9 in wait mode build "/albums/wait?unit_ids[]=5&unit_ids[]=9&".
			foreach (Document selectedDocument in selectedDocuments)
			{
				url = url + "unit_ids[]=" + selectedDocument.s("id") + "&";
			}
			// The selection is non-empty here, so a trailing "&" is always present to remove.
			url = url.Substring(0, url.Length - 1);
			// The callback parses the response, and only a data.status of "success" resets the
			// list and selection; any other response leaves the state unchanged.
			modal.SetCallback(url, delegate(JSONObject _json)
			{
				Document document = new Document(_json);
				if (document.doc("data").s("status") == "success")
				{
					Initialize();
				}
			});
			modal.ShowYesNoModal();
		}
	}
}
