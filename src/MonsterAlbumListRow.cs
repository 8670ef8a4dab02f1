/*
 * Fills the fixed set of piece rows from this row's documents in order, setting each one's
 * document, list and option and refreshing it, and hides any piece row beyond the document count.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// モンスターアルバムの1行
/// </summary>
public class MonsterAlbumListRow : AlbumListRow
{
    public override void LoadListRows(
        ListParts _list,
        Document _option,
        AlbumButtonsListComponent _buttonsComponent,
        DisplayButtonListComponent _displayComponent)
    {
        gameObject.SetActive(false);
        // Turning the object off and on runs its components' OnDisable and OnEnable before the
        // piece rows are filled.
        gameObject.SetActive(true);

        for (int i = 0; i < this.pieceLists.Count; i++) {
            PieceListRowBase row = this.pieceLists[i];
            if (i < this.documents.Count) {
                row.gameObject.SetActive(true);
                row.document = this.documents[i];
                row.list = _list;
                row.InitImages();
                row.SetOption(_option);
                row.UpdateContents();

                BoxCollider rowCollider = row.GetComponent<BoxCollider>();
                rowCollider.center = new Vector3(0, 0, 1);
            } else {
                row.gameObject.SetActive(false);
            }
        }
    }
}
