/*
 * A slow wobble and steady spin: each frame the coin moves along a small circle in its local x/y
 * plane and rotates about its x and z axes. A random starting phase keeps several coins out of
 * step.
 */
using UnityEngine;

public class CoinEndScript : MonoBehaviour {

    private Transform myTransform;

    private float tt;

    void Start() {
        myTransform = transform;

        // A random phase anywhere in [0, 1e6] so coins don't wobble in sync.
        tt = Random.Range(0f, 1e6f);
    }

    void Update() {
        // tt advances once per frame rather than by time, so the wobble's speed follows the frame
        // rate.
        tt++;

        float bScaleFac = 0.0325f;
        float bScale = 0.000325f;

        float iSin = Mathf.Sin(tt * bScaleFac) * bScale;
        float iCos = Mathf.Cos(tt * bScaleFac) * bScale;
        

        myTransform.Translate(iSin, iCos, 0f);

        float rotationFac = 15f;

        // -150° per second about x and z, scaled by deltaTime and so independent of frame rate.
        float xRot = -10f * rotationFac * Time.deltaTime;
        float yRot = 0f * rotationFac * Time.deltaTime;
        float zRot = -10f * rotationFac * Time.deltaTime;

        myTransform.Rotate(xRot, yRot, zRot);
    }
}
