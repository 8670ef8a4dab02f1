/*
 * Runs a skill list screen from a string mode ("index", "sell", "off", "powerup",
 * "powerup_seed_select", "select"). The mode decides which toolbar buttons show, how each row is
 * decorated, which documents are marked as filtered and what a row tap does. Every mode switch
 * goes through OnModeChanged, which refreshes the buttons and reloads the rows, and each list hook
 * overridden here branches on the current mode. Powerup takes two steps: tapping a base-selectable
 * skill stores its uuid in powerupBaseUuid and moves to seed selection, and a later tap opens the
 * powerup modal with both base and seed. Sell mode keeps a running count of selected rows that
 * enables the decide button, and that button sends the selected uuids in a sell request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Condition = System.Collections.Generic.Dictionary<string, string>;
using SimpleJSON;
using LibTransaction;
using LibNativeUtil;

public class SkillButtonsListComponent : ButtonsListComponentBase
{
		public UIImageButton indexButton;
		public UIImageButton sellButton;
		public UIImageButton offButton;
		public UIImageButton powerupButton;
		public UIImageButton forcePowerupButton;
		public UIImageButton decidedButton;
		public GameObject buttonsGo;

		public SkillPowerupModal skillPowerupModal;

		/// <summary>
		/// Number of selected rows in sell mode. It is recounted from list.rows when sell mode is
		/// entered and changed by one on each toggle in RowClick, and decidedButton.isEnabled
		/// follows whether it is above zero.
		/// </summary>
		private int selectedRowsCount = 0;
		/// <summary>
		/// Uuid of the skill chosen as the powerup base. UpdateButtonDisplay clears it for every
		/// mode except "powerup_seed_select", so it is only non-null during seed selection.
		/// </summary>
		private string powerupBaseUuid = null;

		public override void OnLoadOption ()
		{
				// Takes the starting mode from the page message and falls back to "index" when the
				// page gave none.
				if (list.page.pageMessage.data.ContainsKey ("mode")) {
						this.mode = list.page.pageMessage.data ["mode"];
				} else {
						this.mode = "index";
				}
				this.OnModeChanged ();
		}

		public override void OnPrepareReshow ()
		{
				list.common.header.UpdateLeftLabel (this.GetHeaderLeftLabelText ());
		}

		public override void AfterLoadListRows ()
		{
				list.common.header.UpdateLeftLabel (this.GetHeaderLeftLabelText ());
		}
		public override void AfterLoadListRow (ListRowBase _row)
		{
				OnModeChangeForRow (_row);
		}

		public override void OnModeChanged ()
		{
				// Reactivates the button bar before UpdateButtonDisplay runs, so that "select" can
				// hide it again while every other mode shows it.
				this.buttonsGo.SetActive (true);
				this.UpdateButtonDisplay ();
				list.LoadListRows ();
				list.ChangeRowsFadeInPanels (1.0f, true);
		}
		
		private void UpdateButtonDisplay ()
		{
				switch (this.mode) {
				case "index":
						this.SetButtonState (this.indexButton, true, false);
						this.SetButtonState (this.sellButton, true, true);
						this.SetButtonState (this.offButton, true, true);
						this.SetButtonState (this.powerupButton, true, true);
						this.SetButtonState (this.forcePowerupButton, false, false);
						this.SetButtonState (this.decidedButton, false, false);
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST"), 450, 32);
						break;
				case "sell":
						this.SetButtonState (this.indexButton, true, true);
						this.SetButtonState (this.sellButton, true, false);
						this.SetButtonState (this.offButton, true, true);
						this.SetButtonState (this.powerupButton, true, true);
						this.SetButtonState (this.forcePowerupButton, false, false);
						this.SetButtonState (this.decidedButton, true, false);
						// Counts rows that are still marked selected before the reload, so the
						// decide button's enabled state matches them.
						this.selectedRowsCount = 0;
						foreach (ListRowBase r in list.rows) {
								if (r.selected) {
										selectedRowsCount++;
								}
						}
						decidedButton.isEnabled = 0 < selectedRowsCount;
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST_SELL"), 450, 32);
						break;
				case "off":
						this.SetButtonState (this.indexButton, true, true);
						this.SetButtonState (this.sellButton, true, true);
						this.SetButtonState (this.offButton, true, false);
						this.SetButtonState (this.powerupButton, true, true);
						this.SetButtonState (this.forcePowerupButton, false, false);
						this.SetButtonState (this.decidedButton, false, false);
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST_OFF"), 450, 32);
						break;
				case "powerup":
						this.SetButtonState (this.indexButton, true, true);
						this.SetButtonState (this.sellButton, true, true);
						this.SetButtonState (this.offButton, true, true);
						this.SetButtonState (this.powerupButton, false, false);
						this.SetButtonState (this.forcePowerupButton, true, true);
						this.SetButtonState (this.decidedButton, false, false);
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST_POWERUP"), 700, 32);
						break;
				case "powerup_seed_select":
						this.SetButtonState (this.indexButton, true, true);
						this.SetButtonState (this.sellButton, true, true);
						this.SetButtonState (this.offButton, true, true);
						this.SetButtonState (this.powerupButton, false, false);
						this.SetButtonState (this.forcePowerupButton, true, true);
						this.SetButtonState (this.decidedButton, false, false);
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST_POWERUP_FOR_SELECT_SEED"), 600, 32);
						break;
				case "select":
						this.buttonsGo.SetActive (false);
						this.SetButtonState (this.indexButton, false, false);
						this.SetButtonState (this.sellButton, false, false);
						this.SetButtonState (this.offButton, false, false);
						this.SetButtonState (this.powerupButton, false, false);
						this.SetButtonState (this.forcePowerupButton, false, false);
						this.SetButtonState (this.decidedButton, false, false);
						list.common.footer.UpdateDescription (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SELECT_SKILL"), 450, 32);
						// Select mode sets the list's local x to 0, turns on its collider object
						// and repositions holeCollider at 0.
						Vector3 listPos = list.gameObject.transform.localPosition;
						listPos.x = 0;
						list.gameObject.transform.localPosition = listPos;
						list.colliderGo.SetActive (true);
						holeCollider.Reposition (0);
						break;
				}
				// Leaving seed selection for any other mode drops the chosen base. Returning to
				// "powerup" therefore starts base selection over.
				if (mode != "powerup_seed_select") {
						this.powerupBaseUuid = null;
				}
				// Scrolls back to the top: moving by minus the current y brings the panel to y =
				// 0, so a panel at y = 340 moves by -340. Spring is disabled first so the move
				// isn't animated back.
				if (list.draggablePanel != null) {
						list.draggablePanel.DisableSpring ();
						list.draggablePanel.MoveRelative (new Vector3 (0, -1.0f * list.draggablePanel.gameObject.transform.localPosition.y, 0));
						list.draggablePanel.UpdateScrollbars (true);
				}
		}


		/// <summary>
		/// Decorates one row for the current mode and is called for each loaded row from
		/// AfterLoadListRow. Child transforms are looked up by name, and any that are missing are
		/// skipped.
		/// </summary>
		public void OnModeChangeForRow (ListRowBase _row)
		{
			Transform protectIconTr = _row.temporaryTr.Find ("protect_icon");
			Transform priceStrTr = _row.temporaryTr.Find ("price_str");
			Transform unitIconTr = _row.temporaryTr.Find ("unit_icon");

			if (unitIconTr != null) {
				// The unit icon shows unless the document sets "equipable" to false, because a
				// missing key counts as true.
				unitIconTr.gameObject.SetActive (_row.document.b ("equipable", true));
			}

				switch (this.mode) {
				case "index":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (true);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (false);
						}
						// ChangeSelectCondition(false) reports whether the row was actually
						// deselected. Only then is the background reset, so a reload in these
						// modes clears earlier selections.
						if (_row.ChangeSelectCondition (false)) {
								this.UpdateRowSelectCondition (_row);
						}
						_row.UpdateOverlayCondition (false);
						break;
				case "sell":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (false);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (true);
						}
						if (_row.ChangeSelectCondition (false)) {
								this.UpdateRowSelectCondition (_row);
						}
						_row.UpdateOverlayCondition (false);
						// Equipped is checked before protected, so a skill that is both equipped
						// and protected shows the equipped message.
						if (_row.document.has ("unit_id")) {
								_row.UpdateOverlayCondition (true, Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_SELL_SETTING"));
						} else if (_row.document.b ("protected", false)) {
								_row.UpdateOverlayCondition (true, Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_SELL_PROTECTED"));
						} else {
								_row.UpdateOverlayCondition (false);
						}
						break;
				case "powerup":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (false);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (false);
						}
						if (_row.ChangeSelectCondition (false)) {
								this.UpdateRowSelectCondition (_row);
						}
						_row.UpdateOverlayCondition (false);
						// Skills at max level, or not flagged "powerupable", are blocked. When the
						// cached const "skill_compositable" is false, base-selectable skills are
						// blocked too and get the same max-level message.
						if (Skill.GetLevelCategory (_row.document).isMaxLevel || !_row.document.b ("powerupable", false)) {
								_row.UpdateOverlayCondition (true, Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_POWERUP_MAX"));
						} else if (!SingletonAppMonoBehaviour<Common>.instance.cache.consts.b ("skill_compositable", false)) {
								if (Skill.GetLevelCategory (_row.document).compositeBaseSelectable) {
										_row.UpdateOverlayCondition (true, Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_POWERUP_MAX"));
								} else {
										_row.UpdateOverlayCondition (false);
								}
						} else {
								_row.UpdateOverlayCondition (false);
						}
						
						break;
				case "powerup_seed_select":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (false);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (false);
						}
						if (_row.ChangeSelectCondition (false)) {
								this.UpdateRowSelectCondition (_row);
						}
						_row.UpdateOverlayCondition (false);
						// The chosen base row gets its own overlay, and the other rows follow the
						// same rules as the seed filter in BeforeLoadListRows: a seed must be
						// seed-selectable, unprotected and not equipped.
						if (_row.document.s ("uuid", string.Empty) == powerupBaseUuid) {
								_row.UpdateOverlayCondition (true, "ベースとして選択しました", 1f, false);
						} else if (Skill.GetLevelCategory (_row.document).compositeSeedSelectable) {
								if (_row.document.b ("protected", false)) {
										_row.UpdateOverlayCondition (true, "保護しているため強化素材として設定できません");
								} else if (_row.document.has ("unit_id")) {
										_row.UpdateOverlayCondition (true, "装備しているため強化素材として設定できません");
								} else {
										_row.UpdateOverlayCondition (false);
								}
						} else {
								_row.UpdateOverlayCondition (true, "強化素材として設定できません");
						}
						
						break;
				case "off":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (true);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (false);
						}
						if (_row.ChangeSelectCondition (false)) {
								UpdateRowSelectCondition (_row);
						}
						// In off mode only equipped skills can be taken off, so unequipped rows
						// are overlaid with the not-set state.
						if (!_row.document.has ("unit_id")) {
								_row.UpdateOverlayCondition (true, Localization.instance.Get ("COMMON_STATE_NOT_SET"));
						} else {
								_row.UpdateOverlayCondition (false);
						}
						break;
				// Select mode only resets the icons. It leaves selection and overlays as they are.
				case "select":
						// change index icon / display
						if (protectIconTr != null) {
								protectIconTr.gameObject.SetActive (true);
						}
						if (priceStrTr != null) {
								priceStrTr.gameObject.SetActive (false);
						}
						break;
				}				
		}


		/// <summary>
		/// In seed selection, moves the base document to the front. For example, [a, b, c, base]
		/// becomes [base, a, b, c], and without a match the order stays the same. The loop breaks
		/// right after changing the list, because a List enumerator throws if it moves on after a
		/// change.
		/// </summary>
		public override List<Document> AfterFilterAndSortListRows (List<Document> _docs)
		{
				
				switch (this.mode) {
				case "powerup_seed_select":
						int i = 0;
						foreach (Document doc in _docs) {
								bool filtered = false;
								if (doc.s ("uuid", string.Empty) == this.powerupBaseUuid) {
										// skill selected as base
										Document target = _docs [i];
										_docs.RemoveAt (i);
										_docs.Insert (0, target);
										break;
								}
								i++;
						}
						break;
				}
				return _docs;
		}

		/// <summary>
		/// Writes "filtered_by_button_component" on every document before the rows load, using the
		/// same per-mode rules as the overlays in OnModeChangeForRow. The default branch, which
		/// covers "index" and "select", marks nothing.
		/// </summary>
		public override Document BeforeLoadListRows (Document _listDocument)
		{
				switch (this.mode) {
				case "powerup_seed_select":
						foreach (Document doc in _listDocument.docList) {
								bool filtered = false;
								if (doc.s ("uuid", string.Empty) == this.powerupBaseUuid) {
										// skill selected as base
								} else if (Skill.GetLevelCategory (doc).compositeSeedSelectable) {
										if (doc.b ("protected", false)) {
												filtered = true;
										} else if (doc.has ("unit_id")) {
												filtered = true;
										}
								} else {
										filtered = true;
								}
								doc.AddField ("filtered_by_button_component", filtered);
						}
						break;
				case "powerup":
						foreach (Document doc in _listDocument.docList) {
								bool filtered = false;
								if (Skill.GetLevelCategory (doc).isMaxLevel || !doc.b ("powerupable", false)) {
										// skill max
										filtered = true;
								} else {
										filtered = false;
								}
								doc.AddField ("filtered_by_button_component", filtered);
						}
						break;
				case "sell":
						foreach (Document doc in _listDocument.docList) {
								bool filtered = false;
								if (doc.has ("unit_id")) {
										filtered = true;
								} else if (doc.b ("protected", false)) {
										filtered = true;
								}
								doc.AddField ("filtered_by_button_component", filtered);
						}
						break;
				case "off":
						foreach (Document doc in _listDocument.docList) {
								bool filtered = false;
								// Off mode filters out every skill that has no "unit_id", meaning
								// it is not equipped.
								filtered = !doc.has ("unit_id");
								doc.AddField ("filtered_by_button_component", filtered);
								
						}
						break;
				default:
						foreach (Document doc in _listDocument.docList) {
								doc.AddField ("filtered_by_button_component", false);
						}
						break;
				}
				return _listDocument;
		}

		/// <summary>
		/// A selected row gets the background asset named by the option "selected_asset_name", and
		/// any other row gets an empty name.
		/// </summary>
		private void UpdateRowSelectCondition (ListRowBase _row)
		{
				string bgName = string.Empty;
				if (_row.selected) {
						bgName = this.option.s ("selected_asset_name", string.Empty);
				}
				_row.ChangeBg (bgName);
		}

		/// <summary>
		/// Handles a row tap for the current mode. Every branch returns false.
		/// </summary>
		public override bool RowClick (ListRowBase _row)
		{
				switch (this.mode) {
				case "index":
						// Skills marked not equipable ignore taps in index mode.
						if (!_row.document.b ("equipable", true)) {
								break;
						}
						{
							Modal modal = list.common.modal;
							modal.Init (
							Localization.instance.Get ("COMMON_TITLE_CONFIRM"),
							true
							);
							modal.SetBody (
							string.Format (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_SET_CONF"),
								_row.document.s ("name", string.Empty))
							);
							// On Yes, opens the UserUnits page in select_skill mode for a single
							// unit, filtered by the skill's equipable weapon id and carrying the
							// skill uuid.
							modal.SetCallback (() => {
											PageMessage pageMessage = new PageMessage ("name=UserUnits&method=Stack&mode=select_skill&count=1"
										+ "&filterMode=weaponType&filterId=" + _row.document.i ("equipable_weapon_id", 0)
										+ "&skill_uuid=" + _row.document.s ("uuid", string.Empty)
													);
												list.common.ShowPage (pageMessage, null);
											});
							modal.ShowYesNoModal ();
							list.common.audioManager.PlaySE ("sound/S-2");
						}
					break;
				case "sell":
						// Only unequipped, unprotected rows can be toggled. The count changes only
						// when ChangeSelectCondition reports a real change, which keeps it equal
						// to the number of selected rows.
						if ((_row.document.s ("unit_id", string.Empty) == string.Empty)
							&& !_row.document.b ("protected", false)) {
							bool modified = _row.ChangeSelectCondition (!_row.selected);
								if (modified) {
									this.UpdateRowSelectCondition (_row);
									if (_row.selected) {
											selectedRowsCount++;
									} else {
											selectedRowsCount--;
									}
							}
					}
					// The decide button is rechecked and the sound plays even when the tapped row
					// couldn't be toggled.
					if (0 < selectedRowsCount) {
							decidedButton.isEnabled = true;
					} else {
							decidedButton.isEnabled = false;
					}
					list.common.audioManager.PlaySE ("sound/S-3");
					break;
				case "off":
					if (_row.document.has ("unit_id")) {
							Modal modal = list.common.modal;
							modal.Init (
							Localization.instance.Get ("COMMON_TITLE_CONFIRM"),
							true
							);
							modal.SetBody (
							string.Format (Localization.instance.Get ("COMMON_INFO_OFF_CONF"),
								_row.document.s ("name", string.Empty))
							);
							// On success, the row's document is replaced with the cached
							// "user_skills" entry that has the same uuid, when one exists. The row
							// is then redrawn and overlaid as not set.
							string url = "/user_skills/off?uuid=" + _row.document.s ("uuid", string.Empty);
							modal.SetCallback (
								url,
							(JSONObject _json) => {
								Document d = list.common.cache.FindByKey ("user_skills", "uuid", _row.document.s ("uuid", string.Empty));
								if (d != null) {
										_row.document = d;
								}
								_row.UpdateContents ();
								_row.UpdateOverlayCondition (true, Localization.instance.Get ("COMMON_STATE_NOT_SET"));
							}
						);
							modal.ShowYesNoModal ();
							list.common.audioManager.PlaySE ("sound/S-2");
					}
					break;
				case "powerup":
						// The first tap on a base-selectable skill makes it the base and enters
						// seed selection, and while a base is set further taps here do nothing.
						// Other skills open the powerup modal alone.
						if (Skill.GetLevelCategory (_row.document).compositeBaseSelectable) {
								if (this.powerupBaseUuid == null) {
										powerupBaseUuid = _row.document.s ("uuid", string.Empty);
										mode = "powerup_seed_select";
										OnModeChanged ();
								}
						} else {
								ShowPowerupModal (_row);
						}
						list.common.audioManager.PlaySE ("sound/S-2");
						break;
				case "powerup_seed_select":
						// Tapping the base again goes back to "powerup", where UpdateButtonDisplay
						// clears powerupBaseUuid. Tapping any other row opens the modal with that
						// row as the seed.
						if (this.powerupBaseUuid == _row.document.s ("uuid", string.Empty)) {
								// cancel base selection
								mode = "powerup";
								OnModeChanged ();
						} else {
								ShowPowerupModal (_row);
						}
						list.common.audioManager.PlaySE ("sound/S-2");
						break;
				case "select":
						// Select mode passes the row to the page's "select" callback.
						list.page.ExecCallback ("select", _row);
						list.common.audioManager.PlaySE ("sound/S-3");
						break;
				}
				return false;
		}
		
		/// <summary>
		/// With no base, the modal is set up for the tapped skill alone. With a base, the base
		/// document is found in list.AllRows() by uuid and passed along with the tapped seed, and
		/// if no document matches, no modal opens.
		/// </summary>
		private void ShowPowerupModal (ListRowBase _row)
		{
				if (this.powerupBaseUuid == null) {
						this.skillPowerupModal.Init (_row.document, list.page);
						this.skillPowerupModal.Show (null);
				} else {	// compositeBase selected
						foreach (Document row in list.AllRows ()) {
								if (this.powerupBaseUuid == row.s ("uuid", string.Empty)) {
										this.skillPowerupModal.Init (row, list.page, _row.document);
										this.skillPowerupModal.Show (null);
										break;
								}
						}				
				}
		}
		
		/// <summary>
		/// Toolbar handlers for index, sell, off and powerup each set the mode and rerun
		/// OnModeChanged.
		/// </summary>
		private void IndexButton ()
		{
				this.mode = "index";
				this.OnModeChanged ();
		}
		
		private void SellButton ()
		{
				this.mode = "sell";
				this.OnModeChanged ();
		}
		
		private void OffButton ()
		{
				this.mode = "off";
				this.OnModeChanged ();
		}
		
		private void PowerupButton ()
		{
				this.mode = "powerup";
				this.OnModeChanged ();
		}

		private string GetHeaderLeftLabelText ()
		{
				// Uses the loaded row count unless the list is a SkillListParts, whose totalCount
				// is used instead. The maximum comes from the cached const "max_skills_count", or
				// 120 when it is absent.
				int count = list.rows.Count;
				if (list is SkillListParts) {
						count = ((SkillListParts)list).totalCount;
				}
				return string.Format (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_FORMAT_SKILL_NUM"),
						count, SingletonAppMonoBehaviour<Common>.instance.cache.consts.i ("max_skills_count", 120));
		}

		/// <summary>
		/// Collects the uuids of the selected rows and adds up their "price" values as the points
		/// the sale yields, then asks for confirmation. If nothing is selected, an error modal
		/// shows instead.
		/// </summary>
		private void DecidedButton ()
		{	
			Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
				List<string> sellUuids = new List<string> ();
				int gacha_point = 0;
				foreach (ListRowBase r in this.list.rows) {
						if (r.selected) {
								sellUuids.Add (r.document.s ("uuid", string.Empty));
								gacha_point += r.document.i ("price", 0);
						}
				}
				if (sellUuids.Count <= 0) {
						modal.Init (
							Localization.instance.Get ("COMMON_TITLE_ERR"),
							true
						);
						modal.SetBody (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_LIST_SELL_VERIFY"));
						modal.ShowOkModal ();
				} else {
						modal.Init (
							Localization.instance.Get ("COMMON_TITLE_SELL_CONF"),
							true
						);
						string msg = string.Format (Localization.instance.Get ("C_SKILLBUTTONSLISTCOMPONENT_INFO_SKILL_SELL_CONF"), sellUuids.Count);
						// Shows the user's current cached "gacha_point" next to the points the
						// sale adds, both formatted with group separators ("N0").
						int point = list.common.cache.Get ("user").i ("gacha_point", 0);
						msg += string.Format (Localization.instance.Get ("COMMON_INFO_SELL_CONF"), gacha_point.ToString ("N0"), point.ToString ("N0"));
						modal.SetBody (msg);
	
						// Builds the query by repeating "uuids[]=", so uuids a and b give
						// "/user_skills/sell?uuids[]=a&uuids[]=b&". The Substring then drops the
						// final "&", and this branch runs only when there is at least one uuid.
						string url = "/user_skills/sell?";
						foreach (string uuid in sellUuids) {
								url += string.Format ("uuids[]={0}&", uuid);
						}
						url = url.Substring (0, url.Length - 1);
						// After a successful sale, starts the "WaitAndResetPosition" coroutine by
						// name and reruns OnModeChanged, which recounts the selection and reloads
						// the rows.
						modal.SetCallback (url,
							(JSONObject _json) => {
								this.StartCoroutine ("WaitAndResetPosition");
								OnModeChanged ();
							}
						);
						modal.ShowYesNoModal ();
				}
		}
		
}
