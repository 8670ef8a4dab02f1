/*
 * Declares a component whose OnEnable hook runs no code.
 */
using UnityEngine;


public class ArrowLRSync : MonoBehaviour {
	void OnEnable() {
	}
}
