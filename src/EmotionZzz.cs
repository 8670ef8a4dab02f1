/*
 * Breathes its object's scale: x and y grow by a factor of 1.015 over 0.8 seconds, return to unit
 * scale over 0.8 seconds, and repeat until End is called. Each growth starts from unit scale, so
 * the size does not build up over cycles.
 */
using UnityEngine;

public class EmotionZzz : EmotionBase
{

    public float upScale = 1.015f;
    public float upDuration = 0.8f;
    public float originalDuration = 0.8f;

    void Start()
    {
        this.Init();

        UpScale();
    }

    public void UpScale()
    {
        if(this.isEnd) {
            return;
        }

        Vector3 _scale = changeXYScale(this.gameObject.transform.localScale, upScale);
        tweenScale(_scale, upDuration,
            delegate () {
                MoveOriginal();
            }
        );
    }

    public void MoveOriginal()
    {
        if(this.isEnd) {
            return;
        }

        tweenScale(Vector3.one, originalDuration,
            delegate () {
                UpScale();
            }
        );
    }
}
