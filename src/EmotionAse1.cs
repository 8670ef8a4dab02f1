/*
 * Bounces its object down 3 units and back, each leg taking 0.1 seconds by default. Each finished
 * tween starts the other leg, so it repeats until End sets the flag that every step and callback
 * checks.
 */
using UnityEngine;

public class EmotionAse1 : EmotionBase
{

    private Vector3 originalLocalPosition;

    public float downDistance = 3;
    public float downDuration = 0.1f;
    public float originalDuration = 0.1f;

    void Start()
    {
        this.Init();

        this.originalLocalPosition = this.gameObject.transform.localPosition;
        MoveDown();
    }

    public void MoveDown()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Down, downDistance, downDuration,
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

        tweenPosition(this.originalLocalPosition, originalDuration,
            delegate () {
                MoveDown();
            }
        );
    }

}
