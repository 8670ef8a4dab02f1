/*
 * Shows one owned monster record, looked up by uuid from a cached collection, as a detail page
 * with labels, images and two radar charts built from its fields. It also offers set or remove
 * unit, sell, protect, power-up and guild actions, each through a confirmation modal that posts to
 * a server URL. OnPrepare picks the collection key and waits for cached data before the lookup.
 * OnShow and OnRequireDocumentUpdated then run LoadDocuments, LoadDisplayByDocuments and the
 * delayed chart drawing in that order, because the display reads unitDocument set by
 * LoadDocuments. The unit button tells a tap from a half-second hold through the shared
 * waitingForRelease flag and a coroutine started by name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UserMonsterDetail : DetailPageBase
{
	public UILabel nameLabel;
	public UILabel rightLabel;
	public UILabel descriptionLabel;
	public UIImageButton setProtectButton;
	
	public GameObject buttonsGO;
	public UIImageButton sellButton;
	public UIImageButton powerupButton;
	
	public UISprite icon1Sprite;
	public UISprite icon2Sprite;
	public UISprite icon3Sprite;
	
	public GameObject unitInfoGO;
	public UIImageButton unitInfoButton;
	public UILabel unitInfoTitleLabel;
	public UILabel unitInfoLeftLabel;
	public UILabel unitInfoCenterLabel;
	
	public UILabel statusRaderChartLeftLabel;
	public UILabel statusRaderChartRightLabel;
	public UILabel statusRaderChartCenterLabel;
	public Transform statusRaderChartBaseTr;
	
	public UILabel attrRaderChartLeftLabel;
	public UILabel attrRaderChartRightLabel;
	public UILabel attrRaderChartCenterLabel;
	public Transform attrRaderChartBaseTr;
	
	public UILabel skillRaderChartLabel;
	public Transform skillRaderChartBaseTr;
	
	public Transform summaryBgSpriteTr;
	public GameObject summaryLabelGo;
	public UILabel summaryLeftLabel;
	public UILabel summaryRareTypeLabel;
	public UILabel summaryRightLabel;
	public UILabel summaryOwnerLabel;
	public UILabel summaryCenterLabel;
	
	public UITexture monsterImage;
	public UITexture unitIconImage;
	
	public GameObject monsterPowerupModalPrefab;
	
	/// <summary>
	/// The record being shown; LoadMonsterDocument reassigns it from the uuid in the page message,
	/// and every label, chart and request URL reads from it.
	/// </summary>
	public Document monsterDocument;
	public Document unitDocument;
	public Document guildDocument;
	public Dictionary<string, Document> shareDocuments;
	
	/// <summary>
	/// Set from the mere presence of an "onlyInfo" key in the page message, whatever its value;
	/// when true the action buttons and unit info block are hidden.
	/// </summary>
	private bool onlyInfo;
	/// <summary>
	/// True from a unit-button press until either the release or the 0.5 s timer clears it, so that
	/// only one of click or long press runs per press.
	/// </summary>
	private bool waitingForRelease;
	/// <summary>
	/// Cache collection searched for the monster; defaults to "user_monsters", OnPrepare may
	/// replace it with the message's "key" entry, and OnRequireDocumentUpdated only reacts to
	/// updates of this key.
	/// </summary>
	private string documentKey = "user_monsters";
	
	
	public override void LoadDocuments()
	{
		pieceId = monsterDocument.s("id");
		// Without unit_id an empty Document is assigned, so later Count checks read as no unit set
		// instead of reusing a previous unit.
		if (monsterDocument.has("unit_id")) {
			unitDocument = common.cache.FindByKey("user_units", "id", monsterDocument.s("unit_id"));
		} else {
			unitDocument = new Document();
		}
		guildDocument = common.cache.Get("guild");
		shareDocuments = common.cache.Get("user").docHash("share_monsters");
	}
	
	
	void LoadMonsterDocument()
	{
		string uuid = pageMessage.data ["uuid"];
		monsterDocument = common.cache.FindByKey(documentKey, "uuid", uuid);
	}
	
	
	public override IEnumerator OnPrepare()
	{
		if (pageMessage.data.ContainsKey("key")) {
			documentKey = pageMessage.data["key"];
		}
		onlyInfo = pageMessage.data.ContainsKey("onlyInfo");
		
		// Both collections must be loaded before the lookup, since LoadMonsterDocument and
		// LoadDocuments read them from the cache.
		yield return StartCoroutine(common.cache.WaitForData(documentKey));
		yield return StartCoroutine(common.cache.WaitForData("user_units"));
		LoadMonsterDocument();
		// An empty lookup result cancels showing the page instead of going on to OnShow with no
		// data.
		if (monsterDocument.Count <= 0) {
			common.CancelShowPage(null);
		}
	}


	public override IEnumerator OnShow()
	{
		LoadDocuments();
		LoadDisplayByDocuments();
		StartCoroutine("DrawChartDelay");
		
		if (detailSelectListParts != null) {
			// When the select list settles on its child at index 1, the idle check box is checked.
			detailSelectListParts.afterCenterOnChildCallback = (_centerNo) => {
				if (_centerNo == 1) {
					idleCheckBox.isChecked = true;
				}
				
			};
		}
		
		yield break;
	}


	public override IEnumerator OnLoad ()
	{
		// The SelectListParts component sits on the parent of the radar chart's draggable panel,
		// not on the panel itself.
		var _selectList = raderChartDraggablePanel.transform.parent.gameObject.GetComponent<SelectListParts>();
		_selectList.SetCenterOnChild();
		
		yield break;
	}


	public override void OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		// The record is fetched again by uuid first, because LoadDocuments and the display both
		// read monsterDocument.
		if (_key == documentKey) {
			LoadMonsterDocument();
			LoadDocuments();
			LoadDisplayByDocuments();
			StartCoroutine("DrawChartDelay");
		}
	}


	public override void LoadDisplayByDocuments()
	{
		var unitInfoLabel = string.Empty;
		
		var seedSkillId = monsterDocument.i("seed_skill_id");
		var seedSkillVP1 = monsterDocument.f("seed_skill_value");
		var seedSkillVP2 = monsterDocument.f("seed_skill_value2");
		
		rightLabel.text = monsterDocument.s("appear_stage_names");
		common.header.UpdateTitleLabel(monsterDocument.s("name"), "- Monster -");
		common.background.ChangeBackgroundMask(null);
		common.background.UpdateMaskTr(raderChartDraggablePanel.transform, -5);
		
		// With no unit set, selling is allowed unless the record is protected (missing flag counts
		// as false); with a unit set, selling is always disabled.
		if (unitDocument.Count <= 0) {
			this.SetLabel(Localization.instance.Get("C_USERMONSTERDETAIL_STATE_MONSTER_NO_SET_UNIT"), unitInfoCenterLabel);
			unitInfoCenterLabel.gameObject.SetActive(true);
			unitInfoTitleLabel.gameObject.SetActive(false);
			unitInfoLeftLabel.gameObject.SetActive(false);
			unitIconImage.gameObject.SetActive(false);
			sellButton.isEnabled = !monsterDocument.b("protected", false);
		} else {
			this.SetLabel(Localization.instance.Get("C_USERMONSTERDETAIL_INFO_MONSTER_SET_UNIT"), unitInfoTitleLabel);
			unitInfoLabel = string.Format("{0}\nLv. {1}/{2}",
			                        unitDocument.s("name"), unitDocument.s("level"), unitDocument.s("max_level"));
			this.SetLabel(unitInfoLabel, unitInfoLeftLabel);
			unitInfoCenterLabel.gameObject.SetActive(false);
			unitInfoTitleLabel.gameObject.SetActive(true);
			unitInfoLeftLabel.gameObject.SetActive(true);
			unitIconImage.gameObject.SetActive(true);
			StartCoroutine(this.SetImageAsset("unit/unit_square_" + unitDocument.s("id"), unitIconImage, null));
			sellButton.isEnabled = false;
		}
		
		var hardnessName = common.cache.Enum("hardness", monsterDocument.s("hardness_id"), "name");
		
		// The localized summary template receives seven arguments in this order; scale is shown
		// with three decimals and attackable_count falls back to "0".
		unitInfoLabel = string.Format(
			Localization.instance.Get("C_USERMONSTERDETAIL_INFO_MONSTER_SUMMARY"),
			monsterDocument.s("attr_name"),
			monsterDocument.s("category_str"),
			monsterDocument.f("scale").ToString("N3"),
			hardnessName,
			monsterDocument.f("cost").ToString("N0"),
			monsterDocument.sec("call_interval_ms").ToString("N1"),
			monsterDocument.s("attackable_count", "0"));
		
		this.SetLabel(unitInfoLabel, summaryRightLabel);
		this.SetLabel(monsterDocument.s("rare_type_name"), summaryRareTypeLabel);
		
		StartCoroutine(this.SetTexture("monster/monster_large_ns_" + monsterDocument.s("id"), monsterImage, null));
		
		// Six status lines for the right-hand label; all use N0 except attack_ms, which is shown
		// with two decimals.
		unitInfoLabel = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}",
		                        monsterDocument.f("hp").ToString("N0"),
		                        monsterDocument.f("seed_at").ToString("N0"),
		                        monsterDocument.f("speed").ToString("N0"),
		                        monsterDocument.sec("attack_ms").ToString("N2"),
		                        monsterDocument.f("reach").ToString("N0"),
		                        monsterDocument.f("taghness").ToString("N0"));
		
		this.SetLabel(unitInfoLabel, statusRaderChartRightLabel);
		
		// Rates are stored as fractions and shown as percentages, e.g. fire_rate 0.25 becomes
		// "25%".
		unitInfoLabel = string.Format("{0}%\n{1}%\n{2}%\n{3}%\n{4}%",
		                        monsterDocument.f("fire_rate") * 100,
		                        monsterDocument.f("water_rate") * 100,
		                        monsterDocument.f("wind_rate") * 100,
		                        monsterDocument.f("light_rate") * 100,
		                        monsterDocument.f("dark_rate") * 100);
		
		this.SetLabel(unitInfoLabel, attrRaderChartRightLabel);
		
		// The stored integer seed_skill_id is cast to SeedSkill.Type and described with its two
		// values.
		unitInfoLabel = SeedSkill.Description((SeedSkill.Type)seedSkillId, seedSkillVP1, seedSkillVP2);
		this.SetLabel(unitInfoLabel, skillRaderChartLabel);
		
		// Power-up stays available until the scale category reports the maximum scale.
		var category = Monster.GetScaleCategory(monsterDocument);
		if (category.isMaxScale) {
			powerupButton.isEnabled = false;
		} else {
			powerupButton.isEnabled = true;
		}
		
		StartCoroutine(this.SetTexture("monster/monster_large_ns_" + monsterDocument.s("id"), detailImage, null));
		nameLabel.text = monsterDocument.s("name");
		descriptionLabel.text = monsterDocument.s("description").Replace("\\n", "\n");
		// The detail image's current local position is recorded after its texture load is started.
		detailImageOriginalPosition = this.detailImage.transform.localPosition;
		
		// Only hides; nothing in this class shows these objects again.
		if (onlyInfo) {
			buttonsGO.SetActive(false);
			unitInfoGO.SetActive(false);
		}
		
		if (monsterDocument.has("owner_name")) {
			// The owner row is appended with += only on the first show, so refreshes do not repeat
			// it; the summary background's y scale becomes 90 and the label block moves to y 40.
			if (firstTimeShow) {
				summaryLeftLabel.text += Localization.instance.Get("C_USERMONSTERDETAIL_LABEL_MONSTAR_INFO_OWNER");
				summaryCenterLabel.text += "\n：";
				Vector3 backgroundPosition = this.summaryBgSpriteTr.transform.localScale;
				backgroundPosition.y = 90;
				this.summaryBgSpriteTr.transform.localScale = backgroundPosition;
				Vector3 labelPosition = summaryLabelGo.transform.localPosition;
				labelPosition.y = 40;
				summaryLabelGo.transform.localPosition = labelPosition;
			}
			summaryOwnerLabel.text = monsterDocument.s ("owner_name");
			// Owner names of seven or more characters get the label scale set to (7, 7, 1).
			if (7 <= summaryOwnerLabel.text.Length) {
				summaryOwnerLabel.transform.localScale = new Vector3 (7, 7, 1);
			}
			// Records carrying owner_name get no protect button.
			setProtectButton.gameObject.SetActive (false);
		} else {
			setProtectButton.gameObject.SetActive (true);
		}

		// The protect button sprite follows the current protected flag, defaulting to false.
		SetProtectButtonSprite (monsterDocument.b ("protected", false));

		// モンスター画像のアニメーションは初回のみ
		if (firstTimeShow) {
			StartCoroutine (LoadMonster (monsterDocument));
		}
	}
	
	
	private IEnumerator DrawChartDelay()
	{
		// Drawing waits 0.1 s after it is started from OnShow or an update.
		yield return new WaitForSeconds(0.1F);
		
		Color color = GetColorOfAttr(monsterDocument.i("attr_id"));
		// Each axis is the field over a fixed divisor, e.g. hp 3000 gives 3000/6000 = 0.5;
		// attack_ms is inverted, so 1500 gives 1 - 0.25 = 0.75 and shorter attack times plot
		// further out; no value is clamped here.
		List<float> percents = new List<float>();
		percents.Add(monsterDocument.f("hp") / 6000F);
		percents.Add(monsterDocument.f("speed") / 100F);
		percents.Add(1 - monsterDocument.f("attack_ms") / 6000F);
		percents.Add(monsterDocument.f("seed_at") / 6000F);
		percents.Add(monsterDocument.f("reach") / 200F);
		percents.Add(monsterDocument.f("taghness") / 100F);
		
		DrawChart(statusRaderChartBaseTr, percents, 35F, color);
		
		percents = new List<float>();
		// Attribute rates share the divisor 1.95, so a rate of 0.975 plots at 0.5.
		percents.Add(monsterDocument.f("fire_rate") / 1.95F);
		percents.Add(monsterDocument.f("water_rate") / 1.95F);
		percents.Add(monsterDocument.f("wind_rate") / 1.95F);
		percents.Add(monsterDocument.f("light_rate") / 1.95F);
		percents.Add(monsterDocument.f("dark_rate") / 1.95F);
		
		
		DrawChart(attrRaderChartBaseTr, percents, 33F, color);
	}
	
	
	public override IEnumerator OnDispose ()
	{
		// Removes the chart objects DrawChart created under both chart roots.
		foreach (Transform _child in statusRaderChartBaseTr) {
			GameObject.Destroy(_child.gameObject);
		}
		foreach (Transform _child in attrRaderChartBaseTr) {
			GameObject.Destroy(_child.gameObject);
		}
		yield break;
	}


	protected override void SetAnimation (string _animationName, DirectionType _direction, float attackSpeed = 1.0F, int playTimes = 0) 
	{
		// Nothing happens until a sprite has been loaded.
		if (sprite == null) {
			return;
		}
		
		if (_direction.IsFlip()) {
			sprite.hFlip = true;
		} else {
			sprite.hFlip = false;
		}

		sprite.Root.AnimationPlay(sprite.Root.AnimationGetIndexNo(string.Format(_animationName)));
		// The global time scale is reset to 1 each time an animation plays.
		Time.timeScale = 1F;
	}
	
	
	protected override DirectionType defaultDirection {
		get {return DirectionType.Left;}
	}
	
	
	private void UnitButtonPress()
	{
		waitingForRelease = true;
		// Started by name so UnitButtonRelease can stop it by the same name.
		StartCoroutine("WaitForLongPress");
	}
	
	
	private IEnumerator WaitForLongPress()
	{
		// If the button is still held after 0.5 s, clearing the flag makes the later release stop
		// nothing and skip the click.
		yield return new WaitForSeconds(0.5f);
		waitingForRelease = false;
		UnitButtonLongPress();
	}
	
	
	private void UnitButtonRelease()
	{
		StopCoroutine("WaitForLongPress");
		
		// The flag is still set only if the timer did not fire, which makes this a short tap.
		if (waitingForRelease) {
			waitingForRelease = false;
			UnitButtonClick();
		}
	}
	
	
	private void UnitButtonClick()
	{
		
		PageMessage pageMessage = null;
		// Opens the unit list stacked in select mode for a single unit.
		pageMessage = new PageMessage ("name=UserUnits&method=Stack&mode=select&count=1");

		var pageBase = common.ShowPage (pageMessage);
		if (pageBase != null) {
			bool selected = false;
			pageBase.SetCallback("select", (object _object) => {

				if (selected) {
					return;
				}
				selected = true;

				var row = (ListRowBase)_object;
				var modal = common.modal;
				
				// Picking the unit already set on this monster asks to take it off through /off;
				// any other unit asks to set it through /on. Both close the page and go back on
				// success.
				if (row.document.s("id") == monsterDocument.s("unit_id")) {
					modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
					modal.SetBody(string.Format(Localization.instance.Get("C_USERMONSTERDETAIL_INFO_MONSTER_TAKE_OFF_CONF"),row.document.s("name"), monsterDocument.s("name"), row.document.s("name"), monsterDocument.s("name")));
					var url = string.Format("/user_monsters/off?uuid={0}&unit_id={1}", monsterDocument.s("uuid"), row.document.s("id"));
					modal.SetCallback(url, (JSONObject _json) => {
						common.CurrentPageCloseAndBack();
					});
					modal.ShowYesNoModal();
				} else {
					modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
					// The body text depends on whether a unit is already set: overwrite versus
					// first set.
					if (monsterDocument.has("unit_id")) {
						modal.SetBody(string.Format(Localization.instance.Get("COMMON_INFO_OVERWITE_CONF"), row.document.s("name"), monsterDocument.s("name")));
					} else {
						modal.SetBody(string.Format(Localization.instance.Get("COMMON_INFO_SET_CONF"), row.document.s("name"), monsterDocument.s("name")));
					}
					
					var url = string.Format("/user_monsters/on?uuid={0}&unit_id={1}", monsterDocument.s("uuid"), row.document.s("id"));
					modal.SetCallback(url, (JSONObject _json) => {
						common.CurrentPageCloseAndBack();
					});
					modal.ShowYesNoModal();
				}
				selected = false;
			});
		}
	}
	
	
	private void UnitButtonLongPress()
	{
		// A long press does nothing without a set unit; unlike the tap path, its callback neither
		// closes nor leaves the page.
		if (0 < this.unitDocument.Count) {
			var modal = common.modal;
			modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
			modal.SetBody(
				string.Format(Localization.instance.Get("C_USERMONSTERDETAIL_INFO_MONSTER_TAKE_OFF_CONF_2"), this.unitDocument.s ("name"), this.monsterDocument.s ("name")));
			
			var url = string.Format ("/user_monsters/off?uuid={0}&unit_id={1}", this.monsterDocument.s ("uuid"), this.unitDocument.s ("id"));
			modal.SetCallback(url);
			modal.ShowYesNoModal();
		}
	}
	
	
	private void OnPowerupButton()
	{
		// The power-up modal is parented to this page; when it finishes, the record is fetched
		// again and OnShow reruns, which reloads documents, labels and charts.
		var obj = (GameObject)GameObject.Instantiate(monsterPowerupModalPrefab);
		obj.transform.parent = transform;
		
		var powerupModal = obj.GetComponent<MonsterPowerupModal>();
		powerupModal.Init(monsterDocument, this);
		powerupModal.Show(() => {
			LoadMonsterDocument();
			StartCoroutine(OnShow());
		});
	}
	
	
	private void OnGuildButton()
	{
		var guild = common.cache.Get("guild");
		PageMessage pageMessage = null;
		// A non-empty guild document opens GuildDeck with this monster's uuid; otherwise the
		// not-joined guild page is shown.
		if (0 < guild.Count) {
			pageMessage = new PageMessage("name=GuildDeck&base=Common/Pages/GuildDeck&method=Stack&monster_id=" + monsterDocument.s("uuid"));
		} else {
			pageMessage = new PageMessage("name=GuildTopNotJoined&base=Common/Pages/GuildTopNotJoined");
		}
		common.ShowPage(pageMessage);
	}
	
	
	private void OnSellButton()
	{
		// Protected monsters return before any modal is built.
		if (monsterDocument.b("protected", false)) {
			return;
		}
		
		common.modal.Init(Localization.instance.Get("COMMON_TITLE_SELL_CONF"), true);
		// The user's current gacha_point, formatted with N0, is shown alongside the monster's
		// price in the confirmation.
		var gachaPoint = common.cache.Get("user").i("gacha_point").ToString("N0");
		
		common.modal.SetBody(string.Format(
			Localization.instance.Get("C_USERMONSTERDETAIL_INFO_MONSTER_SELL_CONF"),monsterDocument.s("name"), monsterDocument.s("price"), gachaPoint));
		
		string url = "/user_monsters/sell?";
		// The uuids[] array parameter carries this single uuid.
		url += string.Format("uuids[]={0}", monsterDocument.s("uuid"));
		
		common.modal.SetCallback(url, (JSONObject _json) => {
			common.CurrentPageCloseAndBack();
		});
		common.modal.ShowYesNoModal();
	}
	
	
	private void OnProtectButton()
	{
		var modal = common.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		
		string info = string.Empty;
		if (monsterDocument.b("protected", false)) {
			info = string.Format(Localization.instance.Get("COMMON_UNLOCK_CONF"), monsterDocument.s("name"));
		} else {
			info = string.Format(Localization.instance.Get("COMMON_LOCK_CONF"), monsterDocument.s("name"));
		}
		modal.SetBody(info);
		
		// The request asks for the opposite of the current flag: a protected monster sends
		// protected=false, an unprotected one protected=true.
		var protect = monsterDocument.b("protected", false) ? "false" : "true";
		var url = string.Format("/user_monsters/protect?uuids[]={0}&protected={1}", monsterDocument.s("uuid"), protect);
		modal.SetCallback(url);
		modal.ShowYesNoModal();
	}
}
