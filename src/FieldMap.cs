/*
 * Drives the quest minimap. SetQuest finds the scroll panel and records the start and flag
 * positions, and only then does Update begin moving the slider. Progress is the x distance from
 * the start divided by the start-to-flag distance, measured in scroll-panel space. AddPosition
 * creates a marker for a piece from a prefab loaded in Awake, and the Add*Position methods choose
 * its sprite.
 */
using UnityEngine;

public class FieldMap : MonoBehaviour
{
	#region MarkerName
	private const string FRIEND_MARKER = "minimap-friend";
	private const string UNIT_MARKER = "minimap-unit";
	private const string MAIN_CHARACTER_MARKER = "minimap-start";
	private const string MONSTER_MARKER = "minimap-monstar";
	#endregion MarkerName

	public GameObject unitPositionPrefab;

	public float mapLocalLength;

	public Vector3 START_POSITION { get { return new Vector3(0f, 0f, 0f); } }

	public Quest quest;

	public float startX;

	public float flagX;

	public GameObject scrollPanel;

	public UISlider scrollSlider;

	public float sliderValue
	{
		get
		{
			// The main character's x is shifted by 464 before conversion, and the result is capped
			// at 1 but not floored. With start 0, flag 2000 and a shifted x of 500, the value is
			// 0.25.
			float x = scrollPanel.transform.InverseTransformPoint(quest.mainCharacter.transform.position + new Vector3(464f, 0f, 0f)).x;
			float value = (x - startX) / (flagX - startX);
			value = Mathf.Min(1f, value);

			return value;
		}
	}

	private void Awake()
	{
		unitPositionPrefab = (GameObject)Resources.Load("Quest/PiecePosition");
	}

	private bool available = false;

	private void Update()
	{
		// Stays off until SetQuest has set scrollPanel and the reference positions.
		if (!available)
		{
			return;
		}

		scrollSlider.sliderValue = sliderValue;
	}

	public void SetQuest(Quest _quest)
	{
		quest = _quest;
		scrollPanel = quest.transform.Find("Scroll").gameObject;
		// Must run after scrollPanel is assigned, because InitPosition converts positions through
		// it.
		InitPosition();

		available = true;
	}

	public void InitPosition()
	{
		Transform Goal = transform.Find("Goal");
		mapLocalLength = Goal.localPosition.x - START_POSITION.x;

		startX = scrollPanel.transform.InverseTransformPoint(quest.mainCharacter.transform.position).x;
		flagX = scrollPanel.transform.InverseTransformPoint(quest.flag.transform.position).x;
	}

	public float GetUnitProgress(Piece _unit)
	{
		float x = scrollPanel.transform.InverseTransformPoint(_unit.transform.position).x;
		float value = (x - startX) / (flagX - startX);
		// Floored at 0 instead of capped, so units behind the start read 0 while units past the
		// flag can exceed 1.
		value = Mathf.Max(0f, value);
		return value;
	}

	public PiecePosition AddPosition(Piece piece)
	{
		GameObject posObj = (GameObject)Common.instance.InstantiateByRatio(unitPositionPrefab, transform.position, Quaternion.identity);
		// Parented under the map so the marker lives in minimap space, and Init binds it to the
		// piece.
		posObj.transform.parent = transform;
		PiecePosition pos = posObj.GetComponent<PiecePosition>();
		pos.Init(piece, this);

		return pos;
	}

	public void AddUnitPosition(Piece _unit, bool isFriend= false)
	{
		PiecePosition pos = AddPosition(_unit);
		pos.SetSprite((isFriend) ? FRIEND_MARKER : UNIT_MARKER);
	}

	public void AddMainCharacterPosition(Piece _piece)
	{
		PiecePosition pos = AddPosition(_piece);
		pos.SetSprite(MAIN_CHARACTER_MARKER);
	}

	public void AddMonsterPosition(Piece _monster)
	{
		PiecePosition pos = AddPosition(_monster);
		pos.SetSprite(MONSTER_MARKER);
	}
}
