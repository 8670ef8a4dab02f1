/*
 * Shows album entries as horizontal pages of rowsPerPage documents each. Loading runs the entries
 * through any filter components, cuts them into pages and creates an empty base object per page
 * under the grid. Row prefabs are created only for pages 1 to MAX_PAGE + 1. After each page turn,
 * UpdateRows keeps rows only for pages within MAX_PAGE of the centre page. It reuses one row
 * object that went out of range for a newly needed edge page. Deck unit ids are gathered before
 * every load.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class AlbumSelectParts : SelectListParts
{
	private List<Transform> baseTransforms = new List<Transform>();
	private const int MAX_PAGE = 2;
	private Document rowOption;
	private GameObject rowPrefab;

	private AlbumButtonsListComponent buttonsComponent_;
	/// <summary>
	/// The component is looked up lazily and cached once found; if several match, the last one
	/// wins. While none exists, each access searches again and returns null.
	/// </summary>
	private AlbumButtonsListComponent buttonsComponent
	{
		get
		{
			if (buttonsComponent_ == null)
			{
				foreach (ListComponentBase listComponent in components)
				{
					if(listComponent is AlbumButtonsListComponent)
					{
						buttonsComponent_ = (AlbumButtonsListComponent)listComponent;
					}
				}
			}
			return buttonsComponent_;
		}
	}

	private DisplayButtonListComponent displayComponent_;
	private DisplayButtonListComponent displayComponent
	{
		get
		{
			if (displayComponent_ == null)
			{
				foreach (ListComponentBase listComponent in components)
				{
					if(listComponent is DisplayButtonListComponent)
					{
						displayComponent_ = (DisplayButtonListComponent)listComponent;
					}
				}
			}
			return displayComponent_;
		}
	}

	public Dictionary<int, AlbumListRow> albumListRows = new Dictionary<int, AlbumListRow>();
	private Dictionary<int, List<Document>> documents = new Dictionary<int, List<Document>>();

	public List<Document> filteredDocuments = new List<Document>();

	public int rowsPerPage = 12;

	public List<string> deckUnitIds;

	public GameObject noRecordGo;

	/// <summary>
	/// Page numbers are padded to five digits, so page 3 is named "00003".
	/// </summary>
	protected override string nameStyle
	{
		get
		{
			return "{0:D5}";
		}
	}

	public override IEnumerator OnShow()
	{
		SetCenterOnChild();

		yield return false;
	}

	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		noRecordGo.SetActive(false);
		rowOption = _rowOption;
		MultiFilterButtonListComponent filter = null;
		MultiFilterAndSorterButtonListComponent filterAndSorterList = null;
		// The multi-filter is applied first and the filter-and-sorter works on its output.
		foreach (ListComponentBase listComponent in components)
		{
			if(listComponent is MultiFilterButtonListComponent)
			{
				filter = (MultiFilterButtonListComponent)listComponent;
			}
			if(listComponent is MultiFilterAndSorterButtonListComponent)
			{
				filterAndSorterList = (MultiFilterAndSorterButtonListComponent)listComponent;
			}
		}

		rowPrefab = Resources.Load(option.s("row_prefab_name")) as GameObject;
		
		baseTransforms = new List<Transform>();
		albumListRows = new Dictionary<int, AlbumListRow>();
		documents = new Dictionary<int, List<Document>>();
		
		List<Document> _docList = _document.docList;
		
		if (filter != null)
		{
			_docList = filter.FilterListDocuments(_docList);
		}

		if (filterAndSorterList != null)
		{
			_docList = filterAndSorterList.FilterAndSort(_docList);
		}

		filteredDocuments = _docList;
		
		int _i = 0;
		GameObject centerRowGo = null;
		
		// An empty result hides both arrows, shows the no-record object and turns off the list's
		// collider so it cannot be swiped.
		if (_docList.Count <= 0)
		{
			leftArrowGo.SetActive(false);
			rightArrowGo.SetActive(false);

			noRecordGo.SetActive(true);

			this.transform.collider.enabled = false;
		}
		else
		{
			this.transform.collider.enabled = true;
		}

		// For example, 30 documents at 12 per page give page 1 with 12, page 2 with 12 and page 3
		// with 6, and _i ends at 3.
		while(_docList.Count > 0)
		{
			_i++;
			List<Document> _doc = _docList.Take(rowsPerPage).ToList();
			_docList = _docList.Skip(rowsPerPage).ToList();
			documents.Add(_i, _doc);
			
			GameObject _baseGo = new GameObject();
			_baseGo.name = string.Format(nameStyle, _i);
			_baseGo.transform.parent = grid.transform;
			_baseGo.transform.localPosition = Vector3.zero;
			baseTransforms.Add(_baseGo.transform);
			
			if(centerRowGo == null)
			{
				centerRowGo = _baseGo;
			}
			
			// Pages beyond MAX_PAGE + 1 (page 4 onward here) get only a base object; their rows
			// are created later by UpdateRows.
			if(_i > MAX_PAGE + 1)
			{
				continue;
			}
			
			CreateRow(_i);
		}
		
		// The list always starts centred on page 1, whose base object is centerRowGo; that is null
		// when nothing matched.
		centerNo = 1;
		SetPagerCounter(_i);

		CenterRow(centerRowGo);
	}
	
	private void CreateRow(int _i, GameObject _obj = null)
	{
		if(_obj == null)
		{
			_obj = common.InstantiateByRatio(rowPrefab) as GameObject;
		}
		
		_obj.name = string.Format(nameStyle, _i);
		// Pages are numbered from 1, while baseTransforms is indexed from 0.
		_obj.transform.parent = baseTransforms[_i - 1];
		_obj.transform.localScale = new Vector3(1f, 1f, 1f);
		_obj.transform.localPosition = Vector3.zero;
		
		AlbumListRow albumListRow = _obj.GetComponent<AlbumListRow>();
		albumListRow.documents = documents[_i];
		albumListRow.LoadListRows(this, rowOption, buttonsComponent, displayComponent);
		// Dictionary.Add throws on a duplicate key, so a row may only be created for a page that
		// has none yet; UpdateRows checks this first.
		albumListRows.Add(_i, albumListRow);
	}
	
	protected override void AfterGoLeft()
	{
		UpdateRows();
	}
	
	protected override void AfterGoRight()
	{
		UpdateRows();
	}
	
	private void UpdateRows()
	{
		// For centerNo 5 with 8 pages, the window is pages 3 to 7.
		int _prev = Mathf.Max(1, centerNo - MAX_PAGE);
		int _next = Mathf.Min(documents.Values.Count, centerNo + MAX_PAGE);
		
		GameObject _obj = null;
		
		// Each row outside the window is removed from the map. The first one found is kept in _obj
		// for reuse and the rest are destroyed.
		for (int i = 1; i <= documents.Values.Count; i++)
		{
			if(_prev <= i && i <= _next)
			{
				continue;
			}
			
			if(albumListRows.ContainsKey(i))
			{
				if (_obj == null)
				{
					_obj = albumListRows[i].gameObject;
				}
				else
				{
					Destroy(albumListRows[i].gameObject);
				}
				
				albumListRows.Remove(i);
			}
		}
		
		// Only the two edge pages of the window are filled here, using the reused object when one
		// is available.
		if (!albumListRows.ContainsKey(_prev))
		{
			if (_obj != null)
			{
				CreateRow(_prev, _obj);
				_obj = null;
			}
			else
			{
				CreateRow(_prev);
			}
		}
		
		if (!albumListRows.ContainsKey(_next))
		{
			if (_obj != null)
			{
				CreateRow(_next, _obj);
				_obj = null;
			}
			else
			{
				CreateRow(_next);
			}
		}
		
		// A reused object that no edge page needed is destroyed.
		if(_obj != null)
		{
			Destroy(_obj);
		}
	}
	
	/// <summary>
	/// Destroying each base object also removes the row under it. The page documents stay until the
	/// next load replaces them.
	/// </summary>
	public override void RemoveListRows() {
		
		foreach (Transform t in baseTransforms)
		{
			if(t != null)
			{
				Destroy(t.gameObject);
			}
		}
		baseTransforms = new List<Transform>();
		albumListRows = new Dictionary<int, AlbumListRow>();
	}

	public override Document BeforeLoadListRows(Document _document)
	{
		SetDocumentData();
		return _document;
	}

	/// <summary>
	/// Collects every string entry from each party in the cached user_decks document; entries that
	/// are not strings are skipped.
	/// </summary>
	private void SetDocumentData()
	{
		deckUnitIds = new List<string>();

		Document _deck = common.cache.Get("user_decks");
		foreach (KeyValuePair<string, Document> _pair in _deck.docHash("parties"))
		{		
			foreach (JSONObject _data in _pair.Value.json.list)
			{
				if(_data.str != null)
				{
					deckUnitIds.Add(_data.str);
				}
			}
		}
	}
}
