using UnityEngine;
using System.Collections;

/// <summary>
/// Base class of the game's behaviours: overridable Awake/OnDestroy, a real-time wait, and
/// pause/resume/stop of this object's coroutines.
/// </summary>
public class AppMonoBehaviour : MonoBehaviour {

    // While set, waits made with WaitForSecondsIgnoreTimeScale hold and their time does not run.
    private bool coroutinePaused = false;

    protected virtual void Awake() {
    }

    protected virtual void OnDestroy() {
    }

    /// <summary>
    /// Waits the given seconds of real time (Time.realtimeSinceStartup), so a time scale of 0 does
    /// not stop it. Time spent while this object's coroutines are paused is not counted.
    /// </summary>
    public IEnumerator WaitForSecondsIgnoreTimeScale(float _sec) {
        float _rest = _sec;
        float _last = Time.realtimeSinceStartup;
        while (true) {
            float _now = Time.realtimeSinceStartup;
            if (!coroutinePaused) {
                _rest -= _now - _last;
            }
            _last = _now;
            if (_rest <= 0f) {
                yield break;
            }
            yield return null;
        }
    }

    public void CoroutinePause() {
        coroutinePaused = true;
    }

    public void CoroutineResume() {
        coroutinePaused = false;
    }

    /// <summary>Stops every coroutine running on this object and clears the pause.</summary>
    public void CoroutineStop() {
        StopAllCoroutines();
        coroutinePaused = false;
    }
}
