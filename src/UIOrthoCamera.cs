/*
 * Keeps the attached camera orthographic and, each frame, sizes it so one world unit spans one
 * screen pixel at unit world scale.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
public class UIOrthoCamera : MonoBehaviour
{
	Camera cam;
	Transform mTrans;

	void Start ()
	{
		cam = camera;
		mTrans = transform;
		cam.orthographic = true;
	}

	void Update ()
	{
		// Viewport height in pixels; for example, a full rect on a 768 px screen gives 768, so the
		// orthographic size is 384.
		float size = (cam.rect.yMax - cam.rect.yMin) * Screen.height;
		float mOrthoSize = size * 0.5f;
		
		mOrthoSize *= mTrans.lossyScale.y;

		if (!Mathf.Approximately (cam.orthographicSize, mOrthoSize)) {
			cam.orthographicSize = mOrthoSize;
		}
	}
}
