/*
 * A ListParts list that also holds a prefab for a temporary-equipment modal.
 */
using UnityEngine;

public class TemporaryEquipmentListParts : ListParts
{
	public GameObject temporaryEquipmentModalPrefab;
}
