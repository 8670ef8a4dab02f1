/*
 * Turns its GameObject off and on, which stops coroutines running on that object's scripts.
 */
using UnityEngine;

public class PageCoroutine : MonoBehaviour {

	public void ResetCoroutine() {
		gameObject.SetActive (false);
		gameObject.SetActive (true);
	}
}
