/*
 * With the default field values, moves its object down 3 units over 0.3 seconds, waits 0.2
 * seconds, then tweens back to the start position over 0.3 seconds and stops. The start position
 * is read after Init, so it is zero. Each step returns once End has been called.
 */
using UnityEngine;

public class EmotionAi : EmotionBase
{

    private Vector3 originalLocalPosition;

    public float downDistance = 3;
    public float downDuration = 0.3f;
    public float originalDuration = 0.3f;
    public float wait = 0.2f;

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
                StartCoroutine(Wait(wait,
                    delegate () {
                        MoveOriginal();
                    }
                ));
            }
        );
    }

    public void MoveOriginal()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(this.originalLocalPosition, originalDuration, null);
    }

}
