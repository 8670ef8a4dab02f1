/*
 * Swings its object about the z axis between -30 and 50 degrees at 3 degrees per frame, after
 * playing a sound effect in Start, and destroys itself after two reversals.
 */
using UnityEngine;

public class Summon : MonoBehaviour {
    const int endCount = 2;
    public float angle = 0.0f;
    float startAngle = -30.0f;
    float endAngle = 50.0f;

    int count = 0;
    int addNum;

    // Use this for initialization
    void Start () {
	    addNum = 3;
        angle = startAngle;
        this.transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0.0f, 0.0f, 1.0f));
        SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-39",1.0f,0,1);
    }
	
	// Update is called once per frame
	void Update () {
        angle += addNum;

        // Going up from -30, the angle reaches 51 after 27 frames and turns back, making count 1.
        // Coming down, it reaches -30 after 27 more frames, making count 2, and the object is
        // destroyed.
        if (0<addNum && endAngle <= angle) {
            addNum *= -1;
            this.count++;
        }
        else if (addNum < 0 && angle <= startAngle) {
            addNum *= -1;
            this.count++;
        }

        if (endCount <= this.count) {
            Destroy(this.gameObject);
        }

        this.transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0.0f, 0.0f, 1.0f));
    }
}
