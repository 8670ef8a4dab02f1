/*
 * Pauses all game time on click by setting the time scale to zero.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {
  void OnClick() {
    Time.timeScale = 0;
  }
}
