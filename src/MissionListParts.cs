/*
 * Rebuilds a mission list from cached data. It clears old rows, resolves the data key and picks a
 * sub-document, then runs the base class's load and reposition steps. Finally it shows the first
 * row's category name in the header.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionListParts : ListParts
{
	public bool receiveButtonClicked = false;
	public GameObject noRecordGo;

	protected override bool ShowNoRecordLabelGo()
	{
		noRecordGo.SetActive(true);

		return true;
	}

	public override void LoadListRows ()
	{
		noRecordGo.SetActive(false);

		RemoveListRows ();

		if (dataKey == string.Empty)
			dataKey = option.s ("data_key", string.Empty);

		// An empty key or "-" means there is no data. The method returns with no rows and with the
		// no-record object still hidden.
		if (dataKey == string.Empty || dataKey == "-")
			return;

		string subDataKey = string.Empty;
		if (page.pageMessage.data.ContainsKey ("subDataKey") == true)
		{
			// The page message value names an option field, and that field's string selects the
			// sub-document inside the cached data.
			subDataKey = option.s (page.pageMessage.data["subDataKey"], string.Empty);
		}
		Document document = common.cache.Get (dataKey).doc (subDataKey);

		Document rowConfig = option.doc ("row_config");
		document = BeforeLoadListRows (document);
		LoadListRowsCore (document, rowConfig);
		AfterLoadListRows ();

		page.common.StartPageCoroutine (UpdateContentsDelay ());
		GridRepositionNow();
		AfterGridReposition();

		List<Document> docs = document.docs();
		if (docs.Count > 0)
		{
			common.header.titleRightLabel.text = docs[0].doc("category").s("name", string.Empty);
		}
	}
}
