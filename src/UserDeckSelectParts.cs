/*
 * A party selection carousel that builds one row per party, with its units in a two-column grid
 * and the party's SP total. It remembers the centered row's name in centerGoId and under a
 * PlayerPrefs key. ShowPageAdditionalQuery saves that name and builds the next page's query from
 * it and every cached unit id. ChangePartyClick opens the UserDecks page stacked, passing the
 * clicked row's number as center_id. lastActivePlayerPrefsKey is set only in LoadListRowsCore, so
 * that method has to run before the others read the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserDeckSelectParts : SelectListParts
{
	public Transform gridTr;
	[HideInInspector]
	public string centerGoId;
	private string lastActivePlayerPrefsKey;
	
	public override string ShowPageAdditionalQuery()
	{
		// The centered row name is written to PlayerPrefs before the query is built, so the last
		// chosen party is remembered between sessions.
		PlayerPrefs.SetString(lastActivePlayerPrefsKey, centerOnChild.centeredObject.name);
		PlayerPrefs.Save ();

		Document docUserUnits = common.cache.Get("user_units");
		
		string unitIds = string.Empty;
		foreach( Document docUserUnit in docUserUnits.docList )
		{
			// Builds a comma-joined id list such as "10,12," and then trims the last comma. With
			// no cached units the string stays empty, and Substring(0, -1) throws.
			unitIds = unitIds + docUserUnit.s("id", string.Empty)+ ",";
		}
		
		// 最後のカンマ除去
		unitIds = unitIds.Substring(0, unitIds.Length - 1);
		
		// A centered row "002" with units 10 and 12 gives "party_id=002&unit_ids=10,12".
		return "party_id=" + centerOnChild.centeredObject.name + "&unit_ids=" + unitIds;
	}
	
	protected override void AfterCenterOnChild()
	{
		base.AfterCenterOnChild();
		centerGoId = centerOnChild.centeredObject.name;
	}
	
	public override IEnumerator OnPrepareReshow()
	{
		// On reshow, the list re-centers on the remembered row if it still exists. Otherwise
		// centerGoId is reloaded from PlayerPrefs without centering now.
		Transform _centerTr = gridTr.Find(centerGoId);
		if ( _centerTr != null ) {
			CenterRow( _centerTr.gameObject );
			PlayerPrefs.SetString(lastActivePlayerPrefsKey, _centerTr.name);
			PlayerPrefs.Save();
		}
		else {
			centerGoId = PlayerPrefs.GetString(lastActivePlayerPrefsKey);
		}
				
		yield break;
	}
	
	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		RemoveListRows();
		
		foreach ( Transform _childTr in gridTr  )
		{
			GameObject.Destroy(_childTr.gameObject);
		}
		
		// The key defaults to lastActivePartyId unless the option supplies playerprefs_key, which
		// lets separate screens remember separate selections.
		lastActivePlayerPrefsKey = !option.has("playerprefs_key") ? "lastActivePartyId" : option.s("playerprefs_key", string.Empty);		
		
		GameObject partyRowPrefab = Resources.Load(option.s("row_prefab_name", String.Empty)) as GameObject;
		GameObject rowPrefab = Resources.Load("Common/Piece/UserUnitRectangleRow") as GameObject;
		
		// PlayerPrefs fills centerGoId only when it is unset, so a name set by AfterCenterOnChild
		// or ChangePartyClick takes precedence.
		if (string.IsNullOrEmpty(centerGoId)) {
			centerGoId = PlayerPrefs.GetString(lastActivePlayerPrefsKey);
		}
		
		GameObject temporaryGo = null;
		int num = 1;
		foreach(KeyValuePair<string, Document> row in _document.docHash("parties")){
			GameObject go = common.InstantiateByRatio(partyRowPrefab, grid.transform.position, grid.transform.rotation, false) as GameObject;
			// Rows are named by a 1-based three-digit index, and centerGoId is matched against
			// these names, not against the party keys.
			go.name = string.Format("{0:D3}", num++);
			go.transform.parent = grid.transform;
			Vector3 localPosition = go.transform.localPosition;
			localPosition.z = 0;
			go.transform.localPosition = localPosition;
			go.transform.localScale    = new Vector3 (1f, 1f, 1f);
			grid.cellWidth = 194F;
			
			// リストボタンのTargetGameObjectを差し替え
			UIButtonMessage[] buttonMessages = go.GetComponentsInChildren<UIButtonMessage>(true);
			// Every button in the row, including inactive ones, now targets this object, so their
			// messages such as ChangePartyClick reach this component.
			foreach(UIButtonMessage buttonMessage in buttonMessages){
				buttonMessage.target = base.gameObject;
			}
			
			string _party_id = row.Key;
			Transform tr = go.transform;

			if( go.name == centerGoId )
			{
				temporaryGo = tr.gameObject;
			}
			
			Dictionary<int, Document> strengthUnits = new Dictionary<int, Document>();
			int totalBonusSp = 0;
			
			int indexNum = 0;
			foreach(JSONObject id in row.Value.json.list ){
				string _unit_id = id.str;
				Document unitRow = common.cache.FindByKey("user_units", "id", _unit_id);
				GameObject unitPartsGo = (GameObject)common.InstantiateByRatio(rowPrefab);
				unitPartsGo.transform.parent = tr;
				localPosition = tr.localPosition;
				// Units form two columns at x=-42 and x=42, in rows 40 apart from y=30. Index 3
				// goes to x=42, y=-10.
				localPosition.x = ( -42 + ( (indexNum % 2)* 84) );
				localPosition.y = 30f - ( Mathf.Floor( indexNum / 2 ) * 40f );
				localPosition.z = -1f;
				unitPartsGo.transform.localPosition = localPosition;
				
				unitPartsGo.transform.localScale = Vector3.one;
				
				ListRowBase _rowBase = unitPartsGo.GetComponent<ListRowBase>();
				_rowBase.document = unitRow;
				_rowBase.list = this;
				_rowBase.SetOption(_rowOption);
				_rowBase.UpdateContents();
				_rowBase.vals["party_id"] = _party_id;
				_rowBase.vals["party_index"] = indexNum++;
				rows.Add(_rowBase);
				
				// SP付与数を計算しておく
				totalBonusSp += unitRow.i("bonus_sp", 0);
				// Only non-null unit rows count toward the country bonus, while bonus_sp is summed
				// for all of them.
				if( unitRow.json.type != JSONObject.Type.NULL )
				{
					strengthUnits.Add(int.Parse(_unit_id), unitRow);
				}
			}				
			float _bonusRate = Unit.CalcCountrySpBonusRate( strengthUnits, false );
			// The multiplier is applied only when it exceeds 1.0; a rate of 1.1 on 200 gives 220.
			if(_bonusRate > 1.0f) {
				totalBonusSp = Mathf.RoundToInt(totalBonusSp * _bonusRate);
			}
				
			// The tab shows the localized party word followed by the party key, not the row name.
			tr.Find("TabLabel").GetComponent<UILabel>().text = Localization.instance.Get("C_USERDECKSELECTPARTS_CONST_PARTY") + _party_id;
			tr.Find("SpBonusLabel").GetComponent<UILabel>().text = totalBonusSp.ToString();
		}
		
		SetIndicator(num-1);
		CenterRow(temporaryGo);
	}
		
	/// <summary>
	/// パーティー切替ボタン押下処理
	/// </summary>
	public void ChangePartyClick(GameObject go)
	{
		// The button's parent is the row, so centerGoId becomes a row name like "002", which is
		// passed on as center_id 2.
		centerGoId = go.transform.parent.name;
		int clickPartyId = int.Parse(centerGoId);
		
		var message = new PageMessage( "name=UserDecks&method=Stack&center_id="+ clickPartyId );
		common.ShowPage(message, null);
	}	
}
