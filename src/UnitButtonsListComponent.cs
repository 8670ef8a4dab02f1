/*
 * Runs the buttons and row taps of a unit list page. A mode string decides what the page does:
 * index, sell, wait, training, evolution, select or select_skill. The mode comes from the page
 * message or from the bar buttons, and OnModeChanged applies it by setting the buttons, clearing
 * row selections, redrawing overlays and setting the footer text. Leader, helper and party unit
 * ids are read from the cache by SetDocumentData; BeforeLoadListRows and AfterLoadListRow use them
 * to mark each unit document and draw its badges. In sell and wait modes taps build a
 * multi-selection, and the decided button turns it into a request URL that the shared modal
 * confirms and sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitButtonsListComponent : ButtonsListComponentBase
{
	///
	/// 全体
	///
	// 一覧を管理するボタン
	public UIImageButton indexButton;
	// 売却画面へのボタン
	public UIImageButton sellButton;
	// 経験値上げのボタン
	public UIImageButton trainingButton;
	// 進化のボタン
	public UIImageButton evolutionButton;
	// 売却処理実行ボタン
	public UIImageButton decidedButton;
    // モードごとに表示非表示を切り替え
    public GameObject buttonsGo;

    // 現在の選択件数
    private int selectedRowsCount = 0;

    ///
    /// Showされたときの処理
    ///
    public override void OnLoadOption()
    {
        // The mode comes from the page message and falls back to "index" when the message has no
        // mode key.
        if (list.page.pageMessage.data.ContainsKey("mode"))
        {
            mode = list.page.pageMessage.data["mode"];
        }
        else
        {
            mode = "index";
        }
        // The mode is applied before the cached ids are loaded. OnModeChanged itself reads none of
        // leaderUnitId, helpUnitId or deckUnitIds.
        OnModeChanged();
        // This fills deckUnitIds, which BeforeLoadListRows and AfterLoadListRow call Contains on,
        // so it must run before rows are loaded.
        SetDocumentData();
    }

    /// <summary>
    /// Called when the page is shown again. It refreshes the unit count in the header and reapplies
    /// the current mode, which clears any selection left over from before.
    /// </summary>
    public override void OnPrepareReshow()
    {
        list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
        OnModeChanged();
    }

    ///
    /// 経験値上げレベルアップモーダル
    ///
    public GameObject levelupModalPrefab;
    /// <summary>
    /// This modal is opened in evolution mode, and only for rows it reports as having an evolution
    /// setting.
    /// </summary>
    public UnitEvolutionModal unitEvolutionModal;
    /// <summary>
    /// Opened with the tapped row's document in select_skill mode.
    /// </summary>
    public SkillWithUnitModal skillWithUnitModal;
	
    /// <summary>
    /// Set by SetTrainingUnitRow. Every mode case of OnModeChanged clears it through
    /// RevertFromTrainingMode before setting up its buttons.
    /// </summary>
    public bool isTrainingMode = false;
    public ListRowBase trainingUnitRow = null;

    // Document として利用する定数
    public string leaderUnitId = null;			// リーダー部隊
    /// <summary>
    /// Compared with each row's "id" to place the helper badge and to block that unit from sell and
    /// wait selection.
    /// </summary>
    public string helpUnitId = null;			// ヘルプ部隊
    /// <summary>
    /// Stays null until SetDocumentData runs. After that it lists every string entry found in every
    /// party.
    /// </summary>
    public List<string> deckUnitIds = null;	// 編成済み部隊

    // Document から各定数を抽出しそれぞれにセットする
    private void SetDocumentData()
    {
        // A missing key yields an empty string, so the comparisons against row ids still run
        // without a null check.
        leaderUnitId = list.common.cache.Get("user").s("leader_unit_id", string.Empty);
        helpUnitId = list.common.cache.Get("user").s("helper_unit_id", string.Empty);

        // The list is rebuilt from scratch on each call. A unit in several parties is added more
        // than once, but the list is only ever searched with Contains.
        deckUnitIds = new List<string>();

        var userDecksDocument = list.common.cache.Get("user_decks");
        // Walks each party under "parties" and each entry of its JSON list. Entries whose str is
        // null are not strings and are skipped.
        foreach (var deckModel in userDecksDocument.docHash("parties"))
        {
            foreach( var unit in deckModel.Value.json.list )
            {
                if (null != unit.str) {
                    deckUnitIds.Add(unit.str);
                }
            }
        }

    }

    /// ドキュメントが更新されたらそれぞれの値を更新する
    /// Page 側から呼び出される
    public override void OnRequireDocumentUpdated (string _transactionId, string _key)
    {
        // Re-reading on every document update keeps the party, leader and helper checks current
        // for rows drawn after this point.
        SetDocumentData ();
    }


    ///
    /// 一覧の読込後処理
    ///
    public override void AfterLoadListRows()
    {
        // Only on the first show, a base_unit_id in the page message picks that unit as the
        // training target and opens the level-up modal, passing false for _withAnimation. An id
        // not in the list does nothing.
        if (list.page.firstTimeShow && list.page.pageMessage.data.ContainsKey("base_unit_id"))
        {
            string baseUnitId = list.page.pageMessage.data["base_unit_id"];
            var baseUnitData = list.FindByKey("id", baseUnitId);
            if (baseUnitData != null)
            {
                SetTrainingUnitRow(baseUnitData, false);
            }
        }

        // The header shows the list's totalCount against the unit limit. It is refreshed after
        // every load because the count may have changed.
        list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
        

        // The extra remove row is added only when all of these hold: select mode, a parent page of
        // type UserDecks, and show_remove_row converting to true. Convert.ToBoolean on a string
        // accepts only "true" or "false", ignoring case, and throws on anything else.
        if (list.page.pageMessage.data.ContainsKey("mode")
            && list.page.pageMessage.data["mode"] == "select"
            && list.page.parentPage != null
            && list.page.parentPage.type == "UserDecks"
            && Convert.ToBoolean(list.page.pageMessage.data["show_remove_row"])
        )
        {
            CreateRemoveDeckListRow();
        }
    }

    ///
    /// 一覧を描画する前処理
    public override Document BeforeLoadListRows(Document _listDocument)
    {
        // A filterId of 0 turns filtering off, so with no filterMode in the message no unit is
        // marked as filtered.
        int filterId = 0;
        int filterId2 = 0;
        string filterName = string.Empty;
        string filterName2 = string.Empty;

        if (list.page.pageMessage.data.ContainsKey("filterMode"))
        {
            // filterId is parsed whenever filterMode is present. int.Parse throws if the value is
            // not numeric.
            filterId = int.Parse(list.page.pageMessage.data["filterId"]);
            // An unrecognised filterMode leaves filterName empty, so the unit field lookup in the
            // filter check uses an empty key.
            switch (list.page.pageMessage.data["filterMode"])
            {
            case "rareType":
                filterName = "rare_type_id";
                break;
            case "weaponType":
                filterName = "weapon_id";
                break;
			case "rareAndAttrType":
				filterName = "rare_type_id";
				filterName2 = "attr_id";
				filterId2 = int.Parse (list.page.pageMessage.data ["filterId2"]);
				break;
            }
        }
        // Each unit document gets a "party" field of 1 if its id is in any party and 0 otherwise.
        // The document is changed in place.
        foreach(var unit in _listDocument.docList)
        {
            if (deckUnitIds.Contains(unit.s("id", string.Empty)))
            {
                unit.AddField("party", 1);
            }
            else
            {
                unit.AddField("party", 0);
            }
									
			// 選択オーバーレイ表示扱いにするかどうか
			bool filtered = false;
			// Example with rareAndAttrType, filterId 3 and filterId2 2. A unit with rare 3, attr 2
			// and duplicated_count 4 stays unfiltered. The same unit with duplicated_count 15 is
			// filtered, attr 1 is filtered, and rare 5 is filtered.
			if ( 0 < filterId ) {
				if (unit.i (filterName, 0) == filterId) {
					// The duplicated_count limit applies only when filtering on rare_type_id,
					// which covers the rareType and rareAndAttrType modes.
					if( filterName == "rare_type_id" && 15 <= unit.i ("duplicated_count", 0) ) 
					{
						filtered = true;
					}
					if( filterName2 != string.Empty && unit.i(filterName2, 0) != filterId2 ) {
						filtered = true;
					}
				} else {
					filtered = true;
				}
			}
			// The field is written on every unit, with false when no filter applies, so any reader
			// always finds a value.
			unit.AddField ("filtered_by_button_component", filtered);
        }
        // The same document is returned, now carrying the party and filter fields.
        return _listDocument;
    }

    ///
    /// 一覧の読込後処理
    ///
    public override void AfterLoadListRow(ListRowBase _row)
    {
        // Rows without a document get no badges or overlay update.
        if (_row.document == null)
        {
            return;
        }

        // The cast assumes every row in this list is a UnitListRow; any other row type throws
        // here.
        UnitListRow row = (UnitListRow)_row;

        // バッジ設定
        List<string> batches = new List<string>{ "icon-leader", "icon-help", "icon-party", "icon-lock" };
        // batchId counts the badges placed so far, so matching badges fill the slots from the left
        // in a fixed order. A unit that is both leader and protected gets icon-leader in slot 1
        // and icon-lock in slot 2. Slots that are not reached are not cleared here.
        int batchId = 0;
        foreach (string batch in batches)
        {
            UISprite target;
            switch (batchId)
            {
                case 1:
                    target = row.batchSprite2;
                    break;
                case 2:
                    target = row.batchSprite3;
                    break;
                case 3:
                    target = row.batchSprite4;
                    break;
                default:
                    target = row.batchSprite1;
                    break;
            }
            bool condition = false;
            switch (batch)
            {
                case "icon-leader":
                    condition = _row.document.s("id", string.Empty) == leaderUnitId;
                    break;
                case "icon-help":
                    condition = _row.document.s("id", string.Empty) == helpUnitId;
                    break;
                case "icon-party":
                    condition = deckUnitIds.Contains(_row.document.s("id", string.Empty));
                    break;
                case "icon-lock":
                    condition = _row.document.b("protected", false);
                    break;
            }
            if (condition)
            {
                target.spriteName = batch;
                ++batchId;
            }
        }

        // The overlay is chosen from the current mode, so the same row can look different in sell
        // and index modes.
        row.UpdateOverlayCondition(mode);
    }

    ///
    /// モードで変わることの処理
    ///
    public override void OnModeChanged()
    {
        // 以下の modeを許可
        // mode = index          :一覧
        // mode = sell           :売却
        // mode = wait           :待機
        // mode = training       :経験値上げ
        // mode = evolution      :進化
        // mode = select         :選択（パーティ編成at出撃部隊一覧など他ページから選出する場合に使用）
        // mode = select_skill   :selectと同じで、タップ時の挙動のみ違う（現在スキル付け変え画面の部隊選択でのみ使用）

        buttonsGo.SetActive(true);

        // 売却ボタンのラベルと画像を元に戻す
        UpdateButtonLabelStyle(sellButton, true);
        // The sell button's sprite and label colours are restored on every mode change, so the
        // sell and wait cases can dim them again from the saved originals.
        UpdateButtonSprite(sellButton, true);

        // A mode matching no case only gets the visible bar and restored sell button from above,
        // and training mode is not left.
        switch (mode)
        {
            // 一覧表示
            case "index":
                // Each mode leaves training mode first, which drops the training target row.
                if (isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                SetButtonState(indexButton, true, false);
                SetButtonState(sellButton, true, true);
                SetButtonState(trainingButton, true, true);
                SetButtonState(evolutionButton, true, true);
                SetButtonState(decidedButton, false, false);
                // Every row is deselected, and its overlay is redrawn only when
                // ChangeSelectCondition returns true. The mode-specific overlay is then applied to
                // every row.
                foreach (ListRowBase row in list.rows)
                {
                    bool selectState = row.ChangeSelectCondition(false);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(row);
                    }
                    ((UnitListRow)row).UpdateOverlayCondition(mode);
                }
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST"), 450f, 32f);
                break;

            // 売却
            case "sell":
                if(isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                SetButtonState(indexButton, true, true);
                SetButtonState(sellButton, true, true);
                SetButtonState(trainingButton, true, true);
                SetButtonState(evolutionButton, true, true);
                SetButtonState(decidedButton, true, false);
                UpdateButtonLabelStyle(sellButton, false);
                UpdateButtonSprite(sellButton, false);
                // The count is reset and then rebuilt from rows that are still selected after the
                // attempt to clear them. The decided button starts disabled unless some row stayed
                // selected.
                selectedRowsCount = 0;
                foreach (ListRowBase row in list.rows)
                {
                    bool selectState = row.ChangeSelectCondition(false);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(row);
                    }
                    ((UnitListRow)row).UpdateOverlayCondition(mode);
                    if (row.selected)
                    {
                        ++selectedRowsCount;
                    }
                }
                // The decided button is usable only while at least one row is selected.
                decidedButton.isEnabled = 0 < selectedRowsCount;
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_LEAVE"), 450f, 32f);
                break;
            // 待機
            case "wait":
                if (isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                SetButtonState(indexButton, true, true);
                SetButtonState(sellButton, true, true);
                SetButtonState(trainingButton, true, true);
                SetButtonState(evolutionButton, true, true);
                SetButtonState(decidedButton, true, false);
                UpdateButtonLabelStyle(sellButton, false);
                UpdateButtonSprite(sellButton, false);
                // Wait mode uses the same selection reset and sell-button dimming as sell mode; it
                // differs in its footer text and in how taps and the decided button behave.
                selectedRowsCount = 0;
                foreach (ListRowBase row in list.rows)
                {
                    bool selectState = row.ChangeSelectCondition(false);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(row);
                    }
                    ((UnitListRow)row).UpdateOverlayCondition(mode);
                    if (row.selected)
                    {
                        ++selectedRowsCount;
                    }
                }
                decidedButton.isEnabled = 0 < selectedRowsCount;
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_WAIT"), 450f, 32f);
                break;
            // 経験値上げ
            case "training":
                if (isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                SetButtonState(indexButton, true, true);
                SetButtonState(sellButton, true, true);
                SetButtonState(trainingButton, true, false);
                SetButtonState(evolutionButton, true, true);
                SetButtonState(decidedButton, false, false);
                foreach (ListRowBase row in list.rows)
                {
                    bool selectState = row.ChangeSelectCondition(false);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(row);
                    }
                    ((UnitListRow)row).UpdateOverlayCondition(mode);
                }
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_POWERUP"), 450f, 32f);
                break;
            // 進化
            case "evolution":
                if (isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                SetButtonState(indexButton, true, true);
                SetButtonState(sellButton, true, true);
                SetButtonState(trainingButton, true, true);
                SetButtonState(evolutionButton, true, false);
                SetButtonState(decidedButton, false, false);
                foreach (ListRowBase row in list.rows)
                {
                    bool selectState = row.ChangeSelectCondition(false);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(row);
                    }
                    ((UnitListRow)row).UpdateOverlayCondition(mode);
                }
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_EVOLUTION"), 450f, 32f);
                break;
            // 選択
            case "select":
            case "select_skill" :
                if (isTrainingMode)
                {
                    RevertFromTrainingMode();
                }
                // Both select modes hide the whole button bar, resize the draggable panel and
                // switch the background mask. Taps are then handled by RowClick, which calls back
                // to the caller or opens the skill modal.
                buttonsGo.SetActive(false);
                SetButtonState(indexButton, false, false);
                SetButtonState(sellButton, false, false);
                SetButtonState(trainingButton, false, false);
                SetButtonState(evolutionButton, false, false);
                SetButtonState(decidedButton, false, false);
                list.common.footer.UpdateDescription(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_SELECT_UNIT"), 450f, 32f);
                ResizeDraggablePanel(true);
                Common.instance.background.ChangeBackgroundMask("Materials/gradation_list_select_mode");
                break;
        }
    }

    // 行の状態に応じて、オーバーレイ表示を切り替え
    private void UpdateRowSelectCondition(ListRowBase _row)
    {
        // A selected row gets the list_selected texture on its overlay parent and hides the parts
        // that should not show under the overlay. Deselecting hides the overlay and shows those
        // parts again.
        if (_row.selected)
        {
            StartCoroutine(this.SetTexture ("common/list_selected", _row.overlayTexture, null));
            _row.overlayTexture.transform.parent.gameObject.SetActive(true);
            ((PieceListRowBase)_row).ShowHideGameObjectWhenOverlay(false);
        }
        else
        {
            _row.overlayTexture.transform.parent.gameObject.SetActive(false);
            ((PieceListRowBase)_row).ShowHideGameObjectWhenOverlay(true);
        }
    }

	// ボタンの画像を変更
	private string _normalSprite;
	private string _hoverSprite;
	/// <summary>
	/// Dimming saves the current normal and hover sprites and then shows the disabled sprite for
	/// both. Resetting restores the saved sprites, or leaves the button as it is if nothing was
	/// saved yet. OnModeChanged always resets before it dims, so the saved values are the real
	/// originals.
	/// </summary>
	private void UpdateButtonSprite(UIImageButton _button, bool _reset){
		if (_reset) {
			if (_normalSprite != null) {
				_button.normalSprite = _normalSprite;
			}
			if (_hoverSprite != null) {
				_button.hoverSprite = _hoverSprite;
			}
		} else {
			_normalSprite = _button.normalSprite;
			_hoverSprite = _button.hoverSprite;
			_button.normalSprite = _button.disabledSprite;
			_button.hoverSprite = _button.disabledSprite;
		}
		// OnEnable is called again so that the changed sprite names take effect right away.
		_button.OnEnable();
	}
	// ボタンの文字色をモード別に変更
	private Color _normalColor;
	private Color _normalOutlineColor;
	/// <summary>
	/// The colour fields start as default(Color), which equals Color.clear, so clear means nothing
	/// has been saved and a reset does nothing.
	/// </summary>
	private void UpdateButtonLabelStyle(UIImageButton _button, bool _reset){
		if (_reset) {
			if(Color.clear != _normalColor){
				_button.normalColor = _normalColor;
			} 
			if(Color.clear != _normalOutlineColor){
				_button.normalOutlineColor = _normalOutlineColor;
			}
		} else {
			_normalColor = _button.normalColor;
			_normalOutlineColor = _button.normalOutlineColor;
			_button.normalColor = _button.disableColor;
			_button.normalOutlineColor = _button.disableOutlineColor;
		}
		_button.OnEnable();
	}	

    ///
    /// 一覧行をタップした時の処理
    /// 
    public override bool RowClick(ListRowBase _row)
    {
        bool selectState;

        //falseで処理を打ち切るので余計なSEが鳴らないよう再生は最後にする
        string seName = string.Empty;

        // Each mode picks its sound effect name here. The sound is played once at the end, and
        // only if a name was set.
        switch (mode)
        {
            // 一覧表示
            case "index":
                ShowDetailPage(_row);
                break;

            // 売却
            case "sell":
                string rowUnitId = _row.document.s("id", string.Empty);
                // In sell mode the leader, the helper and protected units cannot be toggled. The
                // decided button state and the sound are still updated for them.
                if (!rowUnitId.Equals(leaderUnitId) && !rowUnitId.Equals(helpUnitId) && !_row.document.b("protected", false))
                {
                    // The counter changes only when ChangeSelectCondition returns true, so it
                    // follows the rows' actual selected state.
                    selectState = _row.ChangeSelectCondition(!_row.selected);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(_row);
                        if (_row.selected)
                        {
                            ++selectedRowsCount;
                        }
                        else
                        {
                            --selectedRowsCount;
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
                seName = "sound/S-3";
                break;

            // 待機
            case "wait":
                string eachUnitId = _row.document.s("id", string.Empty);
                // Wait mode blocks only the leader and the helper, so protected units can be
                // selected here.
                if (!eachUnitId.Equals(leaderUnitId) && !eachUnitId.Equals(helpUnitId))
                {
                    selectState = _row.ChangeSelectCondition(!_row.selected);
                    if (selectState)
                    {
                        UpdateRowSelectCondition(_row);
                        if (_row.selected)
                        {
                            // The caution label appears only when selecting a unit whose
                            // duplicated_count is above 10, for example 11 but not 10. Deselecting
                            // does not hide it.
                            if (10 < _row.document.i("duplicated_count", 0))
                            {
                                ((UnitListRow)_row).duplicateLimitCautionLabel.gameObject.SetActive(true);
                            }
                            ++selectedRowsCount;
                        }
                        else
                        {
                            --selectedRowsCount;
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
                seName = "sound/S-3";
                break;

            // 経験値上げ
            case "training":
                // Each training tap makes a new level-up modal for the tapped row.
                SetTrainingUnitRow(_row);
                seName = "sound/S-2";
                break;

            // 進化
            case "evolution":
                // A row without an evolution setting does nothing and plays no sound.
                if (unitEvolutionModal.HasEvolutionSetting(_row))
                {
                    unitEvolutionModal.Init(_row);
                    unitEvolutionModal.Show();
                    seName = "sound/S-2";
                }
                break;

            // 選択
            case "select":
                // The row is handed to the page's "select" callback, which lets another page pick
                // a unit from this list.
                list.page.ExecCallback("select", _row);
                seName = "sound/S-2";
                break;

            // 選択
            case "select_skill":
                skillWithUnitModal.Show(_row.document);
                seName = "sound/S-2";
                break;
        }

        if (seName != string.Empty)
        {
            list.common.audioManager.PlaySE(seName);
        }
        // The method returns false in every mode.
        return false;
    }

    ///
    /// 一覧行を長押しした時の処理
    /// 
    public override bool RowLongPress(ListRowBase _row)
    {
        // Long-pressing a row with an empty document does nothing. Otherwise it opens the detail
        // page in any mode.
        if (_row.document.Count <= 0)
        {
             return false;
        }

        ShowDetailPage(_row);
        return false;
    }

    ///
    /// 経験値上げ対象を指定したときの処理
    ///
    private void SetTrainingUnitRow(ListRowBase _row, bool _withAnimation = true)
    {
        // The row is recorded as the training target before the modal is built, so mode changes
        // can later clear it through RevertFromTrainingMode.
        trainingUnitRow = _row;
        isTrainingMode = true;

        // A new modal instance is made from the prefab on each call and parented under this
        // component.
        GameObject modal = (GameObject)Instantiate(levelupModalPrefab);
        modal.transform.parent = this.transform;
        UnitLevelupModal levelupPage = modal.GetComponent<UnitLevelupModal>();

        levelupPage.Init(_row.document);
        levelupPage.Show();

    }

    ///
    /// 詳細ページへ飛ぶ
    ///
    private void ShowDetailPage(ListRowBase _row)
    {
        // SE追加
        list.common.audioManager.PlaySE("sound/S-1");
        
        // The detail page is requested through a query-string PageMessage. The unit id is appended
        // last, or left empty if the row has none.
        PageMessage pageMessage = new PageMessage("name=UserUnitDetail&base=Common/Pages/UserUnitDetail&method=Stack&id=" + _row.document.s("id", string.Empty));

        list.common.ShowPage(pageMessage);
    }

    ///
    /// ボタンのスタイリングを変更する
    ///
    private void SetButtonStyle(UIImageButton _button,
        string _normal = "btn-controler_basic",
        string _hover = "btn-controler_basic",
        string _pressed = "btn-controler_disabled",
        string _disabled = "btn-controler_selected")
    {
        // Assigns all four sprite states and then calls OnEnable so they show at once.
        _button.normalSprite = _normal;
        _button.hoverSprite = _hover;
        _button.pressedSprite = _pressed;
        _button.disabledSprite = _disabled;
        _button.OnEnable();
    }

    ///
    /// 部隊一覧ボタンのイベントイぼく関数
    ///
    private void IndexButton()
    {
        // Each bar button only sets the mode and reapplies it through OnModeChanged.
        mode = "index";
        OnModeChanged();
    }

    ///
    /// 売却ボタンのイベントイぼく関数
    ///
    private void SellButton()
    {
        // The sell button does not enter a mode directly. It opens a choice modal whose yes answer
        // leads to wait mode and whose no answer leads to sell mode.
        SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
            Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_TITLE_UNIT_LEAVE_OR_WAIT_CONF"),
            Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LEAVE_OR_WAIT_CONF"),
            () =>
            {
                mode = "wait";
                OnModeChanged();
            },
            () =>
            {
                mode = "sell";
                OnModeChanged();
            });

        // Closing the choice modal without answering returns to index mode.
        SingletonAppMonoBehaviour<Common>.instance.modal.SetCloseCallback(
            () =>
            {
                IndexButton();
            });

        SingletonAppMonoBehaviour<Common>.instance.modal.ShowCloseButton();

        // The yes and no labels are replaced after the modal is shown so that they describe the
        // two choices.
        SingletonAppMonoBehaviour<Common>.instance.modal.yesButton.UpdateTargetLabelText(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_YES_BUTTON_LABEL_UNIT_LEAVE_OR_WAIT"));
        SingletonAppMonoBehaviour<Common>.instance.modal.noButton.UpdateTargetLabelText(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_NO_BUTTON_LABEL_UNIT_LEAVE_OR_WAIT"));

        SingletonAppMonoBehaviour<Common>.instance.modal.SetButtonStyle(SingletonAppMonoBehaviour<Common>.instance.modal.yesButton, "9s_btnDefault-basic", "9s_btnDefault-basic", "9s_btnDefault-basic_pushed", "9s_btnDefault-disable");
        // The no button is given the S-2 sound clip from the audio manager.
        SingletonAppMonoBehaviour<Common>.instance.modal.noButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips["sound/S-2"];
    }

    ///
    /// 経験値上げボタンのイベントイぼく関数
    ///
    private void TrainingButton()
    {
        mode = "training";
        OnModeChanged();
    }

    ///
    /// 進化ボタンのイベントイぼく関数
    ///
    private void EvolutionButton()
    {
        mode = "evolution";
        OnModeChanged();
    }

    ///
    /// ヘッダーラベルテキスト作成
    ///
    private string GetHeaderLeftLabelText()
    {
        // unit_count_limit falls back to 100 when the constant is missing.
        int unitCountLimit = Common.instance.cache.consts.i("unit_count_limit", 100);
        return string.Format(Localization.instance.Get("COMMON_FORMAT_UNIT_NUM"), ((UnitListParts)list).totalCount, unitCountLimit);
    }

    ///
    /// 選択モード決定ボタンのイベントイぼく関数
    ///
    private void DecidedButton()
    {
        // The decided button acts only in sell and wait modes and does nothing in any other mode.
        switch (mode)
        {
            case "sell":
                Sell();
                break;
            case "wait":
                Wait();
                break;
        }
    }

    private void Sell()
    {
        bool alertModal = false;
        string url;
        Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
        List<string> unitIds = new List<string>();
        int returnPointTotal = 0;

        switch (mode)
        {
            case "sell":

                // i counts every selected row, and every selected row's price is added to the
                // total. Only ids other than the leader and helper go into unitIds.
                int i = 0;
                foreach (var row in list.rows)
                {
                    if (row.selected)
                    {
                        ++i;
                        string id = row.document.s("id", string.Empty);
                        if (id != leaderUnitId && id != helpUnitId)
                        {
                            unitIds.Add(id);
                        }
                        returnPointTotal += row.document.i("price", 0);

						// Any selected unit with rare_type_id of 30 or more adds a second
						// confirmation step.
						if (30 <= row.document.i ("rare_type_id", 0)) {
							alertModal = true;
						}
                    }
                }

                // Example: a totalCount of 20 with 16 selected leaves 4, which is below 5, so an
                // error is shown and nothing is sent.
                int sellAfterListCount = ((UnitListParts)list).totalCount - i;

                // If no sellable id was collected, an error modal is shown and no request is
                // built.
                if (unitIds.Count <= 0)
                {
                    modal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
                    modal.SetBody(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_LEAVE_VERIFY"));
                    modal.ShowOkModal();
                }
                else if (sellAfterListCount < 5)
                {
                    modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_ERR"), Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_LEAVE_MIN_VERIFY"));
                    return;
                }
                else
                {
                    modal.Init(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_TITLE_UNIT_LEAVE_CONF"), true);
                    // The body shows the unit count, the points returned and the user's current
                    // gacha_point, each formatted with group separators.
                    int gachaPointOld = list.common.cache.Get("user").i("gacha_point", 0);
                    string gachaPointOldString = gachaPointOld.ToString("N0");
                    string body = string.Format(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LEAVE_CONF"), unitIds.Count.ToString("N0"));
                    body += string.Format(Localization.instance.Get("COMMON_INFO_SELL_CONF"), returnPointTotal.ToString("N0"), gachaPointOldString);
                    modal.SetBody(body);
                    // With ids a and b the loop builds "/user_units/sell?ids[]=a&ids[]=b&", and
                    // the trailing "&" is then cut off.
                    url = "/user_units/sell?";
                    foreach (string id in unitIds)
                    {
                        url += string.Format("ids[]={0}&", id);
                    }
                    url = url.Substring(0, url.Length - 1);

                    // For high-rarity sales, the first yes opens a second yes/no modal that
                    // carries the request. Without such units the first modal carries the request
                    // directly.
                    if (alertModal) {
						modal.SetCallback( () => {
							modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
							modal.SetBody(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LEAVE_OVER_RARE_TYPE"));
							modal.SetCallback(url, _json =>
								{
									// After a successful request the list position is reset by
									// coroutine and the mode is reapplied, which clears the
									// selection.
									StartCoroutine("WaitAndResetPosition");
									OnModeChanged();
								});
							modal.ShowYesNoModal();
						});
                    } else {
	                    modal.SetCallback(url,
	                        _json =>
	                        {
	                            StartCoroutine("WaitAndResetPosition");
	                            OnModeChanged();
	                        });
                    }
                    modal.ShowYesNoModal();

                }
                break;
        }
    }

    private void Wait()
    {
        // Wait sends every selected row. The leader and helper cannot be selected in this mode.
        Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
        List<Document> unitDocumentList = new List<Document>();

        foreach (var row in list.rows)
        {
            if(row.selected)
            {
                unitDocumentList.Add(row.document);
            }
        }

        if (unitDocumentList.Count <= 0)
        {
            modal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
            modal.SetBody(Localization.instance.Get("C_UNITBUTTONLISTCOMPONENT_INFO_UNIT_LIST_WAIT_VERIFY"));
            modal.ShowOkModal();
        }
        else
        {
            string title = string.Empty;
            string body = string.Empty;
            title = Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_TITLE_UNIT_WAIT_CONF");
            body = string.Format(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_UNIT_WAIT_CONF"));

            // Built like the sell URL but with unit_ids[] keys. The trailing "&" is removed once
            // at least one id is in the list.
            string url = "/albums/wait?";

            modal.Init(title, true);
            modal.SetBody(body);
            foreach (Document unitDocument in unitDocumentList)
            {
                url += string.Format("unit_ids[]={0}&", unitDocument.s("id", string.Empty));
            }
            url = url.Substring(0, url.Length - 1);

            // On a response with status "success", the list is reset and the selection cleared.
            // Otherwise each selected row whose integer id is in duplicated_unit_ids shows its
            // caution label, and the selection stays.
            modal.SetCallback(url, _json =>
            {
                Document eachDocument = new Document (_json);

                if (eachDocument.doc ("data").s ("status", string.Empty) == "success") {
	                StartCoroutine("WaitAndResetPosition");
	                OnModeChanged();
                } else {
					foreach( var eachRow in list.rows ) {
						if (eachRow.selected)
						{
							if (eachDocument.ints ("duplicated_unit_ids").Contains (eachRow.document.i ("id", 0))) {
								((UnitListRow)eachRow).duplicateLimitCautionLabel.gameObject.SetActive (true);
							}
						}
					}
                }
            });
            modal.ShowYesNoModal();
        }
    }

    /// <summary>
    /// Does nothing outside training mode; otherwise it drops the training target row.
    /// </summary>
    public void RevertFromTrainingMode()
    {
        if (!isTrainingMode) return;
        isTrainingMode = false;
        trainingUnitRow = null;
    }
}
