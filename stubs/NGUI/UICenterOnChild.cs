// NGUI stand-in: UICenterOnChild, springs the draggable panel above it so that one child sits in the middle.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	/// <summary>Called when the centring has finished.</summary>
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	/// <summary>Centres the active child nearest to the middle of the clip window.</summary>
	public void Recenter()
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(transform);
		Vector3 middle = drag != null ? ClipCenter(drag) : transform.position;
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 d = t.position - middle;
			float dist = d.x * d.x + d.y * d.y + d.z * d.z;
			if (dist < best)
			{
				best = dist;
				closest = t;
			}
		}
		if (closest != null) SetCenteredObject(closest.gameObject);
	}

	/// <summary>Centres the given object; strength is the spring's (0 = springStrength).</summary>
	public void SetCenteredObject(GameObject go, bool dragFinished = false, float strength = 0f)
	{
		mCenteredObject = go;
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(transform);
		if (drag == null || go == null)
		{
			if (onFinished != null) onFinished();
			return;
		}

		Transform panelTr = drag.transform;
		Vector4 cr = drag.panel != null ? drag.panel.clipRange : new Vector4(0f, 0f, 0f, 0f);
		Vector3 local = panelTr.InverseTransformPoint(go.transform.position);
		Vector3 offset = new Vector3(drag.scale.x != 0f ? local.x - cr.x : 0f, drag.scale.y != 0f ? local.y - cr.y : 0f, 0f);
		SpringPanel.Begin(drag.gameObject, panelTr.localPosition - offset, strength > 0f ? strength : springStrength).onFinished = onFinished;
	}

	static Vector3 ClipCenter(UIDraggablePanel drag)
	{
		Vector4 cr = drag.panel != null ? drag.panel.clipRange : new Vector4(0f, 0f, 0f, 0f);
		return drag.transform.TransformPoint(cr.x, cr.y, 0f);
	}
}
