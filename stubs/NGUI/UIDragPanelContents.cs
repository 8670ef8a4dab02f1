// NGUI stand-in: UIDragPanelContents, marks an object whose drags scroll a UIDraggablePanel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
