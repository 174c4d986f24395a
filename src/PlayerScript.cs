/*
 * Drives a small line-drawn character in Unity: it reads keyboard input, moves a Rigidbody on flat
 * ground or along a fruit's surface, and draws a body, head, two legs and two arms with
 * LineRenderers. Update handles input, the state of three tools chosen by curToolIndex (net,
 * schaar, stofzuiger), ground checks, step timing and the catch onto a fruit. FixedUpdate applies
 * the jump impulse and movement, calls UpdateGraphics, then parks the unused tools 1000 units
 * below the origin. UpdateGraphics runs UpdateBody first, because the head, legs and arms all read
 * bodyPoints, and UpdateArms places whichever tool is active. Once stuckToFruit is set, movement
 * and tools stop and only the head keeps updating. AudioManager, GameManager, SetupManager and
 * PrefabManager singletons are used without null checks in most places, so they must exist before
 * Start runs.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {

	[HideInInspector]public Transform myTransform;
	private Rigidbody myRigidbody;
	/// <summary>
	/// Separate unparented "refO" object created in Start; Update copies the player's position into
	/// it each frame but never its rotation.
	/// </summary>
	[HideInInspector]public Transform myRefTransform;

	/// <summary>
	/// Set to true by the fruit catch in Update; this class never sets it back. While true,
	/// FixedUpdate skips movement and the full graphics pass, and all tools are parked.
	/// </summary>
	[HideInInspector]public bool stuckToFruit;

	/// <summary>
	/// 0 = net, 1 = schaar, 2 = stofzuiger; C steps it 0→1→2→0.
	/// </summary>
	private int curToolIndex;

	public Transform stofzuigerTransform;
	private Transform stofzuigerTipTransform;
	/// <summary>
	/// Each tool follows the same pattern: Target is where it should be, Cur is what is shown, Add
	/// is the spring velocity fed to BasicFunctions.SpringVector, and Hide is a parking spot 1000
	/// units below the world origin.
	/// </summary>
	Vector3 stofzuigerPosTarget,stofzuigerPosCur,stofzuigerPosAdd,stofzuigerPosHide;
	[HideInInspector]public bool inZuig;

	public LineRenderer stofzuigerLine;

	public ParticleSystem stofzuigerParticleSystem;
	/// <summary>
	/// Emission rate set in the inspector, saved in Start so holding X can restore it; otherwise
	/// emission is held at 0.
	/// </summary>
	float stofzuigerParticleEmitRateOriginal;

	public Transform schaarTransform;
	Vector3 schaarPosTarget,schaarPosCur,schaarPosAdd,schaarPosHide;
	/// <summary>
	/// schaarKnipCounter counts Update frames up to schaarKnipDur (20); Start sets it equal to the
	/// duration so no cut is in progress.
	/// </summary>
	int schaarKnipDur,schaarKnipCounter;
	[HideInInspector]public bool inKnip;

	[HideInInspector]public Vector3 stofzuigerTipPosTarget,stofzuigerTipPosCur,stofzuigerTipPosAdd;

	public Transform[] schaarBladePartTransforms;
	Quaternion[] schaarBladeRotOriginal,schaarBladeRotTarget,schaarBladeRotCur;

	public Transform[] schaarHandPivotTransforms;

	/// <summary>
	/// Extra forward and sideways offset for the stofzuiger tip, eased toward 1/80 while X is held
	/// and back to 0 on release.
	/// </summary>
	float zuigFwdExtraTarget,zuigFwdExtraCur;

	public Transform netTransform;
	public LineRenderer netLine;
	Vector3 netPosTarget,netPosCur,netPosAdd,netPosHide;
	[HideInInspector]public Transform netNetTransform;
	Vector3 netNetScaleOriginal,netNetScaleTarget,netNetScaleCur;
	/// <summary>
	/// netSwingFac is an angle in radians fed to Sin and Cos: 2.25 is the rest pose, 0 the end of a
	/// swing. netSwingExtra winds up while X is held; netSwingExtraTemp is a copy taken before the
	/// wind-up step, so UpdateArms pushes the hand forward with the previous frame's value.
	/// </summary>
	float netSwingFacStart,netSwingFacEnd,netSwingFacTarget,netSwingFacCur,netSwingExtra,netSwingExtraTemp;
	[HideInInspector]public bool netSwing;
	[HideInInspector]public bool inSwing;
	/// <summary>
	/// Frames the net is held at the end angle before the swing finishes (10).
	/// </summary>
	int netSwingStopDur,netSwingStopCounter;

	Vector3 fruitjePosTarget;
	Quaternion fruitjeRotTarget;

	/// <summary>
	/// Read only while grounded and not in the end or final state, so the last values persist in
	/// the air.
	/// </summary>
	[HideInInspector]public float hInput,vInput;
	/// <summary>
	/// moveDir is the displacement applied per physics step on flat ground; it eases toward
	/// moveDirTarget.
	/// </summary>
	Vector3 moveDirTarget,moveDir;
	[HideInInspector]public bool moving;

	bool isGrounded;
	/// <summary>
	/// groundedCounter counts frames since landing, up to groundedDur (20); step dust and sounds
	/// wait until it is full, so they don't stack with the landing effects.
	/// </summary>
	int groundedDur,groundedCounter;

	/// <summary>
	/// InitJump sets jumpForceTarget; FixedUpdate decays it toward zero while jumpForceCur chases
	/// it and is applied as an impulse each step.
	/// </summary>
	Vector3 jumpForceTarget,jumpForceCur;

	float limbWidth;
	/// <summary>
	/// 1 on flat ground and 0.005 on a fruit; scales how far feet and hands reach forward with
	/// speed.
	/// </summary>
	float animFac;

	Vector3 bodyTopTarget,bodyTopCur,bodyTopAdd;
	
	/// <summary>
	/// stepRate is seconds between steps; legTurn (0 or 1) picks which leg trails and where step
	/// dust spawns.
	/// </summary>
	float stepRate,stepCounter;
	int legTurn;

	/// <summary>
	/// Spring stiffness for the body top: 0.1 when grounded, set to 0.05 in the air, then eased
	/// back to 0.1 after landing.
	/// </summary>
	float bodySpringTarget,bodySpringCur;

	Transform myHead;
	/// <summary>
	/// Each entry is a two-point array handed straight to SetPositions: legs [hip, foot], arms
	/// [shoulder, hand], body [base, top].
	/// </summary>
	System.Collections.Generic.List<Vector3[]> legPoints;
	System.Collections.Generic.List<LineRenderer> legLines;
	System.Collections.Generic.List<Vector3[]> armPoints;
	System.Collections.Generic.List<LineRenderer> armLines;
	Vector3[] bodyPoints;
	LineRenderer bodyLine;

	[Header("materials")]
	public Material skinMatUse;

	[Header("layerMasks")]
	public LayerMask collideLayerMask;
	public LayerMask appleLayerMask;

	AudioSource stepAudioSource;

	public bool inApple;
	/// <summary>
	/// Written by CheckForSurface: the hit point, the direction into the surface, the opposite
	/// direction as myGravity, and a rotation looking into the surface.
	/// </summary>
	[HideInInspector] public Vector3 surfacePoint;
	[HideInInspector] public Vector3 surfaceDir;
	[HideInInspector] public Vector3 myGravity;
	[HideInInspector]public Quaternion mainTargetRot;

	Vector3 surfaceFwd;

	/// <summary>
	/// hellingFacPrev is sampled in LateUpdate, so hellingDiff in Update is the change since the
	/// previous frame.
	/// </summary>
	float hellingFacCur,hellingFacPrev,hellingDiff;

	Vector3 slideDirection;
	bool sliding;

	/// <summary>
	/// Copied from SetupManager in Start. Either one blocks tool switching, tool use, movement
	/// input and jumps; inEnd without inFinal also spins the player in FixedUpdate.
	/// </summary>
	public bool inEnd;
	public bool inFinal;

	//AUDIO
	AudioSource toolAudioSource;

	AudioSource stofzuigerAudioSource;
	/// <summary>
	/// Update eases the current volume and pitch toward these targets, so the looping sound fades
	/// in and out rather than being stopped.
	/// </summary>
	float stofzuigerVolTarget,stofzuigerVolCur;
	float stofzuigerPitchTarget,stofzuigerPitchCur;

	/// <summary>
	/// Creates the runtime line objects and audio sources and sets the starting state; fields
	/// assigned here are read from the first Update on.
	/// </summary>
	void Start () {
		myTransform = transform;

		//AUDIO
		toolAudioSource = AudioManager.instance.CreateSource(true,false,false);

		// The stofzuiger loop starts now at volume 0 and pitch 0 and keeps playing; the pitch
		// target of 0.1 makes it creep up from 0 during the first frames.
		stofzuigerAudioSource = AudioManager.instance.CreateSource(true,true,true);
		stofzuigerAudioSource.clip = AudioManager.instance.stofzuigerLoop0;
		stofzuigerVolTarget = 0;
		stofzuigerVolCur = stofzuigerVolTarget;
		stofzuigerPitchTarget = 0.1f;
		stofzuigerPitchCur = 0;
		stofzuigerAudioSource.volume = stofzuigerVolCur;
		stofzuigerAudioSource.pitch = stofzuigerPitchCur;
		stofzuigerAudioSource.Play ();

		//manager refs
		if(GameManager.instance != null){
			GameManager.instance.playerTransform = myTransform;
			GameManager.instance.playerScript = this;
		}

		// Created at the scene root, not parented, so it ignores the player's rotation.
		GameObject _refO = new GameObject ("refO");
		myRefTransform = _refO.transform;
		myRefTransform.ResetTransform ();

		curToolIndex = 0;

		jumpForceTarget = Vector3.zero;
		jumpForceCur = jumpForceTarget;

		stuckToFruit = false;

		isGrounded = false;
		groundedDur = 20;
		groundedCounter = 0;

		legTurn = 0;
		stepRate = 0.1f;
		stepCounter = 0;

		bodySpringTarget = 0.1f;
		bodySpringCur = bodySpringTarget;

		limbWidth = 0.01f;
		myHead = myTransform.Find ("head");

		myRigidbody = GetComponent<Rigidbody>();

		// Body line: two points, rounded caps, width limbWidth (0.01), drawn with skinMatUse.
		bodyPoints = new Vector3[2];
		GameObject _bodyO = new GameObject ("bodyO");
		Transform _bodyOT = _bodyO.transform;
		_bodyOT.parent = myTransform;
		_bodyOT.ResetTransform ();
		LineRenderer _bodyLR = _bodyO.AddComponent<LineRenderer> ();
		_bodyLR.positionCount = 2;
		_bodyLR.numCapVertices = 6;
		_bodyLR.material = skinMatUse;
		float _bodyW = limbWidth;
		_bodyLR.startWidth = _bodyW;
		_bodyLR.endWidth = _bodyW;
		bodyLine = _bodyLR;

		//limbs
		legPoints = new System.Collections.Generic.List<Vector3[]> ();
		legLines = new System.Collections.Generic.List<LineRenderer> ();
		// Index 0 sits on the +right side and index 1 on the left, matching the side signs used in
		// UpdateLegs and UpdateArms.
		for (int i = 0; i < 2; i++) {
			GameObject _legO = new GameObject ("legO");
			Transform _legOT = _legO.transform;
			_legOT.parent = myTransform;
			_legOT.ResetTransform ();
			LineRenderer _legLR = _legO.AddComponent<LineRenderer> ();
			_legLR.positionCount = 2;
			_legLR.numCapVertices = 6;
			_legLR.material = skinMatUse;
			float _legW = limbWidth;
			_legLR.startWidth = _legW;
			_legLR.endWidth = _legW;
			legLines.Add (_legLR);
			legPoints.Add (new Vector3[2]);
		}
		armPoints = new System.Collections.Generic.List<Vector3[]> ();
		armLines = new System.Collections.Generic.List<LineRenderer> ();
		for (int i = 0; i < 2; i++) {
			GameObject _armO = new GameObject ("armO");
			Transform _armOT = _armO.transform;
			_armOT.parent = myTransform;
			_armOT.ResetTransform ();
			LineRenderer _armLR = _armO.AddComponent<LineRenderer> ();
			_armLR.positionCount = 2;
			_armLR.numCapVertices = 6;
			_armLR.material = skinMatUse;
			float _armW = limbWidth;
			_armLR.startWidth = _armW;
			_armLR.endWidth = _armW;
			armLines.Add (_armLR);
			armPoints.Add (new Vector3[2]);
		}

		stepAudioSource = AudioManager.instance.CreateSource (false, false, false);

		//net
		if(netTransform!=null){
			if (netTransform.Find ("content") != null) {
				if (netTransform.Find ("content").Find ("netNet") != null) {
					netNetTransform = netTransform.Find ("content").Find ("netNet");
					if (netNetTransform != null) {
						netNetScaleOriginal = netNetTransform.localScale;
						netNetScaleTarget = netNetScaleOriginal;
						netNetScaleCur = netNetScaleTarget;
						netSwingFacStart = 2.25f;
						netSwingFacEnd = 0;
						netSwingFacTarget = netSwingFacStart;
						netSwingFacCur = netSwingFacTarget;
						netSwingExtra = 0;
						netSwingExtraTemp = netSwingExtra;
						netSwing = false;
						netSwingStopDur = 10;
						netSwingStopCounter = netSwingStopDur;
					}
				} else {
					netNetTransform = netTransform;
				}
			} else {
				netNetTransform = netTransform;
			}
		}
		netPosHide = Vector3.zero;
		netPosHide.y -= 1000;

		//schaar
		if (schaarTransform != null && schaarBladePartTransforms != null && schaarBladePartTransforms.Length > 0) {
			schaarBladeRotTarget = new Quaternion[schaarBladePartTransforms.Length];
			schaarBladeRotCur = new Quaternion[schaarBladePartTransforms.Length];
			schaarBladeRotOriginal = new Quaternion[schaarBladePartTransforms.Length];
		}
		schaarKnipDur = 20;
		schaarKnipCounter = schaarKnipDur;
		schaarPosHide = Vector3.zero;
		schaarPosHide.y -= 1000;

		//stofzuiger
		inZuig = false;
		stofzuigerPosHide = Vector3.zero;
		stofzuigerPosHide.y -= 1000;
		if (stofzuigerTransform != null) {
			stofzuigerTipTransform = stofzuigerTransform.Find ("tip");
		}
		zuigFwdExtraTarget = 0;
		zuigFwdExtraCur = zuigFwdExtraTarget;
		// Saves the inspector emission rate, then zeroes it until X is held on the stofzuiger.
		if (stofzuigerParticleSystem != null) {
			stofzuigerParticleEmitRateOriginal = stofzuigerParticleSystem.emissionRate;
			stofzuigerParticleSystem.emissionRate = 0;
		}

		// The end and final flags are only ever switched on here.
		if (SetupManager.instance.isEnd) {
			inEnd = true;
		}

		if (SetupManager.instance.isFinal) {
			inFinal = true;
		}
	}

	/// <summary>
	/// Per-frame logic: input, tool state, grounding, step effects and the fruit catch; the physics
	/// movement happens in FixedUpdate.
	/// </summary>
	void Update () {

		//AUDIO
		if (stofzuigerAudioSource != null) {
			float _lerpF0 = 10f;
			float _lerpF1 = 2.5f;

			// Lerp with k * deltaTime gives an exponential ease; at 60 fps the volume closes about
			// 1/6 of the gap per frame and the pitch about 1/24.
			stofzuigerVolCur = Mathf.Lerp (stofzuigerVolCur, stofzuigerVolTarget, _lerpF0 * Time.deltaTime);
			stofzuigerPitchCur = Mathf.Lerp (stofzuigerPitchCur, stofzuigerPitchTarget, _lerpF1 * Time.deltaTime);

			stofzuigerAudioSource.volume = stofzuigerVolCur;
			stofzuigerAudioSource.pitch = stofzuigerPitchCur;
		}

		//stayMyRef
		if (GameManager.instance != null && GameManager.instance.playerScript == null) {
			GameManager.instance.playerScript = this;
		}

		// While freeze is set, input, tool logic, grounding and steps are all skipped.
		if (!GameManager.instance.freeze) {

			animFac = inApple ? 0.005f : 1;

			//switchTool
			if (!inEnd && !inFinal && !stuckToFruit) {
				// On C the tool positions snap to the player, so the new tool's spring doesn't fly
				// in from an old spot.
				if (Input.GetKeyDown (KeyCode.C)) {
					curToolIndex++;
					if (curToolIndex > 2) {
						curToolIndex = 0;
					}

					schaarPosTarget = myTransform.position;
					schaarPosCur = schaarPosTarget;
					schaarPosAdd = Vector3.zero;

					netPosTarget = myTransform.position;
					netPosCur = netPosTarget;
					netPosAdd = Vector3.zero;

					stofzuigerTipPosTarget = myTransform.position;
					stofzuigerTipPosCur = stofzuigerTipPosTarget;
					stofzuigerTipPosAdd = Vector3.zero;
					// A vacuum still held stops here; it starts again if X is held on the vacuum.
					stofzuigerParticleSystem.emissionRate = 0;

					AudioManager.instance.PlaySound (
						toolAudioSource,
						AudioManager.instance.bop0,
						0.4f,0.7f,
						0.075f,0.08f
					);
				}
			}

			// Current slope angle minus the value LateUpdate stored last frame.
			if(inApple){
				hellingFacCur = GetHellingFac ();
				hellingDiff = hellingFacCur - hellingFacPrev;
			}

			if (inApple) {
				CheckForSurface ();
			}

			if (!inEnd && !inFinal && !stuckToFruit) {
				// Net: holding X winds netSwingExtra toward 0.25; releasing X starts the swing
				// toward angle 0. Within 0.025 of 0, it waits netSwingStopDur frames and then
				// returns to rest.
				if (curToolIndex == 0) {
					inZuig = false;
					inKnip = false;

					zuigFwdExtraTarget = 0;
					zuigFwdExtraCur = zuigFwdExtraTarget;

					stofzuigerVolTarget = 0;
					stofzuigerVolCur = stofzuigerVolTarget;

					if (!netSwing) {
						netSwingFacTarget = netSwingFacStart;
						netSwingExtraTemp = netSwingExtra;
						if (Input.GetKey (KeyCode.X)) {
							netSwingExtra = Mathf.Lerp (netSwingExtra, (1 / 4f), 10 * Time.deltaTime);
						}
						if (Input.GetKeyUp (KeyCode.X)) {
							netSwingExtra = 0;

							netSwing = true;
							netSwingStopCounter = 0;

							AudioManager.instance.PlaySound (
								toolAudioSource,
								BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.woosh0),
								0.65f,0.9f,
								0.9f,0.925f
							);
						}
					} else {
						netSwingFacTarget = netSwingFacEnd;
						if (BasicFunctions.IsApproximately (netSwingFacCur, netSwingFacTarget, 0.025f)) {
							if (netSwingStopCounter < netSwingStopDur) {
								netSwingStopCounter++;
							} else {
								netSwing = false;
								netSwingExtraTemp = 0;
							}
						}
					}
					// True during wind-up, the swing and the stop countdown; UpdateArms uses it to
					// circle arm 0 and join the second hand to it.
					inSwing = netSwing || netSwingExtra > 0 || netSwingStopCounter < netSwingStopDur;

					// netSwingExtra is added after the lerp, so holding X raises the angle above
					// rest. At 60 fps the lerp factor is 1/3, and cur = cur + (2.25 − cur)/3 +
					// 0.25 settles at 3.0 radians.
					netSwingFacCur = Mathf.Lerp (
						netSwingFacCur,
						netSwingFacTarget,
						20 * Time.deltaTime
					) + netSwingExtra;
				} else if (curToolIndex == 1) {
					// Schaar: the net angle is zeroed, so when the net comes back its angle eases
					// up from 0 to the start value.
					inSwing = false;
					netSwing = false;
					netSwingFacTarget = 0;
					netSwingFacCur = netSwingFacTarget;
					netSwingExtra = 0;

					inZuig = false;

					zuigFwdExtraTarget = 0;
					zuigFwdExtraCur = zuigFwdExtraTarget;

					stofzuigerVolTarget = 0;
					stofzuigerVolCur = stofzuigerVolTarget;

					//schaar
					if (!inKnip) {
						// A new cut starts only when none is running. The counter is set to 0 and
						// incremented in the same frame, so inKnip stays true for 19 frames.
						if (Input.GetKeyDown (KeyCode.X)) {
							schaarKnipCounter = 0;
							AudioManager.instance.PlaySound (
								toolAudioSource,
								BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.schaar0),
								0.45f,0.6f,
								0.225f,0.25f
							);
						}
					}
					if (schaarKnipCounter < schaarKnipDur) {
						schaarKnipCounter++;
					}
					inKnip = schaarKnipCounter < schaarKnipDur;
				} else if (curToolIndex == 2) {
					inSwing = false;
					netSwing = false;
					netSwingFacTarget = 0;
					netSwingFacCur = netSwingFacTarget;
					netSwingExtra = 0;

					inKnip = false;

					// Stofzuiger: targets are set again every frame X is held; the release frame
					// returns everything to idle, and zuigFwdExtraCur eases toward its target.
					if (Input.GetKey (KeyCode.X)) {
						inZuig = true;
						zuigFwdExtraTarget = (1 / 80f);
						stofzuigerParticleSystem.emissionRate = stofzuigerParticleEmitRateOriginal;

						stofzuigerVolTarget = 0.15f;
						stofzuigerPitchTarget = 0.9f;
					}
					if (Input.GetKeyUp (KeyCode.X)) {
						inZuig = false;
						zuigFwdExtraTarget = 0;
						stofzuigerParticleSystem.emissionRate = 0;

						stofzuigerVolTarget = 0;
						stofzuigerPitchTarget = 0.1f;
					}
					zuigFwdExtraCur = Mathf.Lerp (
						zuigFwdExtraCur,
						zuigFwdExtraTarget,
						10 * Time.deltaTime
					);
				}
			}

			//ground
			float _surfaceMaxRange = 0.03125f;
			Vector3 _surfaceDownStart = myTransform.position + myTransform.up * _surfaceMaxRange;
			Vector3 _surfaceDownEnd = myTransform.position;
			_surfaceDownEnd += myTransform.up*-_surfaceMaxRange;
			RaycastHit hit;
			if (Physics.Linecast (_surfaceDownStart, _surfaceDownEnd, out hit, collideLayerMask)) {
				// Landing frame only: dust at each foot and a landing sound. The inner loop reuses
				// the same point, so each foot gets two puffs.
				if (!isGrounded) {
					for (int i = 0; i < legLines.Count; i++) {
						for (int j = 0; j < 2; j++) {
							Vector3 _point = legPoints [i] [1];
							Vector3 _surfacePointCheckStart = _point + myTransform.up * 0.1f;
							Vector3 _surfacePointCheckEnd = _point;
							_surfacePointCheckEnd += myTransform.up * -0.1f;
							RaycastHit _surfaceHitCheck;
							if (Physics.Linecast (
								    _surfacePointCheckStart,
								    _surfacePointCheckEnd,
								    out _surfaceHitCheck,
								    collideLayerMask
							    )) {
								// Puts the dust 0.005 above the surface when a surface lies within
								// 0.1 of the foot.
								_point = _surfaceHitCheck.point + myTransform.up * 0.005f;
							}
							PrefabManager.instance.SpawnPrefab (PrefabManager.instance.dustParticles0 [1], _point, Quaternion.Euler (-90, 0, 0));
						}
					}

					if (!inApple) {
						AudioManager.instance.PlaySound (
							stepAudioSource,
							AudioManager.instance.glassLandClips0 [0],
							0.7f, 0.9f,
							0.45f, 0.5f
						);
					} else {
						AudioManager.instance.PlaySound (
							stepAudioSource,
							AudioManager.instance.fruitTapClips0 [0],
							0.3f, 0.45f,
							0.1f, 0.125f
						);
					}
				}
				isGrounded = true;
			} else {
				isGrounded = false;
			}
			if (myRefTransform != null) {
				myRefTransform.position = myTransform.position;
			}
			// Input is read only while grounded; in the air the counter resets and the body spring
			// loosens to 0.05.
			if (isGrounded) {
				if (groundedCounter < groundedDur) {
					groundedCounter++;
				}

				if (!inEnd && !inFinal) {
					hInput = Input.GetAxis ("Horizontal");
					vInput = Input.GetAxis ("Vertical");
				}

				bodySpringTarget = 0.1f;
				bodySpringCur = Mathf.Lerp (bodySpringCur, bodySpringTarget, 10 * Time.deltaTime);

				// Flat ground jumps along world up at factor 0.75; on a fruit along local up at
				// 0.4.
				if (!inEnd && !inFinal && Input.GetKeyDown (KeyCode.Z)) {
					Vector3 _dir = (inApple) ? (myTransform.up) : (Vector3.up);
					float _fac = (inApple) ? (0.4f) : (0.75f);
					InitJump (_dir, _fac);
				}
			} else {
				groundedCounter = 0;
				bodySpringCur = 0.05f;
			}

			// Flat movement: input turned into camera space, then y is dropped and the result
			// scaled by 0.005. Full input is 0.005 units per physics step, or 0.25 units/s at a
			// 0.02 s step; dropping y after the transform shortens forward speed when the camera
			// is pitched.
			if (!inApple) {
				//movement
				moveDirTarget.x = hInput;
				moveDirTarget.z = vInput;
				moveDirTarget = GameManager.instance.playerCamTransform.TransformDirection (moveDirTarget);
				moveDirTarget.y = 0;
				float _mdF = 0.005f;
				moveDirTarget.x *= _mdF;
				moveDirTarget.z *= _mdF;
				moveDir = Vector3.Lerp (moveDir, moveDirTarget, 10 * Time.deltaTime);
			}
			// _headFwdDir comes from a normalized moveDir with y removed, so the threshold only
			// skips a zero or purely vertical direction; the player then turns toward it at 20/s.
			if (!inApple) {
				Vector3 _headFwdStart = myTransform.position;
				Vector3 _headFwdEnd = _headFwdStart + moveDir.normalized;
				_headFwdEnd.y = _headFwdStart.y;
				Vector3 _headFwdDir = _headFwdEnd - _headFwdStart;
				if (_headFwdDir.magnitude > 0.0025f) {
					myTransform.rotation = Quaternion.Lerp (
						myTransform.rotation,
						Quaternion.LookRotation (_headFwdDir),
						20 * Time.deltaTime
					);
				}
			}

			//motion
			moving = moveDir.magnitude > 0.00125f;
			if (moving) {
				// Every stepRate (0.1 s) of movement the trailing leg flips; dust and a step sound
				// follow only once groundedCounter has reached groundedDur.
				if (stepCounter < stepRate) {
					stepCounter += Time.deltaTime;
				} else {

					if (isGrounded && groundedCounter >= groundedDur) {
						PrefabManager.instance.SpawnPrefab (
							PrefabManager.instance.dustParticles0 [0],
							legPoints [legTurn] [1] + myTransform.up * 0.00125f + myTransform.forward * -0.00125f,
							Quaternion.Euler (-90, 0, 0)
						);
						if (!inApple) {
							AudioManager.instance.PlaySound (
								stepAudioSource,
								BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.glassTapClips0),
								0.75f, 0.95f,
								0.65f, 0.7f
							);
						} else {
							// Fruit steps use much lower volume values than glass steps.
							AudioManager.instance.PlaySound (
								stepAudioSource,
								BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.fruitTapClips0),
								0.2f, 0.25f,
								0.00375f, 0.2f * 0.02f
							);
						}
					}

					stepCounter = 0;
					legTurn = (legTurn == 0) ? (1) : (0);
				}
			} else {
				stepCounter = 0;
			}

		}

		//fruitCatch
		if (!inApple && !stuckToFruit) {
			if (!isGrounded) {
				float _catchDist = 0.075f;
				Vector3 _checkForFruitStart = myTransform.position;
				Vector3 _checkForFruitEnd = _checkForFruitStart + (moveDir.normalized + moveDir.normalized + myRigidbody.velocity.normalized) * 0.33f * _catchDist;
				RaycastHit _fruitHit;
				if (Physics.Linecast (
					    _checkForFruitStart, 
					    _checkForFruitEnd, 
					    out _fruitHit, 
					    appleLayerMask)) {
					// The player sits 0.0075 off the fruit with forward along the surface normal
					// and up set to its old backward direction, then the Rigidbody becomes
					// kinematic with gravity off.
					fruitjePosTarget = _fruitHit.point + _fruitHit.normal * 0.0075f;
					fruitjeRotTarget = Quaternion.LookRotation (_fruitHit.normal, -myTransform.forward);

					myTransform.position = fruitjePosTarget;
					myTransform.rotation = fruitjeRotTarget;

					myRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
					myRigidbody.isKinematic = true;
					myRigidbody.useGravity = false;

					SetupManager.instance.justCleaned = false;
					stuckToFruit = true;
					// The tools stop while stuck, so a vacuum still held is let go here.
					stofzuigerVolTarget = 0;
					stofzuigerParticleSystem.emissionRate = 0;
					// Other tags leave curFruitIndex unchanged.
					switch(_fruitHit.transform.tag){
					case "apple":
						SetupManager.instance.curFruitIndex = 0;
						break;
					case "orange":
						SetupManager.instance.curFruitIndex = 1;
						break;
					case "melon":
						SetupManager.instance.curFruitIndex = 2;
						break;
					}
					GameManager.instance.globalTransition.Reset (
						true,
						4f,
						true,"fruit",
						false
					);
					// FixedUpdate stops calling UpdateGraphics once stuck, so this single call
					// poses the limbs at the new spot.
					UpdateGraphics ();

					for(int i = 0; i < 3; i++) {
						Vector3 _dpPos = myTransform.position;
						float _dpF = 0.025f;
						_dpPos.x += Random.Range (-_dpF, _dpF);
						_dpPos.y += Random.Range (-_dpF, _dpF);
						_dpPos.z += Random.Range (-_dpF, _dpF);
						PrefabManager.instance.SpawnPrefab (
							PrefabManager.instance.dustParticles0 [3],
							_dpPos,
							Quaternion.identity
						);
					}
					AudioManager.instance.PlaySound (
						GameManager.instance.popSource,
						AudioManager.instance.pop0,
						0.75F, 0.95F,
						0.45f, 0.475f
					);
				}
				Debug.DrawLine (_checkForFruitStart, _checkForFruitEnd, Color.cyan);
			}
		}
	}

	/// <summary>
	/// Physics-step logic: jump impulse, movement, graphics, tool parking and the end spin.
	/// </summary>
	void FixedUpdate () {
		if (!GameManager.instance.freeze && !stuckToFruit) {

			//jump
			jumpForceTarget = Vector3.Lerp (jumpForceTarget, Vector3.zero, 8f * Time.deltaTime);
			jumpForceCur = Vector3.Lerp (jumpForceCur, jumpForceTarget, 65f * Time.deltaTime);

			myRigidbody.AddForce (jumpForceCur, ForceMode.Impulse);

			//movement
			if (myRigidbody != null && !inApple) {
				myRigidbody.MovePosition (myRigidbody.position + moveDir);
			} else {
				myTransform.Translate (moveDir * Time.deltaTime, Space.World);
			}

			//apple movement
			if (inApple) {
				// A cross product is perpendicular to its first argument, so this move is
				// perpendicular to surfaceDir and stays along the surface; it is scaled by 0.125,
				// and slideDirection is added.
				moveDirTarget = Vector3.Cross (surfaceDir, myTransform.InverseTransformDirection (myTransform.right * vInput + myTransform.forward * -hInput)) * 0.125f;
				moveDirTarget += slideDirection;
				moveDir = Vector3.Lerp (moveDir, moveDirTarget, 10f * Time.deltaTime);

				// Forward is projected onto the surface plane and the player slerps to face it
				// with up pointing away from the surface.
				surfaceFwd = moveDir.magnitude > 0 ? moveDir.normalized : myTransform.forward.normalized;
				if (surfaceFwd != Vector3.zero) {
					float _lerpF = 20f;
					Vector3 _notAlignedSurface = -surfaceDir.normalized;
					Vector3 _projectedFwd = surfaceFwd - Vector3.Dot (surfaceFwd, _notAlignedSurface) * _notAlignedSurface;
					myTransform.rotation = Quaternion.Slerp (myTransform.rotation, Quaternion.LookRotation (_projectedFwd, _notAlignedSurface), _lerpF * Time.deltaTime);
				}

				// myGravity points away from the surface, so this adds 1.5 units/s² of velocity
				// toward it.
				myRigidbody.velocity += myGravity * -(1.5f * Time.deltaTime);
			}

			//graphics
			UpdateGraphics ();
		}

		// Stuck: only the head is updated, and every tool and its line is moved to the hide point.
		if (stuckToFruit) {
			UpdateHead ();
			if (netTransform != null) {
				netTransform.position = netPosHide;
				for (int i = 0; i < netLine.positionCount; i++) {
					netLine.SetPosition (i, netPosHide);
				}
			}
			if (schaarTransform != null) {
				schaarTransform.position = schaarPosHide;
			}
			if (stofzuigerTransform != null) {
				stofzuigerTransform.position = stofzuigerPosHide;
				for (int i = 0; i < stofzuigerLine.positionCount; i++) {
					stofzuigerLine.SetPosition (i, stofzuigerPosHide);
				}
			}
		} else {
			// Hides the two tools not in use; the active one is placed by UpdateArms.
			switch (curToolIndex) {
			case 0:
				//net
				schaarTransform.position = schaarPosHide;

				stofzuigerTransform.position = stofzuigerPosHide;
				for (int i = 0; i < stofzuigerLine.positionCount; i++) {
					stofzuigerLine.SetPosition (i, stofzuigerPosHide);
				}
				break;
			case 1:
				//schaar

				netTransform.position = netPosHide;
				for (int i = 0; i < netLine.positionCount; i++) {
					netLine.SetPosition (i, netPosHide);
				}

				stofzuigerTransform.position = stofzuigerPosHide;
				for (int i = 0; i < stofzuigerLine.positionCount; i++) {
					stofzuigerLine.SetPosition (i, stofzuigerPosHide);
				}
				break;
			case 2:
				//stofzuiger

				netTransform.position = netPosHide;
				for (int i = 0; i < netLine.positionCount; i++) {
					netLine.SetPosition (i, netPosHide);
				}

				schaarTransform.position = schaarPosHide;
				break;
			}
		}

		// End spin: at a 0.02 s step this is −1.5 degrees on x and z per step.
		if (inEnd && !inFinal) {
			float _spinF = 7.5f;
			float _spinX = -10f*_spinF * Time.deltaTime;
			float _spinY = 0f*_spinF * Time.deltaTime;
			float _spinZ = -10f*_spinF * Time.deltaTime;
			myTransform.Rotate (_spinX, _spinY, _spinZ);
		}
	}

	/// <summary>
	/// Order matters: UpdateBody writes bodyPoints, which the head, leg and arm updates read.
	/// </summary>
	void UpdateGraphics(){
		UpdateBody ();
		UpdateHead ();
		UpdateLegs ();
		UpdateArms ();
	}

	/// <summary>
	/// Scales the direction by fac × 0.01725 (0.75 on flat ground gives 0.0129375) into
	/// jumpForceTarget, which FixedUpdate applies. When grounded it adds sideways dust at each foot
	/// and a sound, then damps horizontal moveDir by 0.75 on flat ground or 0.375 on a fruit.
	/// </summary>
	void InitJump(Vector3 _dir,float _fac){
		Vector3 _f = _dir;
		float _fF = _fac*0.01725f;
		_f.x *= _fF;
		_f.y *= _fF;
		_f.z *= _fF;
		jumpForceTarget = _f;

		if (isGrounded) {
			for(int i = 0; i < legLines.Count; i++) {
				for(int k = 0; k < 2; k++) {
					float _side = (i == 0) ? (1) : (-1);
					PrefabManager.instance.SpawnPrefab (PrefabManager.instance.dustParticles0 [2], legPoints [i] [1], Quaternion.LookRotation (myTransform.right * _side) * Quaternion.Euler (-45, 0, 0));
				}
			}
			if (!inApple) {
				AudioManager.instance.PlaySound (
					stepAudioSource,
					BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.glassTapClips0),
					1.1f,1.2f,	
					0.9f,0.925f
				);
			} else {
				AudioManager.instance.PlaySound (
					stepAudioSource,
					BasicFunctions.PickRandomAudioClipFromArray (AudioManager.instance.fruitTapClips0),
					1.1f,1.2f,
					0.1f,0.125f
				);
			}
		}

		float _vF = inApple ? 0.375f : 0.75f;
		moveDir.x *= _vF;
		moveDir.z *= _vF;
	}

	/// <summary>
	/// Puts the head on the body top and eases it at 10/s to face down the body toward its base,
	/// turned −90° about x; the magnitude check skips the turn when top and base coincide.
	/// </summary>
	void UpdateHead(){
		if (myHead != null) {
			myHead.position = bodyPoints [1];
			Vector3 _headPos = myHead.position;
			Vector3 _headFwd = (bodyPoints [0] - _headPos).normalized;
			if (_headFwd.magnitude > 0) {
				Quaternion _tR = Quaternion.LookRotation (_headFwd, myTransform.forward) * Quaternion.Euler (-90, 0, 0);
				myHead.rotation = Quaternion.Lerp (myHead.rotation, _tR, 10f * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// The body top aims 0.0225 up from the base plus velocity × 0.025 as lean. When grounded it
	/// springs there using bodySpringCur, with SpringVector returning the velocity added to
	/// bodyTopCur; in the air it snaps.
	/// </summary>
	void UpdateBody(){
		if (bodyLine != null) {
			Vector3 _start = myTransform.position;
			Vector3 _end = _start;
			_end += myTransform.up * 0.0225f;
			bodyTopTarget = _end;
			bodyTopTarget += myRigidbody.velocity * 0.025f;
			if (isGrounded) {
				bodyTopAdd = BasicFunctions.SpringVector (bodyTopAdd, bodyTopCur, bodyTopTarget, 0, bodySpringCur, 0.5f, 0.925f);
				bodyTopCur += bodyTopAdd;
			} else {
				bodyTopCur = bodyTopTarget;
			}
			bodyPoints [0] = _start;
			bodyPoints [1] = bodyTopCur;
			bodyLine.SetPositions (bodyPoints);
		}
	}

	/// <summary>
	/// The foot starts 0.025 below and 0.01 to the side of the hip. Grounded and moving, it reaches
	/// forward by speed × 4 × animFac ± 0.015, and the leg matching legTurn trails; at full flat
	/// speed that is 0.035 for the lead and 0.005 for the trail. In the air the feet spread and
	/// tuck, and inFinal overrides the pose.
	/// </summary>
	void UpdateLegs(){
		for (int i = 0; i < legLines.Count; i++) {
			
			float _legSide = (i == 0)?(1):(-1);
			float _legSwitch = ((i == legTurn) ? (-1) : (1));

			Vector3 _bodyPos = bodyPoints [0];
			Vector3 _legPos = _bodyPos;

			_legPos += myTransform.up * -0.025f;
			_legPos += myTransform.right * (_legSide * 0.01f);


			if (isGrounded) {
				if (moving) {
					_legPos += myTransform.forward * (moveDir.magnitude * (4 * animFac));
					_legPos += myTransform.forward * (_legSwitch * 0.015f);
				}
			} else {
				_legPos += myTransform.right * (_legSide * 0.0075f);
				_legPos += myTransform.up * 0.00675f;
			}

			if (inFinal) {
				_legPos = _bodyPos;
				_legPos += myTransform.forward * 0.005f;
				_legPos += myTransform.right * (_legSide * 0.025f);
			}

			legPoints [i] [0] = _bodyPos;
			// Grounded feet ease at 10/s; airborne feet trail by velocity × 0.0325 with no easing.
			legPoints [i] [1] = (isGrounded) ? (Vector3.Lerp (legPoints [i] [1], _legPos, 10 * Time.deltaTime)) : (_legPos + myRigidbody.velocity * 0.0325f);

			legLines [i].SetPositions (legPoints [i]);
		}
	}

	/// <summary>
	/// Shoulders sit at the body's midpoint. _armSwitch is the opposite of the legs' sign, so arms
	/// counter-swing. The active tool then overrides the hand positions and is placed itself.
	/// </summary>
	void UpdateArms(){
		for (int i = 0; i < armLines.Count; i++) {
			
			float _armSide = (i == 0)?(1):(-1);
			float _armSwitch = ((i != legTurn) ? (-1) : (1));

			Vector3 _bodyPos = BasicFunctions.LerpByDistance (bodyPoints [0], bodyPoints [1], Vector3.Distance (bodyPoints [0], bodyPoints [1]) * 0.5f);
			Vector3 _armPos = _bodyPos;

			_armPos += myTransform.up * -0.01f;
			_armPos += myTransform.right * (_armSide * 0.02f);


			if (isGrounded) {
				if (moving) {
					_armPos += myTransform.forward * (moveDir.magnitude * (4 * animFac));
					_armPos += myTransform.forward * (_armSwitch * 0.015f);
				}
			} else {
				_armPos += myTransform.up * 0.0125f;
			}

			// During a net swing, arm 0 circles the shoulder on netSwingFacCur with radius 0.025.
			if (i == 0 && inSwing) {
				
				float _sF = 0.025f;
				_armPos += myTransform.up * (Mathf.Sin (netSwingFacCur)*_sF);
				_armPos += myTransform.forward * (Mathf.Cos (netSwingFacCur)*_sF);
			}

			if (inFinal) {
				_armPos = _bodyPos;
				_armPos += myTransform.up * -0.0025f;
				_armPos += myTransform.right * (_armSide * 0.02f);
			}

			armPoints [i] [0] = _bodyPos;
			armPoints [i] [1] = (isGrounded) ? (Vector3.Lerp (armPoints [i] [1], _armPos, 10 * Time.deltaTime)) : (_armPos + myRigidbody.velocity * 0.025f);
			armPoints [i] [1] += myTransform.forward * (netSwingExtraTemp * 0.0125f);

			if (curToolIndex == 0) {
				//net

				if (netTransform != null && netLine != null) {

					//net
					if (i == 0) {
						// The net head sits 0.0375 from the hand at the swing angle; at rest (2.25
						// rad) that is 0.029 up and 0.024 back, at 0 it is 0.0375 straight ahead.
						// It springs there except in the air or mid-swing.
						netPosTarget = armPoints [i] [1];
						float _nF = 0.0375f;
						netPosTarget += myTransform.up * (Mathf.Sin (netSwingFacCur) * _nF);
						netPosTarget += myTransform.forward * (Mathf.Cos (netSwingFacCur) * _nF);
						netPosAdd = BasicFunctions.SpringVector (
							netPosAdd,
							netPosCur,
							netPosTarget,
							0f,
							0.1f,
							0.5f,
							0.925f
						);
						netPosCur += netPosAdd;
						if (!isGrounded || netSwing) {
							netPosCur = netPosTarget;
						}
						netTransform.position = netPosCur;

						// Handle line: from 0.01875 along the net's forward down to 0.01875 past
						// the hand.
						Vector3 _nlUp = netPosCur;
						_nlUp += netTransform.forward * 0.01875f;
						Vector3 _nlDwn = armPoints [i] [1];
						Vector3 _nlYUp = (netPosCur - _nlDwn).normalized;
						_nlDwn = armPoints [i] [1] + _nlYUp * -0.01875f;
						netLine.SetPosition (0, _nlUp);
						netLine.SetPosition (1, _nlDwn);

						Vector3 _tF = (_nlDwn - _nlUp).normalized;
						if (_tF.magnitude > 0) {
							Quaternion _tR = Quaternion.LookRotation (_tF, myTransform.right) * Quaternion.Euler (0, 0, 90);
							if (!isGrounded || netSwing) {
								netTransform.rotation = _tR;
							} else {
								netTransform.rotation = Quaternion.Lerp (netTransform.rotation, _tR, 10 * Time.deltaTime);
							}
						}

						// The netting's y scale stretches with spring lag: 0.625 + distance × 30,
						// clamped to [0.625, 1.5], so a lag of 0.01 gives 0.925; a swing forces
						// 1.5.
						if (netNetTransform != null) {
							netNetScaleTarget = netNetScaleOriginal;
							float _netNSF = Vector3.Distance (netPosCur, netPosTarget) * 30;
							float _nNSFMin = 0.625f;
							float _nNSFMax = 1.5f;
							float _nNSFFinal = (netSwing) ? (_nNSFMax) : (Mathf.Clamp (_nNSFMin + _netNSF, _nNSFMin, _nNSFMax));
							netNetScaleTarget.y *= _nNSFFinal;
							netNetScaleCur = Vector3.Lerp (
								netNetScaleCur,
								netNetScaleTarget,
								20 * Time.deltaTime
							);
							netNetTransform.localScale = netNetScaleCur;
						}
					} else if (i == 1 && inSwing) {
						// While swinging, the second hand joins the first on the handle.
						armPoints [1] [1] = armPoints [0] [1];
					}

				}

			} else if (curToolIndex == 1) {
				//schaar

				if (i == 0) {
					// Scissors sit 37.5% up the body and 0.0275 forward, plus 0.001 per frame left
					// in the cut, so a cut juts them out to about 0.0465 and eases them back.
					Vector3 _sbPos = BasicFunctions.LerpByDistance (bodyPoints [0], bodyPoints [1], Vector3.Distance (bodyPoints [0], bodyPoints [1]) * 0.375f);
					schaarPosTarget = _sbPos;
					float _schaarFwdAdd = 0.0275f + (schaarKnipDur - schaarKnipCounter) * 0.001f;
					schaarPosTarget += myTransform.forward * _schaarFwdAdd;
					schaarPosAdd = BasicFunctions.SpringVector (
						schaarPosAdd,
						schaarPosCur,
						schaarPosTarget,
						0f,
						0.2f,
						0.5f,
						0.9f
					);
					schaarPosCur += schaarPosAdd;
					if (!isGrounded || netSwing) {
						schaarPosCur = schaarPosTarget;
					}
					schaarTransform.position = schaarPosCur;

					Vector3 _sF = (_sbPos - schaarPosCur).normalized;
					if (_sF.magnitude > 0) {
						Quaternion _sR = Quaternion.LookRotation (_sF, myTransform.right) * Quaternion.Euler (0, 0, 90);
						if (!isGrounded || netSwing) {
							schaarTransform.rotation = _sR;
						} else {
							schaarTransform.rotation = Quaternion.Lerp (
								schaarTransform.rotation,
								_sR,
								10 * Time.deltaTime
							);
						}
					}

					// Blades rotate ±50° about y when open and to 0 during a cut, at 30/s; blade 0
					// uses the + sign and the rest −.
					for (int j = 0; j < schaarBladePartTransforms.Length; j++) {
						float _sbSide = (j == 0)?(1):(-1);
						float _sbF = (inKnip) ? (0f) : (50f);
						schaarBladeRotTarget [j] = Quaternion.Euler (0, _sbF*_sbSide, 0);
						schaarBladeRotCur [j] = Quaternion.Lerp (
							schaarBladeRotCur [j],
							schaarBladeRotTarget [j],
							30 * Time.deltaTime
						);
						schaarBladePartTransforms [j].localRotation = schaarBladeRotCur [j];
					}
				}

				// Both hands snap to the scissors' hand pivots, replacing the pose computed above.
				armPoints [i] [1] = schaarHandPivotTransforms [i].position;

			} else if (curToolIndex == 2) {
				//stofzuiger

				if (i == 0) {
					
					// The stofzuiger body is placed directly, with no spring, and copies the
					// player's rotation; only the tip is sprung.
					Vector3 _szPos = BasicFunctions.LerpByDistance (bodyPoints [0], bodyPoints [1], Vector3.Distance (bodyPoints [0], bodyPoints [1]) * 0.375f);
					stofzuigerPosTarget = _szPos;
					stofzuigerPosTarget += myTransform.forward * -0.012875f;
					stofzuigerPosTarget += myTransform.up * -0.0025f;
					stofzuigerPosCur = stofzuigerPosTarget;
					stofzuigerTransform.position = stofzuigerPosCur;
					stofzuigerTransform.rotation = myTransform.rotation;

					stofzuigerTipPosTarget = _szPos;
					stofzuigerTipPosTarget += myTransform.forward * 0.0175f;
					stofzuigerTipPosTarget += myTransform.up * -0.005f;
					stofzuigerTipPosTarget += myTransform.right * (0.02f * _armSide);
					stofzuigerTipPosTarget += myTransform.forward * zuigFwdExtraCur;
					stofzuigerTipPosTarget += myTransform.right * -zuigFwdExtraCur;

					stofzuigerTipPosAdd = BasicFunctions.SpringVector (
						stofzuigerTipPosAdd,
						stofzuigerTipPosCur,
						stofzuigerTipPosTarget,
						0f,
						0.25f,
						0.25f,
						0.925f
					);
					stofzuigerTipPosCur += stofzuigerTipPosAdd;
					stofzuigerTipTransform.position = stofzuigerTipPosCur;
					// This snap comes after the tip transform was placed, so it affects the hose
					// line and next frame's spring start, not the tip transform this frame.
					if (!isGrounded || inZuig) {
						stofzuigerPosCur = stofzuigerPosTarget;
						stofzuigerTipPosCur = stofzuigerTipPosTarget;
					}

					// Hose: start, mid and end points, with the mid sagging 0.0075 down and 0.01
					// right, smoothed by two BasicFunctions.Chaikin passes. positionCount follows
					// the result; the tip faces along mid→end and the hand sits 45% of the way
					// along it.
					if (stofzuigerLine != null) {
						Vector3 _nozStart = stofzuigerPosCur + stofzuigerTransform.right * 0.005f;
						Vector3 _nozEnd = stofzuigerTipPosCur + stofzuigerTipTransform.up * -0.0025f;
						Vector3 _nozMid = BasicFunctions.LerpByDistance (_nozStart, _nozEnd, Vector3.Distance (_nozStart, _nozEnd) * 0.5f);
						_nozMid += myTransform.up * -0.0075f;
						_nozMid += myTransform.right * 0.01f;
						Vector3[] _nlBezierPoints = {
							_nozStart,
							_nozMid,
							_nozEnd
						};
						Vector3[] _finalPoints = BasicFunctions.Chaikin (BasicFunctions.Chaikin (_nlBezierPoints));
						stofzuigerLine.positionCount = _finalPoints.Length;
						stofzuigerLine.SetPositions (_finalPoints);
						Vector3 _nozP0 = _nlBezierPoints [1];
						Vector3 _nozP1 = _nlBezierPoints [2];
						Quaternion _nozR = Quaternion.LookRotation ((_nozP1 - _nozP0).normalized) * Quaternion.Euler (90, 0, 0);
						stofzuigerTipTransform.rotation = _nozR;
						armPoints [i] [1] = BasicFunctions.LerpByDistance (_nozP0, _nozP1, Vector3.Distance (_nozP0, _nozP1) * 0.45f) + stofzuigerTipTransform.forward * -0.0075f;
					}
				}

				// While sucking, the second hand grips just beside the first.
				if (i == 1 && inZuig) {
					armPoints [i] [1] = armPoints [0] [1] + stofzuigerTipTransform.forward * 0.0075f + stofzuigerTipTransform.right * -0.0075f;
				}
			}

			armLines [i].SetPositions (armPoints [i]);
		}
	}
		
	/// <summary>
	/// Casts from 0.3 above to 30 below along local up; on a miss the previous surface values are
	/// kept.
	/// </summary>
	void CheckForSurface(){
		if (myTransform != null) {
			
			float _surfaceMaxRange = 3;
			Vector3 _surfaceDownStart = myTransform.position + myTransform.up * (_surfaceMaxRange * 0.1f);
			Vector3 _surfaceDownEnd = myTransform.position;
			_surfaceDownEnd += myTransform.up*-(_surfaceMaxRange*10f);
			RaycastHit hit;
			if (Physics.Linecast (_surfaceDownStart, _surfaceDownEnd, out hit, collideLayerMask)) {
				surfacePoint = hit.point;

				surfaceDir = -hit.normal;

				myGravity = -(surfaceDir * 1);

				mainTargetRot = Quaternion.LookRotation (surfaceDir);
			}
		}
	}

	/// <summary>
	/// Runs after every Update, so the next frame's hellingDiff is measured against this frame.
	/// </summary>
	void LateUpdate(){
		if (inApple) {
			hellingFacPrev = GetHellingFac ();
		}
	}

	/// <summary>
	/// Returns Acos of the hit normal's y: the angle in radians between the surface normal and
	/// world up, taken 0.01 ahead. Flat is 0, a normal with y 0.5 gives 1.047, and a miss returns
	/// 1.
	/// </summary>
	float GetHellingFac(){
		float _helling = 1f;
		Vector3 _hellingFwdUp = myTransform.position + myTransform.forward * 0.01f + myTransform.up * 0.05f;
		Vector3 _hellingFwdDown = myTransform.position + myTransform.forward * 0.01f;
		_hellingFwdDown += myTransform.up * -0.05f;
		RaycastHit hit;
		if (Physics.Linecast (_hellingFwdUp, _hellingFwdDown, out hit, collideLayerMask)) {
			_helling = Mathf.Acos (hit.normal.y);
		}
		Debug.DrawLine (_hellingFwdUp, _hellingFwdDown, Color.magenta);
		return _helling;
	}

	void CheckSliding(){
		float _maxSlideFactor = 0.1f;
		Vector3 _start = myTransform.position + myTransform.up * 0.5f;
		Vector3 _end = myTransform.position;
		_end += myTransform.up * -0.5f;
		sliding = false;
		RaycastHit hit;
		if (Physics.Raycast (_start, _end, out hit, 1f, collideLayerMask) || moveDir.y < -0.1f) {

			float _dif = Vector3.Angle (hit.normal, myTransform.up);
			if (_dif > _maxSlideFactor) {
				sliding = true;
			}			
			Debug.Log (_dif.ToString () + " || " + _maxSlideFactor.ToString ());

			Vector3 _slideSpeed = hit.normal;
			float _ssF = 0.025f;
			slideDirection.x += _slideSpeed.x * _ssF;
			slideDirection.y += -_slideSpeed.y * _ssF;
			slideDirection.z += _slideSpeed.z * _ssF;
			slideDirection = Vector3.Slerp (slideDirection, Vector3.zero, 10 * Time.deltaTime);

		} else {
			Physics.Raycast (myTransform.position + myTransform.up, -myTransform.up, out hit);

			if (Vector3.Angle (hit.normal, myTransform.up) > _maxSlideFactor || moveDir.y < -0.1f) {
				sliding = true;
			}
		}
	}
}
