/*
 * Fills one album-style row with one piece per entry in `documents` and hides the piece slots left
 * over.
 */
using UnityEngine;

public class StoryListRow : AlbumListRow
{
	public override void LoadListRows(ListParts _list, Document _option, AlbumButtonsListComponent _buttonsComponent, DisplayButtonListComponent _displayComponent)
    {
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		int count = pieceLists.Count;
		for(int i = 0; i < count; i++)
		{
			PieceListRowBase pieceList = pieceLists[i];

			// With 4 slots and 3 documents, slots 0–2 are filled and shown, and slot 3 is hidden.
			if(i < documents.Count)
			{
				pieceList.gameObject.SetActive(true);
				pieceList.document = documents[i];
				pieceList.list = _list;
				pieceList.InitImages();
				pieceList.SetOption(_option);
				pieceList.UpdateContents();

				// Each shown piece is expected to carry a BoxCollider, whose center is moved to
				// (0, 0, 1).
				BoxCollider box = pieceList.GetComponent<BoxCollider>();
				box.center = new Vector3(0.0f, 0.0f, 1.0f);
			}
			else
			{
				pieceList.gameObject.SetActive(false);
			}
		}
    }
}
