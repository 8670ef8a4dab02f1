/*
 * Rebuilds the campaign list. It clears rows through RemoveListRows and destroys the children of
 * gridTr. It then instantiates the CampaignListRow2 prefab for each document under grid, and sets
 * the pager count. _rowOption is not read.
 */
using UnityEngine;

public class CampaignSelectListParts : SelectListParts
{
	public Transform gridTr;

	public override void LoadListRowsCore(Document _document, Document _rowOption)
	{
		RemoveListRows();

		foreach (Transform tr in gridTr)
		{
			Destroy(tr.gameObject);
		}

		GameObject rowPrefab = Resources.Load("Common/PageParts/List/CampaignListRow2") as GameObject;
		// Starts at 1 so rows are named 001, 002 and so on. Three documents leave it at 4, and the
		// pager receives 3.
		int listRowCount = 1;

		foreach (Document listRowDocument in _document.docList)
		{
			GameObject listRowGo = common.InstantiateByRatio(rowPrefab) as GameObject;
			listRowGo.name = string.Format("{0:D3}", listRowCount++);
			listRowGo.transform.parent = grid.transform;
			// Keeps the prefab's x and y and zeroes only z.
			Vector3 v = listRowGo.transform.localPosition;
			v.z = 0;
			listRowGo.transform.localPosition = v;
			listRowGo.transform.localScale = new Vector3(1, 1, 1);
			ListRowBase listRow = listRowGo.GetComponent<CampaignListRow2>();
			listRow.document = listRowDocument;
			listRow.list = this;
			listRow.UpdateContents();
		}

		SetPagerCounter(listRowCount - 1);
	}
}
