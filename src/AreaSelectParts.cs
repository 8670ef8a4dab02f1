/*
 * Lists areas as horizontal pages sorted by id. Each area row holds its quest buttons and a clear
 * percentage. If the option has no data key, preparation jumps to the stage select page. Clicking
 * a row stacks the quest select page and remembers the parent page's message in Common. The
 * optional back button and CloseClick use that stored message to return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AreaSelectParts : SelectListParts
{
	public UIImageButton backButton;

	public override IEnumerator OnPrepare()
	{
		if(option.s("data_key") == string.Empty)
		{
			PageMessage _pageMessage = new PageMessage("name=StageSelect&base=Common/Pages/StageSelect");
			SingletonAppMonoBehaviour<Common>.instance.ShowPage(_pageMessage, null);
		}
		yield return false;
	}

	public override IEnumerator OnShow()
	{
		if(!firstTimeShow)
		{
			yield break;
		}

		// The back button appears only on the first show, and only when the constant is set, the
		// page has no parent and a parent message was stored earlier.
		if(common.cache.consts.has("show_area_back_button") && page.parentPage == null
		&& SingletonAppMonoBehaviour<Common>.instance.areaParentPageMessage != null)
		{
			backButton.transform.parent = page.transform.Find("HUD5");
			backButton.gameObject.SetActive(true);
			Vector3 _pos = backButton.gameObject.transform.localPosition;
			_pos.z = 0f;
			backButton.gameObject.transform.localPosition = _pos;
		}

		SetCenterOnChild();

		foreach (AreaListRow _areaRow in rows)
		{
			_areaRow.UpdateContents();
		}

		yield return false;
	}

	/// <summary>
	/// This hides the base OnPress. On release it clears every row's pushed button state before
	/// passing the event on.
	/// </summary>
	protected new void OnPress(bool _pressed)
	{
		if (!_pressed)
		{
			foreach (AreaListRow _row in rows)
			{
				_row.ReleaseAllListButtonPushed();
			}
		}

		base.OnPress(_pressed);
	}

	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		ListFilterComponent filter = transform.parent.Find("filter").GetComponent<ListFilterComponent>();
		ListFilterComponent questFilter = transform.parent.Find("quest_filter").GetComponent<ListFilterComponent>();

		GameObject rowPrefab = Resources.Load(option.s("row_prefab_name")) as GameObject;
		GameObject questRowPrefab = Resources.Load("Common/PageParts/List/QuestAreaButtonListRow") as GameObject;
		
		_document = filter.BeforeLoadListRows(_document);
		// Areas are sorted by ascending id.
		_document.docList.Sort((_doc1, _doc2) => {
			float id1 = (float)_doc1.i("id");
			float id2 = (float)_doc2.i("id");
			if (id1 < id2)
			{
				return -1;
			}
			else if (id2 < id1)
			{
				return 1;
			}
			
			return 0;
		});

		int _i = _document.docList.Count;
		GameObject _centerRowGo = null;
		
		foreach (Document _doc in _document.docList)
		{
			GameObject _obj = common.InstantiateByRatio(rowPrefab) as GameObject;
			// Names count down as rows are added, so for 3 areas the lowest id is named "003" and
			// the highest "001". _i ends at 0, which makes centerNo 1.
			_obj.name = string.Format("{0:D3}", _i--);
			_obj.transform.parent = this.grid.transform;
			
			Vector3 _localPosition = _obj.transform.localPosition;
			_localPosition.z = 0f;
			_obj.transform.localPosition = _localPosition;
			
			_obj.transform.localScale = new Vector3(1f, 1f, 1f);
			_obj.transform.localPosition = Vector3.zero;
			
			AreaListRow areaListRow = _obj.GetComponent<AreaListRow>();
			areaListRow.document = _doc;
			areaListRow.list = this;
			areaListRow.SetOption(_rowOption);

			areaListRow.areaDocument = _doc;
			
			rows.Add(areaListRow);
			rowsFadeInPanels.Add(areaListRow.GetComponent<UIPanel>());		

			// int.Parse throws if area_id is not a number. If no area matches, CenterRow receives
			// null.
			if(page.pageMessage.data.ContainsKey("area_id") && _doc.i("id") == int.Parse(page.pageMessage.data["area_id"]))
			{
				_centerRowGo = _obj;
			}

			Document quests = common.cache.Get(string.Format("quests_{0}", _doc.i("id")));
			// The total counts 3 clears per quest before the quest filter runs, so 4 quests give
			// 12, while the cleared count below covers only the filtered quests.
			int _totalClear = quests.docList.Count * 3;
			
			quests = questFilter.BeforeLoadListRows(quests);

			UIGrid grid = _obj.transform.Find("QuestGrid").GetComponent<UIGrid>();
			
			int _areaClear = 0;
			foreach (Document _doc2 in quests.docList)
			{
				GameObject _obj2 = common.InstantiateByRatio(questRowPrefab) as GameObject;
				// A higher id gives a lower name, so id 10 becomes "99989" and the sorted grid
				// places higher ids first.
				_obj2.name = string.Format("{0}", 99999 - _doc2.i("id"));
				_obj2.transform.parent = grid.transform;
				
				_localPosition = _obj.transform.localPosition;
				_localPosition.z = 0f;
				_obj.transform.localPosition = _localPosition;
				
				_obj2.transform.localPosition = Vector3.zero;
				
				AreaListButton qButton = _obj2.GetComponent<AreaListButton>();
				qButton.Init(_doc2, this);
				qButton.areaDoc = _doc;
				
				// Each difficulty adds at most 1 however often it was cleared.
				_areaClear += Mathf.Min(1, int.Parse(_doc2.s("normal_clear")));
				_areaClear += Mathf.Min(1, int.Parse(_doc2.s("hard_clear")));
				_areaClear += Mathf.Min(1, int.Parse(_doc2.s("very_hard_clear")));
			}
			
			grid.sorted = true;
			grid.repositionNow = true;
			
			// Integer percent rounded down, e.g. 7 of 12 gives 58; an area with no quests gives 0.
			areaListRow.percentage = (EncryptInt)(_totalClear > 0 ? _areaClear * 100 / _totalClear : 0);
		}
		
		centerNo = _i + 1;
		SetIndicator(_document.docList.Count);

		CenterRow(_centerRowGo);
	}
	
	public override Document BeforeLoadListRows(Document _document)
	{
		return _document;
	}

	public void RowClick(Document doc) {
		if (page.parentPage != null) {
			// This is stored before navigating so that CloseClick and the back button can return
			// here; it is null when this page has no parent.
			SingletonAppMonoBehaviour<Common>.instance.areaParentPageMessage = page.parentPage.pageMessage;
		} else {
			SingletonAppMonoBehaviour<Common>.instance.areaParentPageMessage = null;
		}

		PageMessage pgMsg = new PageMessage("name=QuestSelect&method=Stack");
		common.ShowPage(pgMsg, doc.doc(option.s("option_key")));
	}

	public void CloseClick() {
		PageMessage pgMsg = SingletonAppMonoBehaviour<Common>.instance.areaParentPageMessage;
		common.ShowPage(pgMsg, null);
	}
}
