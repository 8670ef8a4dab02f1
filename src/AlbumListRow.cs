/*
 * Fills one row of piece slots from the matching documents, in order, and hides the slots left
 * over. Each filled slot is bound to its document, refreshed and given status icons. When a
 * buttons component is present, the slot is matched to the current selection, and it is also
 * registered with the display component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbumListRow : MonoBehaviour
{
	public List<Document> documents;

	public List<PieceListRowBase> pieceLists;

	public virtual void LoadListRows(ListParts _list, Document _option, AlbumButtonsListComponent _buttonsComponent, DisplayButtonListComponent _displayComponent)
	{
		// Turning the object off and back on makes Unity run OnDisable and OnEnable again on the
		// row and its children.
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		for (int i = 0; i < pieceLists.Count; i++)
		{
			PieceListRowBase pieceListRowBase = pieceLists[i];
			if (i < documents.Count)
			{
				pieceListRowBase.gameObject.SetActive(true);
				pieceListRowBase.document = documents[i];
				pieceListRowBase.list = _list;
				pieceListRowBase.InitImages();
				pieceListRowBase.SetOption(_option);
				pieceListRowBase.UpdateContents();
				UpdateBatchSprite((UnitListRow)(object)pieceListRowBase, (AlbumSelectParts)(object)_list);
				// Unity's bool conversion of an Object is false for null or destroyed objects, so
				// this step is skipped when there is no buttons component.
				if ((bool)_buttonsComponent)
				{
					// Selection is restored from selectedDocuments, and UpdateRowSelectCondition
					// then re-adds or removes the document. Only unselected rows get the mode's
					// blocking overlay, because OnModeChangeForRow would clear a restored
					// selection.
					bool isSelected = _buttonsComponent.selectedDocuments.Contains(pieceListRowBase.document);
					pieceListRowBase.ChangeSelectCondition(isSelected);
					_buttonsComponent.UpdateRowSelectCondition(pieceListRowBase);
					if (!isSelected)
					{
						_buttonsComponent.OnModeChangeForRow(pieceListRowBase);
					}
				}
				BoxCollider boxCollider = pieceListRowBase.GetComponent<BoxCollider>();
				boxCollider.center = new Vector3(0f, 0f, 1f);
				if (_displayComponent != null)
				{
					_displayComponent.rows.Add(pieceListRowBase);
					_displayComponent.AfterLoadListRow(pieceListRowBase);
				}
			}
			else
			{
				pieceListRowBase.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Packs the shown icons to the left. Only visible icons take a slot, checked in the order
	/// party, lock, wait. Example: a unit outside the deck that is protected and waiting gets
	/// icon-lock, then icon-wait, then blank.
	/// </summary>
	private void UpdateBatchSprite(UnitListRow _listRow, AlbumSelectParts _listParts)
	{
		_listRow.batchSprite1.spriteName = "blank";
		_listRow.batchSprite2.spriteName = "blank";
		_listRow.batchSprite3.spriteName = "blank";
		int spriteIndex = 0;
		string[] iconNames = new string[3]
		{
			"icon-party",
			"icon-lock",
			"icon-wait"
		};
		foreach (string iconName in iconNames)
		{
			UISprite targetSprite;
			switch (spriteIndex)
			{
			case 0:
			default:
				targetSprite = _listRow.batchSprite1;
				break;
			case 1:
				targetSprite = _listRow.batchSprite2;
				break;
			case 2:
				targetSprite = _listRow.batchSprite3;
				break;
			}
			bool show = false;
			switch (iconName)
			{
			case "icon-party":
				show = _listParts.deckUnitIds.Contains(_listRow.document.s("id"));
				break;
			case "icon-lock":
				show = _listRow.document.b("protected");
				break;
			case "icon-wait":
				// A missing is_waiting counts as "false". Convert.ToBoolean accepts "true" or
				// "false" in any case and throws FormatException on other text.
				show = Convert.ToBoolean(_listRow.document.s("is_waiting", "false"));
				break;
			}
			if (show)
			{
				targetSprite.spriteName = iconName;
				spriteIndex++;
			}
		}
	}
}
