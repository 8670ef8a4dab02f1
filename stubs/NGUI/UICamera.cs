// NGUI stand-in: UICamera, the touch state that handlers read (the host sets it for its taps).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition = Vector2.zero;
	/// <summary>Receives the events that hit nothing.</summary>
	public static GameObject fallThrough;
	/// <summary>Receives a copy of every event.</summary>
	public static GameObject genericEventHandler;
}
