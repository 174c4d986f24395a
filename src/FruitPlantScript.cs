/*
 * A plant growth on the fruit whose top sways on a spring, pushed away by the player, until the
 * player's scissors cut it. While the player's inKnip flag is set, Update measures from a point
 * between base and top to the scissor transform and calls Remove within 0.0325 units. Remove
 * spawns dust, lowers the container's plant count, destroys the line and the top, plays a sound
 * and sets removed, which stops both the cut check and the motion.
 */
using UnityEngine;

public class FruitPlantScript : MonoBehaviour
{
	//Our transform
	private Transform myTransform;

	//Our children transforms
	private Transform baseTransform;
	private Transform topTransform;

	//Line container and line movement
	private GameObject lineGameObject;
	private Vector3 topTarget;
	private Vector3 topCur;
	private Vector3 topAdd;

	//Removed?
	private bool removed;

	private void Start()
	{
		myTransform = this.transform;

		//Children
		baseTransform = myTransform.Find("base");
		topTransform = myTransform.Find("top");

		//Line
		lineGameObject = myTransform.Find("line").gameObject;
		topTarget = topTransform.position;
		// The rest point is shifted along the plant's up axis by -0.005 to 0.025, so each plant
		// starts at a slightly different height.
		topTarget += myTransform.up * Random.Range(-0.005f, 0.025f); //Get point above/below base
		topCur = topTarget;
		topAdd = Vector3.zero;

		//Default
		removed = false;
	}

	private void Update()
	{
		//Check if we cut the line
		if(!removed)
		{
			//Check if closet point on line to schaarCollider.position, schaarCollider.position is close enough
			if(GameManager.instance.playerScript.inKnip)
			{
				// LerpByDistance gets base, top and half their separation, so the scissors are
				// measured against a point between the two ends.
				float dist4Check = Vector3.Distance(BasicFunctions.LerpByDistance(baseTransform.position, topTransform.position, Vector3.Distance(baseTransform.position, topTransform.position) * 0.5f), GameManager.instance.playerScript.schaarTransform.position);
				float distGoal = 0.0325f;
				if(dist4Check <= distGoal)
				{
					Remove();
				}
			}
		}
	}

	private void FixedUpdate()
	{
		//Lerp's only when not removed
		if(!removed)
		{
			if(GameManager.instance != null && GameManager.instance.playerTransform != null)
			{
				Vector3 posPlayer = GameManager.instance.playerTransform.position;

				Vector3 posCross = posPlayer;
				posCross.x -= topCur.x;
				posCross.y -= topCur.y;
				posCross.z -= topCur.z;

				float speedFac = 0.2f;
				float maxSpeed = 0.00625f;
				// The same push as the fruit core's hat, with a 0.00625 range and a factor of 0.2.
				float use = BasicFunctions.ConvertRange((posCross.x*posCross.x + posCross.y*posCross.y + posCross.z*posCross.z), 0.0f, maxSpeed, maxSpeed, 0.0f) * speedFac;

				Vector3 pull = topCur;
				pull.x -= posPlayer.x;
				pull.y -= posPlayer.y;
				pull.z -= posPlayer.z;

				Vector3 posPush = Vector3.Normalize(pull);
    				posPush.x *= use;
				posPush.y *= use;
				posPush.z *= use;

				topAdd.x += posPush.x;
				topAdd.y += posPush.y;
				topAdd.z += posPush.z;
			}

			//Move top
			if(topTransform != null)
			{
				topAdd = BasicFunctions.SpringVector(topAdd, topCur, topTarget, 0.0f, 0.1f, 0.5f, 0.925f);
				topCur += topAdd;
				topTransform.position = topCur;

				//Angle based on base position
				Quaternion rotTop = Quaternion.LookRotation((baseTransform.position - topCur).normalized, myTransform.forward) * Quaternion.Euler(90, 0, 0);
				topTransform.rotation = Quaternion.Lerp(topTransform.rotation, rotTop, 10.0f * Time.deltaTime);
			}
		}
	}

	public void Remove()
	{
		PrefabManager.instance.SpawnPrefab(PrefabManager.instance.dustParticles0[3], topTransform.position, Quaternion.identity);

    		//Remove plant-thingy
    		if(AppleContainer.instance != null)
    		{
    			AppleContainer.instance.plantCountCur--;
    		}

    		if(lineGameObject != null)
    		{
    			Destroy(lineGameObject);
    		}

    		if(topTransform.gameObject != null)
    		{
    			Destroy(topTransform.gameObject);
    		}

    		AudioManager.instance.PlaySound(GameManager.instance.popSource, AudioManager.instance.bop0, 0.45f, 0.65f, 0.35f, 0.375f);

		// Setting removed keeps Update from calling Remove again and stops FixedUpdate from
		// writing to the top, which Destroy removes at the end of the frame.
		removed = true;
	}
}
