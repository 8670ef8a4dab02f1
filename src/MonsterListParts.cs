/*
 * Rebuilds a monster list from the cached document under the data key, passing an empty row config
 * to the base loader. The no-record object stays hidden until the base class calls
 * ShowNoRecordLabelGo.
 */
using UnityEngine;

public class MonsterListParts : ListParts
{
	public int totalCount=0;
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

	public override void LoadListRows ()
	{
		noRecordGo.SetActive(false);

		RemoveListRows ();

		if (dataKey == string.Empty)
			dataKey = option.s ("data_key", string.Empty);

		if (dataKey == string.Empty || dataKey == "-")
			return;

		Document document = common.cache.Get (dataKey);
		// Counts the cached rows before BeforeLoadListRows can change the document.
		totalCount = document.Count;

		document = BeforeLoadListRows (document);
		LoadListRowsCore (document, new Document());
		AfterLoadListRows ();

		page.common.StartPageCoroutine (UpdateContentsDelay ());
		GridRepositionNow();
		AfterGridReposition();
	}
}
