// NGUI stand-in: UIButtonSound, the clip a button plays on a click (no sound is played here).
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;
}
