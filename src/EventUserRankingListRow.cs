/*
 * Runs the base update, writes the name into the label, and loads the square unit image for
 * "leader_unit_id".
 */
using UnityEngine;

public class EventUserRankingListRow : ListRowBase {
    public UITexture iconTexture;
    public UILabel rank_and_name;

    public override void UpdateContents()
    {
        base.UpdateContents();
        rank_and_name.text = document.s("name");
        this.StartCoroutine(this.SetImageAsset("unit/unit_square_" + document.s("leader_unit_id") , iconTexture));
    }
}
