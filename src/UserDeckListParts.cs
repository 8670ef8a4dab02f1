/*
 * Builds one row per party from the parties hash and fills each row with unit pieces. For each
 * party it also computes the SP bonus, the country-bonus popup text and the form-rank titles.
 * OnPrepare links to a UserDeckSelectParts on a parent QuestSelect page, so centering a party here
 * updates that component's centerGoId. A center_id in the page message picks the party to center
 * and is removed once read. After each centering, the camera's sendMessageTarget becomes the
 * centered row's Popup object, which carries the UserDeckListPopup component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserDeckListParts : SelectListParts
{
	public Transform gridTr;	
	UserDeckSelectParts questDeckPageParts = null;
	
	public override IEnumerator OnPrepare()
	{
		// Only a parent page of type QuestSelect is searched; otherwise questDeckPageParts stays
		// null and AfterCenterOnChild skips it.
		if (page.parentPage != null && page.parentPage.type == "QuestSelect") {
			UserDeckSelectParts _questDeckPageParts = page.parentPage.GetComponentInChildren<UserDeckSelectParts>();
			if (_questDeckPageParts != null) {
				questDeckPageParts = _questDeckPageParts;
			}
		}
		yield break;		
	}

	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		RemoveListRows();
		
		// Destroys every child under gridTr as well as the tracked rows before rebuilding.
		foreach ( Transform _childTr in gridTr  )
		{
			GameObject.Destroy(_childTr.gameObject);
		}
		
		string _pageCenterPowerPartyId = string.Empty;
		
		if ( page.pageMessage.data.ContainsKey( "center_id" )){
			_pageCenterPowerPartyId = page.pageMessage.data["center_id"];
			// The key is removed once read, so a later reload using the same page message does not
			// center on it again.
			page.pageMessage.data.Remove("center_id");
		}
		
		GameObject temporaryGo = null;
		GameObject partyRowPrefab = Resources.Load(option.s("row_prefab_name", String.Empty)) as GameObject;
		GameObject rowPrefab = Resources.Load("Common/Piece/UserUnitListRow") as GameObject;
		int num = 1;
		foreach(KeyValuePair<string, Document> row in _document.docHash("parties")){
			GameObject go = common.InstantiateByRatio(partyRowPrefab) as GameObject;
			// Rows are named by a 1-based three-digit index, so the third party becomes "003".
			// These names are what AfterCenterOnChild hands to the select parts as centerGoId. num
			// ends one past the party count.
			go.name = string.Format("{0:D3}", num++);
			go.transform.parent = grid.transform;
			Vector3 localPosition = go.transform.localPosition;
			localPosition.z = 0;
			go.transform.localPosition = localPosition;
			go.transform.localScale    = new Vector3 (1f, 1f, 1f);
			
			string _party_id = row.Key;
			Transform tr = go.transform;
			
			// center_id is compared with the party key, not with the row name.
			if( _party_id == _pageCenterPowerPartyId )
			{
				temporaryGo = tr.gameObject;
			}
			
			Dictionary<string, int> formRankNames = new Dictionary<string, int>();
			Dictionary<int, Document> strengthUnits = new Dictionary<int, Document>();
			
			int totalBonusSp = 0;
			
			int indexNum = 0;
			// Each entry in the party's JSON list is a unit id string, which is looked up in the
			// user_units cache.
			foreach(JSONObject id in row.Value.json.list ){
				string _unit_id = id.str;
				Document unitRow = common.cache.FindByKey("user_units", "id", _unit_id);
				GameObject unitPartsGo = (GameObject)common.InstantiateByRatio(rowPrefab);
				unitPartsGo.transform.parent = tr;
				localPosition = tr.localPosition;
				// Units sit in a horizontal strip 73 apart starting at x=-179, so index 0 is at
				// -179 and index 4 is at 113.
				localPosition.x = -179 + (indexNum * 73);
				localPosition.y = 1f;
				localPosition.z = -1f;
				unitPartsGo.transform.localPosition = localPosition;
				BoxCollider boxCollider = unitPartsGo.GetComponent<BoxCollider>();
				boxCollider.center = new Vector3(0f,0f,2f);
				ListRowBase row_base = unitPartsGo.GetComponent<ListRowBase>();
				row_base.document = unitRow;
				row_base.list = this;
				row_base.SetOption(_rowOption);
				row_base.UpdateContents();
				row_base.vals["party_id"] = _party_id;
				row_base.vals["party_index"] = indexNum++;
				rows.Add(row_base);
				
				// CutIn生成用にSP付与数をここで計算しておく
				totalBonusSp += unitRow.i("bonus_sp", 0);
				// bonus_sp is summed for every unit, with 0 when absent, but only units whose
				// cache row is not JSON null enter strengthUnits for the country calculations.
				// int.Parse throws on a non-numeric id, and Add throws if one unit id appears
				// twice in a party.
				if( unitRow.json.type != JSONObject.Type.NULL )
				{
					strengthUnits.Add(int.Parse(_unit_id), unitRow);
				}
				
				// 形態ランク判定
				if( unitRow.s("form_rank", string.Empty) != string.Empty )
				{
					// Counts units per form_rank value; two forward units give
					// formRankNames["forward"] = 2, which the requirement check below reads.
					if ( formRankNames.ContainsKey (unitRow.s ("form_rank", string.Empty)) == false ) {
						formRankNames [unitRow.s ("form_rank", string.Empty)] = 0;
					}
					formRankNames [unitRow.s ("form_rank", string.Empty)] += 1;
				}
			}
			
			// The same rate is computed twice. With true, its integer part becomes
			// sameCountryCount, shown as "(+N%)". With false, it is the multiplier for
			// totalBonusSp: a multiplier of 1.2 on a sum of 105 rounds to 126.
			float bonusRate = Unit.CalcCountrySpBonusRate(strengthUnits, true);
			int sameCountryCount = (int)bonusRate;
			float bonusSpRate = Unit.CalcCountrySpBonusRate(strengthUnits,false);
			
			// With a country bonus, the SP label sits at y=-57.5 and the bonus title, value and
			// second divider are shown. Without one, the label drops to -64.5 and those three are
			// hidden.
			if(sameCountryCount > 0) 
			{
				totalBonusSp = Mathf.RoundToInt(totalBonusSp * bonusSpRate);
				
				// 国家に関する表示を行う
				// ボーナスSP
				tr.Find("SpBonusLabel").localPosition = new Vector3(183, -57.5f, -1);
				tr.Find("SpBonusLabel").GetComponent<UILabel>().text = totalBonusSp.ToString("N0");
				
				// 名称ラベル
				tr.Find("SameCountrySpBonusTitleLabel").gameObject.SetActive(true);
				
				// 数値ラベル
				tr.Find("SameCountrySpBonusLabel").gameObject.SetActive(true);
				tr.Find("SameCountrySpBonusLabel").GetComponent<UILabel>().text = String.Format("(+{0}%)", sameCountryCount.ToString());
				
				tr.Find("LineBase/LineTexture2").gameObject.SetActive(true);
				
			}
			else 
			{
				// 国家ボーナスを加算しない場合は、2段の情報を詰めて表示する
				tr.Find("SpBonusLabel").localPosition = localPosition = new Vector3(183, -64.5f, -1);
				
				tr.Find("SpBonusLabel").GetComponent<UILabel>().text = totalBonusSp.ToString("N0");
				tr.Find("SameCountrySpBonusTitleLabel").gameObject.SetActive(false);
				
				tr.Find("SameCountrySpBonusLabel").gameObject.SetActive(false);
				tr.Find("LineBase/LineTexture2").gameObject.SetActive(false);
			}
			
			// 国家ボーナス表示
			string countryPopup = string.Empty;
			// The popup background starts 68 high and grows 16 per country line, so three lines
			// give 116. With no lines the popup text stays empty, which UserDeckListPopup treats
			// as nothing to show.
			int bgHeight = 68;
			List<string> countryDetailList = Unit.CountryCountDetail(strengthUnits);
			if ( 0 < countryDetailList.Count ){
				countryPopup += Localization.instance.Get("USER_DECK_COUNTRY_BONUS_POPUP_TITLE") + "\n";
				foreach ( string _tmpStrength in countryDetailList )
				{
					countryPopup += _tmpStrength + "\n";
					bgHeight += 16;
				}
				countryPopup += String.Format("\n{0}{1}", 
												Localization.instance.Get( "C_COMMON_BONUS_SP" ),
												String.Format(" + {0}%", (int)bonusRate)
											);
			}
			tr.Find("Popup").GetComponent<UserDeckListPopup>().labelCountryBonus.text = countryPopup;
			tr.Find("Popup/CountryBonusPopup/BGBase/BGSprite").localScale = new Vector3(300, bgHeight, 1);
			
			// 形態ランクの表示
			List<string> formRankTitlelist = new List<string>();
			List<string> formRankSetNamelist = new List<string>();
			List<string> formRankPopuplist = new List<string>();
			int popBgHeight = 0;
			
			// Each set_name yields at most one match: the first rank in cache order whose
			// requirements are met claims the set, and later ranks of that set are skipped.
			foreach (Document formRankrow in SingletonAppMonoBehaviour<Common>.instance.cache.Get("unit_form_ranks").docs())
			{
				// 同じセットのものはすでに決まっているのでスキップ
				if (formRankSetNamelist.Contains(formRankrow.s("set_name", string.Empty))) {
					continue;
				}
				
				bool isUnit = true;
				// 各部の条件を満たしているか確認
				string[] strSet = new string[]{"forward", "middle","back"};
				foreach(string str in strSet){
					// Only positions listed in require are checked. A position missing from
					// formRankNames fails any requirement, and requiring forward 2 with one
					// forward unit also fails.
					if (formRankrow.doc("require").has(str)) {
						if (formRankNames.ContainsKey(str) == false || formRankNames[str] < formRankrow.doc("require").i(str, 0)){
							isUnit = false;
							break;
						}
					}
				}
				
				if( isUnit ){
					formRankTitlelist.Add(formRankrow.s("name", string.Empty));
					formRankSetNamelist.Add(formRankrow.s("set_name", string.Empty));
					formRankPopuplist.Add(String.Format("[{0}]\n{1}", formRankrow.s("name", string.Empty), formRankrow.s("description", string.Empty)));
					// The desc_height of each matched rank is summed to size the form-rank popup
					// background.
					popBgHeight += formRankrow.i("desc_height", 0);
				}
			}
			
			// 表示
			int getPopCount = formRankTitlelist.Count;
			// Only 0, 1 or 2 matches are laid out; with three or more, no case runs.
			switch (getPopCount) {
				case 0:
					// 該当無しの場合
					tr.Find ("FormRankLabel1").gameObject.SetActive (true);
					tr.Find ("FormRankLabel2").gameObject.SetActive (false);
					tr.Find ("LineBase/LineTexture1").gameObject.SetActive (false);
					tr.Find ("FormRankLabel1").GetComponent<UILabel>().text = Localization.instance.Get("USER_DECK_NO_FORM_RANK");
					
					tr.Find ("FormRankLabel1").localPosition = new Vector3 (183, 15, -1);
					
					// popはなし
					break;
				case 1:
					tr.Find ("FormRankLabel1").gameObject.SetActive (true);
					tr.Find ("FormRankLabel2").gameObject.SetActive (false);
					tr.Find ("LineBase/LineTexture1").gameObject.SetActive (false);
					tr.Find ("FormRankLabel1").GetComponent<UILabel>().text = formRankTitlelist[0];
					
					tr.Find ("FormRankLabel1").localPosition = new Vector3 (183, 15, -1);
					
					tr.Find ("Popup").GetComponent<UserDeckListPopup>().labelFormRank.text = formRankPopuplist[0];
					
					// The background is the summed desc_height plus 20, with 16 more in the
					// two-match case for the blank line between entries.
					tr.Find ("Popup/FormRankPopup/BGBase/BGSprite").localScale = new Vector3 (300, popBgHeight + 20, 1);
					break;
				case 2:
					tr.Find ("FormRankLabel1").gameObject.SetActive (true);
					tr.Find ("FormRankLabel2").gameObject.SetActive (true);
					tr.Find ("LineBase/LineTexture1").gameObject.SetActive (true);
					tr.Find ("FormRankLabel1").GetComponent<UILabel>().text = formRankTitlelist[0];
					tr.Find ("FormRankLabel2").GetComponent<UILabel>().text = formRankTitlelist[1];
					
					tr.Find ("FormRankLabel1").localPosition = new Vector3 (183, 22, -1);
					
					tr.Find ("Popup").GetComponent<UserDeckListPopup>().labelFormRank.text = string.Format("{0}\n\n{1}", formRankPopuplist[0], formRankPopuplist[1]);
					
					tr.Find ("Popup/FormRankPopup/BGBase/BGSprite").localScale = new Vector3 (300, popBgHeight + 20 + 16, 1);
					break;
			}
			
			// パーティタブのテクスチャ
			string texturePartyUri = "Common/Textures/txt-pt"+int.Parse(_party_id).ToString("00");
			Texture largeTex = Resources.Load(texturePartyUri) as Texture;
			tr.Find ("TabLabel").GetComponent<UITexture>().mainTexture = largeTex;
		}


		// num - 1 is the number of parties built. CenterRow gets null when no party matched
		// center_id.
		SetIndicator(num-1);
		CenterRow(temporaryGo);
	}
	
	protected override void AfterCenterOnChild()
	{
		base.AfterCenterOnChild();
		if( questDeckPageParts != null )
		{
			// Keeps the select parts' centerGoId in step with the row centered here, so it can
			// find the same row when reshown.
			questDeckPageParts.centerGoId = centerOnChild.centeredObject.name;
		}
		// Taps and drags are directed at the centered row's Popup, so only that row's popups
		// respond.
		SingletonAppMonoBehaviour<AppCamera>.instance.sendMessageTarget = centerOnChild.centeredObject.transform.Find("Popup").gameObject;
	}
}
