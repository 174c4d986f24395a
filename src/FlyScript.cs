using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hovering fly that bobs, springs back toward its spawn point, faces the player and flaps its
/// wings, and can be caught with the swinging net.
/// </summary>
public class FlyScript : MonoBehaviour
{
	private Transform myTransform;

	private GameObject myGameObject;

	private Vector3 posStart;
	private Vector3 posTarget;
	private Vector3 posCur;
	private Vector3 posAdd;

	private float tt;
	private List<Transform> wingTransforms;
	private List<Quaternion> wingRotOriginal;
	private List<Quaternion> wingRotCur;

	private void Start()
	{
		myTransform = this.transform;

		myGameObject = this.gameObject;

		posStart = myTransform.position;
		posTarget = posStart;
		posCur = posTarget;
		posAdd = Vector3.zero;

		wingTransforms = new List<Transform>();
		wingRotOriginal = new List<Quaternion>();
		wingRotCur = new List<Quaternion>();
		// Only the direct children of base/wings count as wings. The first one flaps in the
		// opposite direction to the rest.
		foreach (Transform tran in myTransform.Find("base").Find("wings"))
		{
			if(tran != null)
			{
				wingTransforms.Add(tran);
				wingRotOriginal.Add(tran.localRotation);
				wingRotCur.Add(tran.localRotation);
			}
		}

		// A random phase so the flies don't bob and flap in sync.
		tt = Random.Range(0.0f, 100000.0f);
	}

	private void FixedUpdate()
	{
		if(GameManager.instance.freeze == false)
    		{
			// tt advances once per physics step, not by time, so the bob and flap speed follows
			// the fixed timestep.
			tt += 1.0f;

			float spdFac = 0.175f;

			//Check to see if player has hit fly with net
			if(GameManager.instance.playerScript != null && GameManager.instance.playerScript.netTransform != null && GameManager.instance.playerScript.netSwing == true)
			{
				//Did we collide with the player?
				if(Vector3.Distance(myTransform.position, GameManager.instance.playerScript.netTransform.position) <= 0.0575f)
				{
					// Catch destroys the object and decrements flyCountCur, but the rest of this
					// step still runs on this frame.
					Catch();
				}
			}

			//Moveup/Movedown
			float sinMove = Mathf.Sin(tt * spdFac) * -0.001f;
			// The offset is about 0.001 per step, and the spring below pulls posCur back toward
			// posTarget, so the fly bobs around its spawn height instead of drifting.
			posCur.y += sinMove;

			//Spring back to start position
			posAdd = BasicFunctions.SpringVector(posAdd, posCur, posTarget, 0.0f, 0.1f, 0.1f, 0.925f);
			posCur += posAdd;

			//Set actual position
			myTransform.position = posCur;

			//Keep looking at the player
			// The fly aims at the midpoint between the player and the camera. The extra 180
			// degrees turn makes the model's back face away from that point.
			Quaternion targRot = Quaternion.LookRotation(((GameManager.instance.playerTransform.position + GameManager.instance.playerCamTransform.position) * 0.5f - myTransform.position).normalized) * Quaternion.Euler(0, 180, 0);
			myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targRot, 10.0f * Time.deltaTime);

			//Rotate wings
			if(wingTransforms != null && wingTransforms.Count > 0)
			{
				for(int kk = 0; kk < wingTransforms.Count; kk++)
				{
					// Only wing 0 gets +50 degrees. Every other wing gets -50, so the wings swing
					// as a mirrored pair.
					float dir = kk == 0 ? 1.0f : -1.0f;

					float wingMove = Mathf.Sin(tt * spdFac) * (50.0f * dir);

					wingRotCur[kk] = wingRotOriginal[kk] * Quaternion.Euler(0, 0, wingMove);

					wingTransforms[kk].localRotation = wingRotCur[kk];
				}
			}
		}
	}

	public void Catch()
	{
		PrefabManager.instance.SpawnPrefab(PrefabManager.instance.dustParticles0[3], myTransform.position, Quaternion.identity);

    		if(myGameObject != null)
    		{
    			Destroy(myGameObject);
    		}
    		// Destroy waits for the end of the frame. Turning the script off keeps a later physics
    		// step of the same frame from catching the fly again.
    		enabled = false;

    		if(AppleContainer.instance != null)
    		{
    			// flyCountCur drives the on-screen fly counter in FruitCoreScript.
    			AppleContainer.instance.flyCountCur--;
    		}

    		AudioManager.instance.PlaySound(GameManager.instance.popSource, AudioManager.instance.pop0, 0.45f, 0.65f, 0.15f, 0.175f);
    		AudioManager.instance.PlaySound(GameManager.instance.globalSource, AudioManager.instance.flyCatch0, 0.55f, 0.7f, 0.325f, 0.35f);
    	}
}
