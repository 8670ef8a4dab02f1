/*
 * Base class for list components that drive buttons. It tracks the current mode along with the
 * previous one, finds the page's HoleCollider lazily, and offers helpers to set button state,
 * resize the scrolling panel, insert a remove-deck row and reposition the grid after one frame.
 */
using System.Collections;
using UnityEngine;

public class ButtonsListComponentBase : ListComponentBase
{
	public string beforeMode;

	public string _mode;

	public GameObject removeDeckListRowPrefab;

	private HoleCollider holeCollider_;

	public string mode
	{
		get
		{
			return _mode;
		}
		set
		{
			// Every assignment records the old value in beforeMode, even when the new mode is the
			// same.
			beforeMode = _mode;
			_mode = value;
		}
	}

	protected HoleCollider holeCollider
	{
		get
		{
			// Uses Unity's Object comparison, so a destroyed collider counts as null and is looked
			// up again.
			if ((Object)holeCollider_ == (Object)null)
			{
				holeCollider_ = list.page.gameObject.GetComponentInChildren<HoleCollider>();
			}
			return holeCollider_;
		}
	}

	public virtual void OnModeChanged()
	{
	}

	protected void SetButtonState(UIImageButton _button, bool _active, bool _enable)
	{
		_button.gameObject.SetActive(_active);
		_button.isEnabled = _enable;
	}

	/// <summary>
	/// Select mode shifts x by 30, fixes the clip width at 460 and updates the hole colliders;
	/// otherwise the option values are used as they are.
	/// </summary>
	protected void ResizeDraggablePanel(bool _selectMode)
	{
		float x = list.option.f("x");
		float y = list.option.f("y");
		float clipX = list.option.f("clip_range_x");
		float clipY = list.option.f("clip_range_y");
		float clipSizeX = list.option.f("clip_range_size_x");
		float clipSizeY = list.option.f("clip_range_size_y");
		if (_selectMode)
		{
			x += 30f;
			clipSizeX = 460f;
			holeCollider.UpdateColliders(x, clipSizeX, clipSizeY);
		}
		list.ResizeDraggablePanel(x, y, clipX, clipY, clipSizeX, clipSizeY);
	}

	protected void CreateRemoveDeckListRow()
	{
		GameObject rowObject = (GameObject)list.common.InstantiateByRatio(removeDeckListRowPrefab);
		// The "{0:D4}" format of 0 gives the name "0000".
		rowObject.name = string.Format("{0:D4}", 0);
		rowObject.transform.parent = list.grid.transform;
		Vector3 localPosition = rowObject.transform.localPosition;
		localPosition.z = 0f;
		rowObject.transform.localPosition = localPosition;
		ListRowBase row = rowObject.GetComponent<ListRowBase>();
		row.list = list;
		list.rows.Add(row);
		list.rowsFadeInPanels.Add(row.GetComponent<UIPanel>());
		rowObject.SetActive(true);
	}

	protected IEnumerator WaitAndResetPosition()
	{
		// Yielding waits one frame, so the grid reposition and panel reset run after the new rows
		// are in place.
		yield return 0;
		list.GridRepositionNow();
		if ((Object)list.draggablePanel != (Object)null)
		{
			list.draggablePanel.ResetPosition();
		}
	}
}
