/*
 * Squashes and stretches its object's height once: the y scale goes to 0.9, then times 1.2 to
 * 1.08, then back to unit scale, each over 0.05 seconds by default. Rates multiply the current
 * scale, and each step returns early once End is called.
 */
using UnityEngine;

public class EmotionKyo : EmotionBase
{

    public float contractRate = 0.9f;
    public float contractDuration = 0.05f;

    public float expandRate = 1.2f;
    public float expandDuration = 0.05f;

    public float originalDuration = 0.05f;

    public float wait = 0.55f;

    void Start()
    {
        this.Init();

        Contract();
    }

    public void Contract()
    {
        if(this.isEnd) {
            return;
        }

        changeHeight(contractRate, contractDuration,
            delegate () {
                Expand();
            }
        );
    }

    public void Expand()
    {
        if(this.isEnd) {
            return;
        }

        changeHeight(expandRate, expandDuration,
            delegate () {
                Original();
            }
        );
    }

    public void Original()
    {
        if(this.isEnd) {
            return;
        }

        tweenScale(Vector3.one, originalDuration, null);
    }
}
