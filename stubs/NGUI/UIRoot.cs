// NGUI stand-in: UIRoot, the root of the UI with its virtual screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
