/*
 * Drives a fruit core character and its goal panel at the bottom of the screen, and exposes itself
 * through a static instance set in Awake. FixedUpdate pushes the hat ("top") away from a nearby
 * player, springs it back toward its start point, tilts it toward the base and turns the face.
 * Update blinks the eyes, slides the goal panel, shows the fly, plant and worm counts from
 * AppleContainer, and shows "please help" while the camera focuses on the core early on. Once
 * AppleContainer reports clean, the tears stop and the mouth turns happy, then "thank you"
 * appears. After that the scene goes back to "main", and the setup manager records the fruit as
 * cleaned and adds a coin to collect. Every counter ticks once per Update call, so durations are
 * in frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FruitCoreScript : MonoBehaviour
{
	//Set up instance
	public static FruitCoreScript instance;

	//Our transform
	private Transform myTransform;

	//Our children transforms
	private Transform baseTransform;
	/// <summary>
	/// The hat child, whose world position is set from the spring state each FixedUpdate;
	/// faceTransform is looked up under it.
	/// </summary>
	private Transform topTransform;
	private Transform faceTransform;

	//Wobble-stuff
	private Vector3 topTarget;
	/// <summary>
	/// Spring state: topTarget is the hat's start position, topCur its simulated position and
	/// topAdd its per-step velocity.
	/// </summary>
	private Vector3 topCur;
	private Vector3 topAdd;

	//Eyes
	public Transform eyeContainer;
	private List<Transform> eyeTransforms;
	/// <summary>
	/// Blink timing in frames: the eyes stay open for blinkRate frames, then stay shut for blinkDur
	/// frames, and both values are drawn again at each switch.
	/// </summary>
	private int blinkRateMin;
	private int blinkRateMax;
	private int blinkRate;
	private int blinkDurMin;
	private int blinkDurMax;
	private int blinkDur;
	private int blinkRateCounter;
	private int blinkDurCounter;
	private bool doBlink;
	/// <summary>
	/// These lists are parallel to eyeTransforms and share its index: rest scale, flattened blink
	/// scale, current target and the smoothed scale applied each frame.
	/// </summary>
	private List<Vector3> eyeScaleOriginal;
	private List<Vector3> eyeScaleBlink;
	private List<Vector3> eyeScaleTarget;
	private List<Vector3> eyeScaleCur;

	//Text over head
	public Transform textTransform;
	public Text textText;
	public RawImage textRawImage;
	public RectTransform canvasRect;
	/// <summary>
	/// Half the canvas size, subtracted from a canvas-scaled viewport position to get a position
	/// relative to the canvas centre.
	/// </summary>
	private Vector2 uiOffset;
	private GameObject textObject;
	private string targetText;
	private string curText;
	private int textIndex;
	private int textDur;
	private int textCounter;
	/// <summary>
	/// Frames the camera must stay on the core, without a break, before "please help" appears.
	/// </summary>
	private int showTextDur;
	private int showTextCounter;
	/// <summary>
	/// Frames after cleaning before "thank you" shows; the goal panel starts sliding away at half
	/// of this.
	/// </summary>
	private int hideUIDur;
	private int hideUICounter;
	/// <summary>
	/// Set once when the transition starts, so the scene change and the setup updates run a single
	/// time.
	/// </summary>
	private bool goBack;
	private int goBackDur;
	private int goBackCounter;

	//Mouths
	public GameObject mouthNormal;
	public GameObject mouthShook;
	public GameObject mouthHappy;
	private int mouthRate;
	private int mouthCounter;

	//Help what to do
	public bool showedHelp;

	//Goal things at bottom
	public RectTransform[] bottomRectTransforms;
	private Vector3[] bottomRectLocalPositions;
	/// <summary>
	/// Vertical offset of the goal panel: -200 keeps it below view and 0 shows it. The current
	/// value eases toward the target.
	/// </summary>
	private float bottomRectOffTarget;
	private float bottomRectOffCur;
	public Text flyTextText;
	public Text plantTextText;
	public Text wormTextText;
	public GameObject flyCheckObject;
	public GameObject plantCheckObject;
	public GameObject wormCheckObject;

	//Show UI later
	private int showUIDur;
	/// <summary>
	/// Frames before the goal panel may slide in; the help text can only start during this window.
	/// </summary>
	private int showUICounter;

	//Flying blob
	private float swingFacTarget;
	/// <summary>
	/// Eased toward swingFacTarget, which goes from 1 to 3 once the thank-you phase begins.
	/// </summary>
	private float swingFacCur;

	//Tears
	public ParticleSystem[] tearSystems;
	/// <summary>
	/// Emission rates saved per tear system in Start; Update sets every rate to zero after
	/// cleaning.
	/// </summary>
	private float[] tearEmitRate;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		myTransform = this.transform;

		//Children
		baseTransform = myTransform.Find("base");
		topTransform = myTransform.Find("top");
		// Start needs a "top" child holding a "face" child, and a "base" child that FixedUpdate
		// reads.
		faceTransform = topTransform.Find("face");

		//Wobble-stuff
		topTarget = topTransform.position;
		topCur = topTarget;
		topAdd = Vector3.zero;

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
					// The blink scale keeps x and z and squashes y to a quarter, so (1, 1, 1)
					// becomes (1, 0.25, 1).
					blink.y *= 0.25f;
					eyeScaleBlink.Add(blink);

					eyeTransforms.Add(tran);
				}
			}
		}

		if(canvasRect != null)
		{
			// For example, a 1920 by 1080 canvas gives an offset of (960, 540).
			uiOffset = new Vector2(canvasRect.sizeDelta.x / 2, canvasRect.sizeDelta.y / 2);
		}

		showUIDur = 300;
		showUICounter = 0;

		bottomRectOffTarget = -200.0f;
		bottomRectOffCur = bottomRectOffTarget;

		showTextDur = 120;
		showTextCounter = 0;
		if(textTransform != null)
		{
			textObject = textTransform.gameObject;
		}

		// The three mouth objects and the three check objects are used without null checks, so
		// they must be assigned.
		mouthNormal.SetActive(true);
		mouthShook.SetActive(false);
		mouthHappy.SetActive(false);

		mouthRate = 20;
		mouthCounter = 0;

		showedHelp = false;

		if(bottomRectTransforms != null && bottomRectTransforms.Length > 0)
		{
			// Resting local positions are stored so Update can rebuild each position from them and
			// add the bob and slide offsets without drift.
			bottomRectLocalPositions = new Vector3[bottomRectTransforms.Length];
			for(int mm = 0; mm < bottomRectTransforms.Length; mm++)
			{
				bottomRectLocalPositions[mm] = bottomRectTransforms[mm].localPosition;
			}
		}

		hideUIDur = 180;
		hideUICounter = 0;

		swingFacTarget = 1.0f;
		swingFacCur = swingFacTarget;

		//Hide flags
		flyCheckObject.SetActive(false);
		plantCheckObject.SetActive(false);
		wormCheckObject.SetActive(false);

		goBack = false;
		goBackDur = 90;
		goBackCounter = 0;

		//Tears
		if(tearSystems != null && tearSystems.Length > 0)
		{
			tearEmitRate = new float[tearSystems.Length];
			for(int kk = 0; kk < tearSystems.Length; kk++)
			{
				tearEmitRate[kk] = tearSystems[kk].emissionRate;
			}
		}
	}

	private void Update()
	{
		if(AppleContainer.instance != null)
		{
			if(AppleContainer.instance.clean == true)
			{
				if(tearSystems != null && tearSystems.Length > 0)
				{
					for(int kk = 0; kk < tearSystems.Length; kk++)
					{
						tearSystems[kk].emissionRate = 0.0f;
					}
				}

				if(mouthNormal.activeSelf)
				{
					mouthNormal.SetActive(false);
				}

				if(!mouthHappy.activeSelf)
				{
					mouthHappy.SetActive(true);
				}

				// After cleaning, hideUICounter runs for 180 frames and swingFacTarget then
				// becomes 3. goBackCounter runs 90 more frames before the transition fires, so the
				// return comes 270 frames after cleaning.
				if(hideUICounter < hideUIDur)
				{
					hideUICounter++;
				}
				else
				{
					swingFacTarget = 3.0f;

					if(goBackCounter < goBackDur)
					{
						goBackCounter++;
					}
					else
					{
						if(goBack == false)
						{
							goBack = true;

							//Transition back to the main game
							GameManager.instance.globalTransition.Reset(true, 4.0f, true, "main", false);

							{
								// curFruitIndex must index fruitCleaned; indices 0 to 2 unlock a
								// fruit achievement, and any other index unlocks none.
								SetupManager.instance.fruitCleaned[SetupManager.instance.curFruitIndex] = true;

								SetupManager.instance.justCleaned = true;

								SetupManager.instance.firstTime = false;

								SetupManager.instance.coinsToCollect += 1;

								//Unlock Achievments
								switch (SetupManager.instance.curFruitIndex)
								{
									case 0: AchievementHelper.UnlockAchievement("ACHIEVEMENT_APPLE"); break;
									case 1: AchievementHelper.UnlockAchievement("ACHIEVEMENT_ORANGE"); break;
									case 2: AchievementHelper.UnlockAchievement("ACHIEVEMENT_MELON"); break;
								}
							}
						}
					}
				}

				//Change flying blob movement speed
				swingFacCur = Mathf.Lerp(swingFacCur, swingFacTarget, 5.0f * Time.deltaTime);
			}
		}

		//Move around rect transforms
		if(bottomRectTransforms != null && bottomRectTransforms.Length > 0)
		{
			for(int kk = 0; kk < bottomRectTransforms.Length; kk++)
			{
				//Set new target using offset
				Vector3 bottomTarget = bottomRectLocalPositions[kk];
				// Each panel element bobs by 1.5 units, shifted in phase by 1.75 radians per
				// index, and then the shared slide offset is added.
				bottomTarget.y += Mathf.Sin(Time.time * 7.5f + kk*1.75f) * 1.5f;
				bottomTarget.y += bottomRectOffCur;
				bottomRectTransforms[kk].localPosition = bottomTarget;
			}
		}

		//Control UI bottom thingy
		if(showUICounter < showUIDur)
		{
			// For the first 300 frames the target stays at -200, so the panel stays hidden.
			showUICounter++;
		}
		else
		{
			// After 300 frames the target is 0, until cleaning is done and hideUICounter reaches
			// 90 (180 × 0.5). The target then goes back to -200.
			bottomRectOffTarget = (AppleContainer.instance.clean == true && hideUICounter >= Mathf.RoundToInt(hideUIDur * 0.5f)) ? -200.0f : 0.0f;
		}

		//Slide UI up and off screen if showUI is false
		if(GameManager.instance.showUI && !GameManager.instance.quitTriggered)
		{
			// The panel eases toward the target at a rate of 1.75 per second. If the UI is hidden
			// or a quit has been triggered, it snaps to -1000 at once.
			bottomRectOffCur = Mathf.Lerp(bottomRectOffCur, bottomRectOffTarget, 1.75f * Time.deltaTime);
		}
		else
		{
			bottomRectOffCur = -1000.0f;
		}

		//Update tasks counters
		if(AppleContainer.instance != null)
		{
			if(flyTextText != null)
			{
				// Each count shows as blank when it reaches zero or once a quit has been
				// triggered.
				flyTextText.text = (AppleContainer.instance.flyCountCur > 0 && !GameManager.instance.quitTriggered) ? AppleContainer.instance.flyCountCur.ToString() : "";
			}
			if(plantTextText != null)
			{
				plantTextText.text = (AppleContainer.instance.plantCountCur > 0 && !GameManager.instance.quitTriggered) ? AppleContainer.instance.plantCountCur.ToString() : "";
			}
			if(wormTextText != null)
			{
				wormTextText.text = (AppleContainer.instance.babyWormCountCur > 0 && !GameManager.instance.quitTriggered) ? AppleContainer.instance.babyWormCountCur.ToString() : "";
			}
		}

		//Control "please help" text thingy
		if(GameManager.instance.cameraScript.focusOnCore && !showedHelp && showUICounter < showUIDur)
		{
			// The help text needs the camera focused on the core, help not yet shown, and fewer
			// than 300 frames passed. While these hold, the counter climbs toward 120 and the
			// shook mouth is shown.
			if(showTextCounter < showTextDur)
			{
				showTextCounter++;
			}

			mouthNormal.SetActive(false);
			mouthHappy.SetActive(false);
			mouthShook.SetActive(true);
		}
		else
		{
			// If the focus ends after the text reached 120 frames, help is marked as shown for
			// good and the normal mouth comes back. Otherwise the counter resets, so the 120
			// frames must run without a break.
			if(showTextCounter >= showTextDur)
			{
				showedHelp = true;

				mouthNormal.SetActive(true);
				mouthHappy.SetActive(false);
				mouthShook.SetActive(false);
			}

			showTextCounter = 0;
		}

		//Set text based on what we're doing
		textText.text = (showTextCounter >= showTextDur && !GameManager.instance.quitTriggered) ? "please help" : "";
		// "thank you" overrides the help text from frame 180 after cleaning until the transition
		// starts.
		if(AppleContainer.instance.clean == true && hideUICounter >= hideUIDur && goBack == false && !GameManager.instance.quitTriggered)
		{
			textText.text = "thank you";
		}

		//Turn textRawImage off
		textRawImage.enabled = !GameManager.instance.quitTriggered && !goBack && (showTextCounter >= showTextDur || (AppleContainer.instance.clean == true && !(hideUICounter < hideUIDur)));

		//Track the head with the UI
		Vector3 textVec = topCur;
		textVec.y -= 0.0925f + (Mathf.Sin(Time.time*10.0f) * 0.00125f);
		// The point 0.0925 below the hat is projected to viewport coordinates from 0 to 1, scaled
		// by the canvas size and shifted by half that size. For example, a viewport (0.5, 0.5) on
		// a 1920 by 1080 canvas gives (960, 540) - (960, 540) = (0, 0), the canvas centre.
		Vector2 viewportPos = Camera.main.WorldToViewportPoint(textVec);
		Vector2 proportionalPos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x, viewportPos.y * canvasRect.sizeDelta.y);
		textTransform.localPosition = proportionalPos - uiOffset;

		//Blink like crazyyyyyy
		if(eyeContainer != null)
		{
			if(doBlink == false)
			{
				// The blink state machine counts open frames up to blinkRate, then shut frames up
				// to blinkDur, and draws a new length at each switch.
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

	private void FixedUpdate()
	{
		if(GameManager.instance != null && GameManager.instance.playerTransform != null)
		{
			// The push is computed from the squared distance between the player and the hat.
			Vector3 posPlayer = GameManager.instance.playerTransform.position;

			Vector3 posCross = posPlayer;
			posCross.x -= topCur.x;
			posCross.y -= topCur.y;
			posCross.z -= topCur.z;

			float speedFac = 0.025f;
			float maxSpeed = 0.075f;
			// The squared distance goes to ConvertRange with the range 0 to 0.075 and the reversed
			// range 0.075 to 0. The result is scaled by 0.025 and applied along the direction from
			// the player to the hat.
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

			//Keep looking at the player
			if(faceTransform != null)
			{
				// The direction is negated, so the face's forward axis points away from the
				// midpoint between the player and the camera.
				Quaternion faceTarget = Quaternion.LookRotation(-((posPlayer + GameManager.instance.playerCamTransform.position) * 0.5f - faceTransform.position).normalized);
				faceTransform.rotation = Quaternion.Lerp(faceTransform.rotation, faceTarget, 10.0f * Time.deltaTime);
			}
		}

		//Atmosphere move up and down
		topAdd.y += Mathf.Sin(Time.time * 0.75f) * 0.001f;

		//Move hat
		if(topTransform != null)
		{
			// The spring draws topCur back toward topTarget, with topAdd carrying the velocity,
			// after the push and a slow sine bob have been added.
			topAdd = BasicFunctions.SpringVector(topAdd, topCur, topTarget, 0.0f, 0.1f, 0.5f, 0.925f);
			topCur += topAdd;
			topTransform.position = topCur;

			//Angle based on base position
			// Orientation comes from the line between the hat and the base. The Euler offset
			// aligns the model's axis with that line.
			Quaternion rotTop = Quaternion.LookRotation((baseTransform.position - topCur).normalized, myTransform.forward) * Quaternion.Euler(-90, 180, 0);
			topTransform.rotation = Quaternion.Lerp(topTransform.rotation, rotTop, 10.0f * Time.deltaTime);
		}
	}

	private IEnumerator PlayText()
	{
		// Appends one letter of targetText to curText every 0.05 seconds; it only advances when
		// run as a coroutine.
		foreach(char letter in targetText)
		{
			curText += letter;
			yield return new WaitForSeconds(0.05f);
		}
	}
}
