/*
 * A unit list that loads its rows from the cache entry named by dataKey, records how many entries
 * there are, and shows a no-record object when the base class asks for it.
 */
using UnityEngine;

public class UnitListParts : ListParts
{
	public int	totalCount;
	private int leaderUnitId = 0;
	private int helpUnitId = 0;
	
	private ButtonsListComponentBase _component = null;
	
	public GameObject noRecordGo;
	
	protected override bool ShowNoRecordLabelGo()
	{
		noRecordGo.SetActive(true);
		return true;
	}

	protected override bool FilterByList(Document _doc)
	{
		return false;
	}
	public override void LoadListRows()
	{
		noRecordGo.SetActive(false);
		
		RemoveListRows();
		// dataKey falls back to the option's data_key only when unset. An empty or "-" key leaves
		// the list empty, with the no-record object hidden.
		if (dataKey == string.Empty) {
			dataKey = option.s("data_key", string.Empty);
		}
		if (dataKey == string.Empty || dataKey == "-") {
			return;
		}
		
		Document doc = common.cache.Get( dataKey );
		// totalCount is read before BeforeLoadListRows, so it counts the raw cache entries.
		totalCount = doc.Count;
		doc = BeforeLoadListRows(doc);
		LoadListRowsCore(doc, new Document());
		AfterLoadListRows();
		
		page.common.StartPageCoroutine(UpdateContentsDelay());
		GridRepositionNow();
		AfterGridReposition();
	}

}
