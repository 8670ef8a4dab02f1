/*
 * Shows a unit's detail page and lets the player send the unit to wait or bring it back. OnPrepare
 * reads flags from the page message and decides where the unit record comes from. Owned units are
 * looked up by id in cached "user_units"; waiting or non-owned units get a fresh "album_unit" load
 * from data_path. LoadDocuments builds unitDocument, albumListDocument, pieceParameter and
 * unitRange. LoadDisplayByDocuments and UpdateDisplay fill labels and button states, and
 * DrawChartDelay draws two radar charts. The wait and back buttons post to the server and, on
 * success, flip the flags and documentKey and rerun that sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// ユニット詳細ページ
public class AlbumUnitDetail : DetailPageBase
{
	public  UIImageButton waitingButton;
	public  UIImageButton backButton;
	public  UIImageButton storyButton;

	public  UILabel    summaryLabel2;
	public  UILabel    summaryLabel3;
	public  UILabel    summaryLabel4;
	public  UILabel    summaryLabel5;
	public  UILabel    summaryLabel6;
	public  UILabel    summaryLabel7;
	public  UILabel    summaryLabel8;
	public  UILabel    summaryRareTypeLabel;
	public  UITexture  unitImage;
	public  UILabel    statusRaderChartLeftLabel;
	public  UILabel    statusRaderChartRightLabel;
	public  UILabel    statusRaderChartCenterLabel;
	public  Transform  statusRaderChartBaseTr;

	public  UILabel    attrRaderChartLeftLabel;
	public  UILabel    attrRaderChartRightLabel;
	public  UILabel    attrRaderChartCenterLabel;
	public  Transform  attrRaderChartBaseTr;

	public  UILabel    rightpanelNameLabel;
	public  UILabel    rightPanelStoryLabel;
	public  UILabel    rightPanelSummaryLabel1;
	public  UILabel    rightPanelSummaryLabel2;
	public  UILabel    rightPanelSummaryLabel3;
	public  UILabel    rightPanelSummaryLabel4;
	public  UILabel    rightPanelSummaryLabel5;
	public  UILabel    rightPanelSummaryLabel6;
	public  UILabel    rightPanelSummaryLabel7;
	public  UILabel    rightPanelSummaryLabel8;
	public  Transform  rightPanelUnitBaseTr;

	public  Document   unitDocument;
	public  Document   albumListDocument;

	/// <summary>
	/// Each flag stays false when the page message lacks its key.
	/// </summary>
	bool isWaiting;
	bool isUserUnit;
	bool isLeaderUnit;
	bool isHelperUnit;
	public  UILabel    attackBtnLabel;
	/// <summary>
	/// Chosen in OnPrepare and changed by the wait/back callbacks; LoadDocuments always reads from
	/// the current value.
	/// </summary>
	string documentKey = "user_units";

	public override IEnumerator OnPrepare()
	{
		// Convert.ToBoolean accepts "true" or "True", and throws a FormatException on any other
		// text it cannot read as a boolean.
		if (pageMessage.data.ContainsKey("isWaiting")) {
			isWaiting    = Convert.ToBoolean(pageMessage.data["isWaiting"]);
		}
		if (pageMessage.data.ContainsKey("isUserUnit")) {
			isUserUnit   = Convert.ToBoolean(pageMessage.data["isUserUnit"]);
		}
		if (pageMessage.data.ContainsKey("isLeaderUnit")) {
			isLeaderUnit = Convert.ToBoolean(pageMessage.data["isLeaderUnit"]);
		}
		if (pageMessage.data.ContainsKey("isHelperUnit")) {
			isHelperUnit = Convert.ToBoolean(pageMessage.data["isHelperUnit"]);
		}

		// 出撃ユニット、ヘルパーユニットの場合は、キャッシュを更新
		if (isWaiting || !isUserUnit) {
			// Waiting or non-owned units are reloaded into the album key from data_path; owned
			// units skip this and read the already cached user list.
			documentKey = "album_unit";

			// "album_unit" is shared by every unit page, so it is expired before DataLoad is given
			// this page's data_path.
			common.cache.Expire(documentKey);

			string url = WWW.UnEscapeURL(pageMessage.data["data_path"] as string);

			common.cache.DataLoad(documentKey, url, true, false, false);
		}

		//キャッシュデータのロード完了を待つ
		yield return StartCoroutine(common.cache.WaitForData(documentKey));

		// Runs only after WaitForData finishes; on the owned-unit path that wait is on
		// "user_units".
		LoadDocuments();
		if (unitDocument.Count <= 0) {
			//データ取得に失敗
			common.CancelShowPage();
		}
	}

	public override void LoadDocuments()
	{
		// pieceId is read again on every call, so a reload after wait/back still targets the same
		// unit.
		pieceId  = pageMessage.data["id"];

		// The album document is the single record and is read whole; the user list is searched by
		// "id".
		if (isWaiting || !isUserUnit) {
			unitDocument = common.cache.Get(documentKey);
		} else {
			unitDocument = common.cache.FindByKey(documentKey, "id", pieceId);
		}
		albumListDocument = common.cache.FindByKey("albums", "id", pieceId);

		// Both objects are rebuilt from the record on every reload so they follow the current
		// unitDocument.
		pieceParameter   = new PieceParameter(unitDocument);
		unitRange        = new TriggerRange(null, unitDocument);
	}

	public override IEnumerator OnShow()
	{
		LoadDisplayByDocuments();

		// The charts are drawn 0.1 seconds later by DrawChartDelay, after the labels are filled.
		StartCoroutine("DrawChartDelay");

		//回転、拡大については各ページ共通処理（SelectListParts）で行う
		SelectListParts selectList = raderChartDraggablePanel.transform.parent.gameObject.GetComponent<SelectListParts>();
		selectList.SetCenterOnChild();

		if (detailSelectListParts != null) {
			// When the detail list centres on item 1, the idle checkbox is ticked.
			detailSelectListParts.afterCenterOnChildCallback = delegate(int _centerNo) {
				if (_centerNo == 1) {
					idleCheckBox.isChecked = true;
				}
			};
		}

		yield break;
	}

	public override void LoadDisplayByDocuments()
	{
		common.header.UpdateTitleLabel(unitDocument.s("name", string.Empty), "- Unit -");

		rightpanelNameLabel.text = unitDocument.s("name", string.Empty);
		rightPanelStoryLabel.text = unitDocument.s("description", string.Empty).Replace(@"\n","\n");

		rightPanelSummaryLabel1.text = unitDocument.s("attr_name", string.Empty);
		rightPanelSummaryLabel2.text = common.cache.Enum("country", unitDocument.s("country_id", string.Empty), "name");
		rightPanelSummaryLabel3.text = unitDocument.s("profession", string.Empty);
		rightPanelSummaryLabel4.text = unitDocument.s("weapon", string.Empty);
		rightPanelSummaryLabel5.text = common.cache.Enum("sex", unitDocument.s("sex_id", string.Empty), "name");
		rightPanelSummaryLabel6.text = unitDocument.s("age", string.Empty);
		rightPanelSummaryLabel7.text = unitDocument.s("favorite", string.Empty);
		rightPanelSummaryLabel8.text = unitDocument.s("personality", string.Empty);

		common.background.ChangeBackgroundMask();
		common.background.UpdateMaskTr(raderChartDraggablePanel.transform);

		string weaponValue = common.cache.Enum("weapon", unitDocument.s("weapon_id", string.Empty), "name");
		// Level shows as "level/max", e.g. "40/40"; when the two strings are equal the text is
		// wrapped in colour markup.
		string levelValue = string.Format("{0}/{1}", unitDocument.s("level", string.Empty), unitDocument.s("max_level", string.Empty));
		if (unitDocument.s("level", string.Empty) == unitDocument.s("max_level", string.Empty)) {
			levelValue = string.Format("[ff4848]{0}[-]", levelValue);
		}
		summaryLabel2.text = unitDocument.s("hp_growth_type_name", string.Empty);
		summaryLabel3.text = weaponValue;
		summaryLabel4.text = string.Format(Localization.instance.Get("ALBUMUNITDETAIL_LABEL_SIM_ATTACK_NUM_VALUE"), unitDocument.s("attackable_count", "0"));

		this.SetLabel(unitDocument.s("rare_type_name", string.Empty), summaryRareTypeLabel);
		StartCoroutine(this.SetImageAsset("unit/unit_large_" + unitDocument.s("id", string.Empty), unitImage));

		// Six lines in fixed order: hp, at, speed, attack time with two decimals, reach and
		// taghness.
		string rightText = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}"
										, unitDocument.f("hp", 0).ToString("N0")
										, unitDocument.f("at", 0).ToString("N0")
										, unitDocument.f("speed", 0).ToString("N0")
										, unitDocument.sec("attack_ms", 0).ToString("N2")
										, unitDocument.f("reach", 0).ToString("N0")
										, unitDocument.f("taghness", 0).ToString("N0"));
		this.SetLabel(rightText, statusRaderChartRightLabel);
		// Rates are stored as fractions and shown as rounded percents: 1.25 becomes "125%".
		rightText = string.Format("{0}%\n{1}%\n{2}%\n{3}%\n{4}%"
										, Mathf.RoundToInt(unitDocument.f("fire_rate", 0) * 100)
										, Mathf.RoundToInt(unitDocument.f("water_rate", 0) * 100)
										, Mathf.RoundToInt(unitDocument.f("wind_rate", 0) * 100)
										, Mathf.RoundToInt(unitDocument.f("light_rate", 0) * 100)
										, Mathf.RoundToInt(unitDocument.f("dark_rate", 0) * 100));
		this.SetLabel(rightText, attrRaderChartRightLabel);

		StartCoroutine(this.SetImageAsset("unit/unit_large_" + unitDocument.s("id", string.Empty), detailImage));
		detailImageOriginalPosition = detailImage.transform.localPosition;

		// With no prefix_name only main_name is shown; otherwise the prefix goes in brackets on
		// its own line above main_name.
		if (unitDocument.s("prefix_name", string.Empty) == string.Empty) {
			motionNameLabel.text = string.Format("{0}", unitDocument.s("main_name", string.Empty));
		} else {
			motionNameLabel.text = string.Format("[{0}]\n{1}", unitDocument.s("prefix_name", string.Empty), unitDocument.s("main_name", string.Empty));
		}

		// Button states and the duplicate and level labels are refreshed on every display pass,
		// including reloads after wait/back.
		UpdateDisplay();

		// LoadUnit runs only while firstTimeShow is set, so later reloads from the wait/back
		// buttons do not start it again.
		if (firstTimeShow) {
			//グラフのインスタンス
			StartCoroutine(LoadUnit(unitDocument));
		}
	}


	private IEnumerator DrawChartDelay()
	{
		//グラフの表示が前ページの影響を受けるので
		yield return new WaitForSeconds(0.1f);

		// The attribute colour is used for both charts.
		Color color = GetColorOfAttr(unitDocument.i("attr_id", 0));

		// Stats become fractions of fixed divisors: hp 3000 gives 0.5. attack_ms is inverted, so
		// 1500 gives 1 − 0.25 = 0.75. This list puts speed second and at fourth, unlike the label
		// order.
		List<float> _percents = new List<float> { unitDocument.f("hp", 0) / 6000
												, unitDocument.f("speed", 0) / 100
												, 1.0f - unitDocument.f("attack_ms", 0) / 6000						// 値が大きい程遅い値なので、反転させる
												, unitDocument.f("at", 0) / 6000
												, unitDocument.f("reach", 0) / 200
												, unitDocument.f("taghness", 0) / 100
												};
		DrawChart(statusRaderChartBaseTr, _percents, 35.0f, color);

		// Each rate is divided by 1.95, so a rate of 1.0 plots at about 0.51.
		_percents = new List<float>
					{ unitDocument.f("fire_rate", 0) / 1.95f
					, unitDocument.f("water_rate", 0) / 1.95f
					, unitDocument.f("wind_rate", 0) / 1.95f
					, unitDocument.f("light_rate", 0) / 1.95f
					, unitDocument.f("dark_rate", 0) / 1.95f
					};
		DrawChart(attrRaderChartBaseTr, _percents, 33.0f, color);
	}


	// ボタン等表示更新
	void UpdateDisplay()
	{
		// Only owned units that are neither leader nor helper can be sent to wait; below, a
		// protected unit loses the button whenever either alert flag is set on the album entry.
		waitingButton.isEnabled   = isUserUnit && !isLeaderUnit && !isHelperUnit;
		// 待機中
		if (albumListDocument.b("unit_alert", false) || albumListDocument.b("wait_alert", false)) {
			if (unitDocument != null && unitDocument.b("protected", false)) {
				// 保護状態のため、出撃・編成不可
				waitingButton.isEnabled = false;
			}
		}
		// Back is offered only while waiting, and Story only when story_id is non-empty.
		backButton.isEnabled      = isWaiting;
		storyButton.isEnabled     = unitDocument.s("story_id", string.Empty) != string.Empty;

		string duplicatedCount = "-";
		// Owned units take level and duplicate count from a fresh lookup in "user_units"; others
		// show "-".
		if (isUserUnit) {
			Document unitDoc = common.cache.FindByKey("user_units", "id", pieceId);

			summaryLabel5.text = unitDoc.s("level", "-");
			duplicatedCount = unitDoc.s("duplicated_count", "-");
		} else {
			summaryLabel5.text = "-";
			duplicatedCount = "-";
		}

		summaryLabel7.text = albumListDocument.s("waiting_unit_level", "-");

		// 重複登録不可能な場合は赤字にする。
		int maxDuplicatedCount = albumListDocument.i("max_duplicated_count", 0);
		int currentDuplicatedCount = unitDocument.i("duplicated_count", 0);
		if (currentDuplicatedCount > maxDuplicatedCount) {
			summaryLabel6.text = string.Format("[ff4848]{0}[-]", duplicatedCount);
		} else {
			summaryLabel6.text = duplicatedCount;
		}

		currentDuplicatedCount = albumListDocument.i("waiting_unit_duplicated_count", 0);
		duplicatedCount = albumListDocument.s("waiting_unit_duplicated_count", "-");
		// The waiting column uses >= instead, so a waiting count of 3 against a max of 3 is
		// already coloured.
		if (currentDuplicatedCount >= maxDuplicatedCount) {
			summaryLabel8.text = string.Format("[ff4848]{0}[-]", duplicatedCount);
		} else {
			summaryLabel8.text = duplicatedCount;
		}
	}

	// ボタン押下処理定義
	private void StoryButton()
	{
		// Without a story id nothing opens; otherwise a Story page is stacked with the id and the
		// unit name as title.
		if (unitDocument.s("story_id", string.Empty) == string.Empty) {
			return;
		}
		PageMessage pageMessage = new PageMessage("name=Story&base=Common/Pages/Story&method=Stack&autoDestroy=true&id=" +  unitDocument.s("story_id", string.Empty) + "&title=" + unitDocument.s("name", string.Empty));
		common.ShowPage(pageMessage);
	}

	private void WaitingButton()
	{
		Modal modal = common.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		modal.SetBody(string.Format(Localization.instance.Get("C_ALBUMUNITDETAIL_INFO_UNIT_WAIT_CONF"), unitDocument.s("name", string.Empty)));
		// ボタンセット
		string waitString = string.Format("/albums/wait?unit_ids[]={0}", unitDocument.s("id", string.Empty));
		// The request to the wait URL is attached to the modal and only runs after the player
		// confirms.
		modal.SetCallback(waitString, (_json) => {
			// 共通レスポンス処理
			Common.instance.ResponseFilter(_json, false);

			Document doc = new Document(_json);
			// Success is read from data.status in the response JSON; on any other status nothing
			// on the page changes.
			if (doc.doc("data").s("status", string.Empty) == "success") {
				// 成功時、ドキュメントを更新する
				documentKey = "album_unit";
				isWaiting	= true;
				isUserUnit	= false;

				// LoadDocuments must come first so the display calls read the new documents;
				// LoadDisplayByDocuments calls UpdateDisplay again itself.
				LoadDocuments();
				UpdateDisplay();
				LoadDisplayByDocuments();
				StartCoroutine("DrawChartDelay");
			}
		});
		modal.ShowYesNoModal();
	}

	private void BackButton()
	{
		Modal modal = common.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		modal.SetBody(string.Format(Localization.instance.Get("C_ALBUMUNITDETAIL_INFO_UNIT_ACCMPANY_CONF"), unitDocument.s("name", string.Empty)));
		// ボタンセット
		string backString = string.Format("/albums/back?unit_ids[]={0}", unitDocument.s("id", string.Empty));
		// Mirrors the wait flow: on success the page switches back to the owned-unit list and
		// reloads the same way.
		modal.SetCallback(backString, (_json) => {
			// 共通レスポンス処理
			Common.instance.ResponseFilter(_json, false);

			Document doc = new Document(_json);
			if (doc.doc("data").s("status", string.Empty) == "success") {
				// 成功時、ドキュメントを更新する
				documentKey = "user_units";
				isWaiting	= false;
				isUserUnit	= true;

				LoadDocuments();
				UpdateDisplay();
				LoadDisplayByDocuments();
				StartCoroutine("DrawChartDelay");
			}
		});
		modal.ShowYesNoModal();
	}


	/// <summary>
	/// Guts level from 1 to 11; it scales attackSec and attackSpeed through SetGuts.
	/// </summary>
	private int guts = 1;

	private void SetGuts(int val)
	{
		// Clamps to 1–11. For guts 6, attackSec is attack_ms in seconds × (1 − 5 × 0.04) = × 0.8,
		// and attackSpeed is quick + 0.5; guts 11 gives × 0.6 and + 1.0.
		guts = Mathf.Min(Mathf.Max(val, 1), 11);
		attackBtnLabel.text = guts.ToString();

		attackSec   = unitDocument.sec("attack_ms", 0) * (1 - Mathf.Min(guts - 1, 10) * 0.04f);
		attackSpeed = unitDocument.f("quick", 1) + Mathf.Min(guts - 1, 10) * 0.1f;
	}

	void OnSliderChange(float stepValue)
	{
		// Maps slider value 0–1 onto guts 1–11: 0.5 gives round(5) + 1 = 6.
		SetGuts((int)Mathf.Round((float)stepValue * 10) + 1);

		if (sprite != null && sprite.Root != null) {
			// If the "a" animation is playing, the attack motion restarts so the new speed takes
			// effect; the sound effect plays whenever a sprite is loaded.
			if (sprite.Root.AnimationNo == sprite.Root.AnimationGetIndexNo("a")) {
				ResetMotionCoroutine();
				motionCoroutine.StartCoroutine(ShowAttack());
			}
			Common.instance.audioManager.PlaySE("sound/S-5", 0.333f, 0f, 1f);
		}
	}

	/// <summary>
	/// Unchecking does nothing; checking restarts the attack motion and calls
	/// InitMotionObject(true).
	/// </summary>
	protected override void AttackButton(bool isChecked)
	{
		if (!isChecked) {
			return;
		}
		ResetMotionCoroutine();
		motionCoroutine.StartCoroutine(ShowAttack());
		InitMotionObject(true);
	}
}
