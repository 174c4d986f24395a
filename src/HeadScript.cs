/*
 * Animates a head whose forward axis points away from the player, turned by a slowly swaying yaw
 * and roll. The nose and mouth bob in opposite directions. The eyes blink in cycles: an open phase
 * of 180 to 319 frames, then a closed phase of 6 to 8, counted per Update call. In each phase
 * every eye's scale eases toward its rest scale or toward a copy with y cut to a quarter.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadScript : MonoBehaviour
{
	private Transform myTransform;

	public Transform mouthTransform;
	public Transform noseTransform;

	//Eyes
	public Transform eyeContainer;
	/// <summary>
	/// The eye lists are parallel and share an index; they are built in Start only when
	/// eyeContainer is assigned.
	/// </summary>
	private List<Transform> eyeTransforms;
	private int blinkRateMin;
	private int blinkRateMax;
	private int blinkRate;
	private int blinkDurMin;
	private int blinkDurMax;
	private int blinkDur;
	private int blinkRateCounter;
	private int blinkDurCounter;
	private bool doBlink;
	private List<Vector3> eyeScaleOriginal;
	private List<Vector3> eyeScaleBlink;
	private List<Vector3> eyeScaleTarget;
	private List<Vector3> eyeScaleCur;

	private void Start()
	{
		myTransform = this.transform;

		//Eyes
		doBlink = false;
		blinkRateMin = 180;
		blinkRateMax = 320;
		// Random.Range with int arguments excludes the maximum, so the open phase lasts 180 to 319
		// frames and the closed phase 6 to 8.
		blinkRate = Mathf.RoundToInt(Random.Range(blinkRateMin, blinkRateMax));
		blinkRateCounter = 0;
		blinkDurMin = 6;
		blinkDurMax = 9;
		blinkDur = Mathf.RoundToInt(Random.Range(blinkDurMin, blinkDurMax));
		blinkDurCounter = 0;

		if(eyeContainer != null)
		{
			eyeTransforms = new List<Transform>();
			eyeScaleOriginal = new List<Vector3>();
			eyeScaleBlink = new List<Vector3>();
			eyeScaleTarget = new List<Vector3>();
			eyeScaleCur = new List<Vector3>();

			foreach (Transform tran in eyeContainer)
			{
				if(tran != null)
				{
					eyeScaleOriginal.Add(tran.localScale);
					eyeScaleTarget.Add(eyeScaleOriginal[eyeScaleOriginal.Count-1]);
					eyeScaleCur.Add(eyeScaleTarget[eyeScaleTarget.Count-1]);

					Vector3 blink = eyeScaleOriginal[eyeScaleOriginal.Count-1];
					// The blink scale squashes only y, so (1, 1, 1) becomes (1, 0.25, 1).
					blink.y *= 0.25f;
					eyeScaleBlink.Add(blink);

					eyeTransforms.Add(tran);
				}
			}
		}
	}

	private void Update()
	{
		//Wobble around
		if(GameManager.instance != null && GameManager.instance.playerTransform != null)
		{
			Vector3 posMyTransform = myTransform.position;
			Vector3 posDir = GameManager.instance.playerTransform.position - posMyTransform;

			float zAdd = Mathf.Sin(Time.time * 1.75f) * 1.25f;
			float xAdd = Mathf.Cos(Time.time * 1.75f) * 0.75f;

			// The yaw is -20 degrees plus a sine of up to 1.25, and the roll a cosine of up to
			// 0.75, both at 1.75 radians per second. The rotation is set directly, with no
			// smoothing.
			Quaternion targetRot = Quaternion.LookRotation(-posDir.normalized) * Quaternion.Euler(0, -20 + zAdd, xAdd);
			myTransform.rotation = targetRot;
		}

		//Atmosphere nose and mouth
		float mouthSpeed = 2.0f;
		float mouthFac = 0.00025f;
		float mouthAdd = Mathf.Sin(Time.time * mouthSpeed) * mouthFac;
		// Translate adds the offset every frame, so the nose and mouth follow the running sum of
		// the sine, in opposite directions, not the sine itself.
		noseTransform.Translate(0, -mouthAdd, 0);
		mouthTransform.Translate(0, mouthAdd, 0);

		//Blink like crazyyyyyy
		if(eyeContainer != null)
		{
			if(doBlink == false)
			{
				// Open phase: count up to blinkRate, then draw a closed length and start the
				// blink.
				if(blinkRateCounter < blinkRate)
				{
					blinkRateCounter++;
				}
				else
				{
					//Start blink
					blinkDur = Mathf.RoundToInt(Random.Range(blinkDurMin, blinkDurMax));
					blinkDurCounter = 0;

					doBlink = true;
				}
			}
			else
			{
				// Closed phase: count up to blinkDur, then draw a new open length and reopen.
				if(blinkDurCounter < blinkDur)
				{
					blinkDurCounter++;
				}
				else
				{
					//Stop blink
					blinkRate = Mathf.RoundToInt(Random.Range(blinkRateMin, blinkRateMax));
					blinkRateCounter = 0;

					doBlink = false;
				}
			}

			//Bleenk bleenk
			if(eyeTransforms != null && eyeTransforms.Count > 0)
			{
				for(int kk = 0; kk < eyeTransforms.Count; kk++)
				{
					//Scale down if blinking
					float spd = doBlink ? 20.0f : 10.0f;
					eyeScaleTarget[kk] = doBlink ? eyeScaleBlink[kk] : eyeScaleOriginal[kk];
					// The eyes close twice as fast as they open.
					eyeScaleCur[kk] = Vector3.Lerp(eyeScaleCur[kk], eyeScaleTarget[kk], spd * Time.deltaTime);
					eyeTransforms[kk].localScale = eyeScaleCur[kk];
				}
			}
		}
	}
}
