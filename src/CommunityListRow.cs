/*
 * Spreads the documents over the fixed piece slots by index. A slot with a document gets that
 * document, the list and the option, and is refreshed; it also gets its follow badge and the
 * congestion sprite at the same index. Slots past the document count are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommunityListRow : AlbumListRow
{ 
    /// <summary>
    /// 混雑状況リスト
    /// </summary>
    public List<UISprite> congestionLists;

    public override void LoadListRows(ListParts _list, Document _option, AlbumButtonsListComponent _buttonsComponent, DisplayButtonListComponent _displayComponent)
    {
        // Turning the object off and back on runs its OnDisable and OnEnable handlers again before
        // the slots are refilled.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        for (int i = 0; i < pieceLists.Count; ++i)
        {
            PieceListRowBase row = pieceLists[i];
            if (i < documents.Count)
            {
                row.gameObject.SetActive(true);
                row.document = documents[i];
                row.list = _list;
                row.InitImages();
                row.SetOption(_option);
                row.UpdateContents();
                ((UnitListRow)(object)row).batchSprite1.spriteName = row.document.b("follow", false) ? "icon-follow" : "blank";

                // congestionLists is indexed in parallel with pieceLists, so it needs an entry for
                // every filled slot.
                congestionLists[i].spriteName = row.document.s("congestion_asset_name");
                // 表示が悪いのでBoxのZを手前にしておく 表示はmarginにより優先させられる
                BoxCollider box = row.GetComponent<BoxCollider>();
                box.center = new Vector3(0f, 0f, 1f);
            }
            else
            {
                row.gameObject.SetActive(false);
            }
        }
    }
}
