/*
 * Holds one equipment slot's id and index; its invest action hands itself to the list's shared
 * asset modal, then prepares and shows that modal.
 */
using UnityEngine;

public class GuildEquipmentListRow : MonoBehaviour
{
	public Vector3 pressedPos;
	public string equipmentTypeId;
	public int rowIndex;
	public GuildEquipmentListRows rowbase;
	public ListParts list;

	public void InvestButtonClick()
	{
		GuildAssetModal modal = ((GuildEquipmentListParts)list).assetModal;
		modal.row = this;
		modal.Prepare();
		modal.Show();
	}
}
