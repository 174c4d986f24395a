using UnityEngine;

public class PlantScript : MonoBehaviour {
	private Transform myTransform;
    private float sinTimeX;
    private float sinTimeZ;
    private float sinFacX;
    private float sinFacZ;
    private float tt;

    void Start() {
		this.myTransform = this.transform;
        // A random phase start keeps instances from swaying in step.
        tt = Random.Range(0f, 1000000f);
        sinFacX = Random.Range(0.5f, 1f);
        sinFacZ = Random.Range(0.5f, 1f);
        sinTimeX = Random.Range(0.75f, 1f);
        sinTimeZ = Random.Range(0.75f, 1f);
    }
	
	// Update is called once per frame
	void Update () {
		// The phase advances per frame, not per second, so sway speed follows frame rate.
		tt += 1;
		float speed = 0.05f;
		float magnitude = 0.025f;
        float sinX = Mathf.Sin(tt * (speed * sinTimeX)) * (magnitude * sinFacX);
        float sinZ = Mathf.Cos (tt * (speed * sinTimeZ)) * (magnitude * sinFacZ);
        // The rotation is added each frame, and sine increments sum to a bounded oscillation of at
        // most 0.025 degrees per step.
        myTransform.Rotate(sinX, 0, sinZ);
	}
}
