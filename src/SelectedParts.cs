/*
 * Pulses spriteGo without end. Start records its scale, then StartTween grows it to 101% over 0.2
 * seconds and shrinks it back over 0.5 seconds, restarting each time it finishes.
 */
using UnityEngine;

public class SelectedParts : MonoBehaviour {
    public GameObject spriteGo;
    private Vector3 originalScale;

    void Start() {
        this.originalScale = spriteGo.transform.localScale;
        StartTween();
    }

    void StartTween() {
        TweenScale.Begin(spriteGo, 0.2f, originalScale * 1.01f).onFinished = (_tween) => {
            var tweener = TweenScale.Begin(spriteGo, 0.5f, originalScale);
            tweener.onFinished = (__tween) => {
                StartTween();
            };
        };
    }
}
