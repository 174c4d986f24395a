/*
 * A follow camera orbits the player's reference transform at a fixed 55° pitch and a yaw tied to
 * the player's yaw. It eases toward that point after pushing the target position off occluders and
 * aims at an average of the player and fruit positions. It also drives a mask object, maskA,
 * placed just in front of the lens. FixedUpdate eases the mask's focus point and scale, growing it
 * when the player is near the core or the fruit is clean; Update then projects it onto the screen.
 * Start registers the camera and its transform with GameManager, and FixedUpdate keeps the
 * background turned to the camera's yaw.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

    private Transform myTransform;
    private Camera myCam;

	public float smooth = 4f;

	public Transform camPivot;

    [Header("focus target")]
	public PlayerScript playerFollow;

    [Header("offsets")]
    public Vector3 posOffset;
	public Vector3 rotOffset;

	public Vector3 posOffsetCin;
	public Vector3 rotOffsetCin;

    private float angularRot;

    //positions & rotations
	public float rotateAround = 70f;
    /// <summary>
    /// Used as the pitch angle, in degrees, of the orbit rotation.
    /// </summary>
    private float cameraHeight = 55f;
    private float camRotateSpeed = 120f;
    public bool isCinematic;
	public bool followPlayer;

	public LayerMask camCollideLayerMask;
	public bool limitZ;

	private bool hardSet;

    public Transform fruitCore;

    [Header("Camera Properties")]
    public float DistanceAway;
    public float DistanceUp;

    [Header("Player to follow")]
    public Transform target;

    [Header("Layer(s) to include")]
    public LayerMask CamOcclusion;

    [Header("Map coordinate script")]
    private RaycastHit hit;
    
    private float cameraPan;

    private Vector3 camPosition;
    private Vector3 camMask;

    private Vector3 followMask;

    //core thing
    public Transform maskA;
    public Transform maskB;

    public Transform coreMask;

    [HideInInspector]
    public float maskScaleFacTarget;
    [HideInInspector]
    public float maskScaleFacCur;

    private Vector3 maskAScaleOriginal;
    private Vector3 maskBScaleOriginal;

    [HideInInspector]
    public bool focusOnCore;

    private Vector3 maskFocusPointTarget;
    private Vector3 maskFocusPointCur;

    void Start() {
        myTransform = transform;

        hardSet = false;

        if (target != null) {
            // Only an initial yaw; FixedUpdate replaces it every step with the player's yaw +
            // 145°.
            rotateAround = playerFollow.myRefTransform.eulerAngles.y - 45f;
        }

        myCam = GetComponent<Camera>();

        if (GameManager.instance != null) {
            GameManager.instance.playerCamTransform = myTransform;
        }

        if (maskA != null) {
            maskScaleFacTarget = 1f;
            maskScaleFacCur = maskScaleFacTarget;

            maskAScaleOriginal = maskA.localScale;
        }

        if (GameManager.instance != null) {
            GameManager.instance.cameraScript = this;
        }
    }

    void Update() {
        //core mask
        if (maskA != null) {
            // The player counts as near the core when within 0.2 of the world origin.
            if (Vector3.Distance(GameManager.instance.playerTransform.position, Vector3.zero) <= 0.2f) {
                focusOnCore = true;
            } else {
                focusOnCore = false;
            }


            //to focus point to viewport
            Vector3 vpp = myCam.WorldToViewportPoint(maskFocusPointCur);
            // The smoothed focus point keeps its screen position but is moved to 0.015 units in
            // front of the camera, so the mask overlays that point from the camera's view.
            vpp.z = 0.015f;

            maskA.position = myCam.ViewportToWorldPoint(vpp);

            //look
            Vector3 maskAFromPos = maskA.position;
            Vector3 maskAToPos = (myTransform.position - maskAFromPos).normalized;
            // After facing the camera, the mask is turned 180° about x.
            maskA.rotation = Quaternion.LookRotation(maskAToPos) * Quaternion.Euler(180f, 0f, 0f);
        }
    }

    void FixedUpdate() {
        if (GameManager.instance != null && GameManager.instance.playerScript != null) {
            if (GameManager.instance.playerScript.inFinal) {
                float zoomFac = 0.2f;
                float panFac = 0.01f;

                // A slow sway with period 2π/0.2 ≈ 31 seconds, at most 0.001° pitch and 0.005° yaw
                // per physics step.
                float camZoomPan = Mathf.Sin(Time.time * zoomFac) * panFac * 0.1f;
                float camAroundPan = Mathf.Cos(Time.time * zoomFac) * panFac * 0.5f;

                myTransform.Rotate(camZoomPan, camAroundPan, 0f);
            }
        }

        //core mask
        if (maskA != null) {
            if (!AppleContainer.instance.clean) {
                maskFocusPointTarget = GameManager.instance.playerTransform.position;
                maskScaleFacTarget = 1.25f;
                
                // Near the core, the focus moves halfway between player and core; for a player at
                // (0.1,0,0) and a core at the origin it targets (0.05,0,0), with scale 2.
                if (focusOnCore) {
                    maskFocusPointTarget += fruitCore.position;
                    maskFocusPointTarget *= 0.5f;
                    maskScaleFacTarget = 2f;
                }
            } else {
                maskFocusPointTarget = GameManager.instance.playerTransform.position;
                // Once clean, the mask grows to 12.5 times its size and eases at 1/8 speed: focus
                // rate 2.5 × 0.125 = 0.3125 and scale rate 0.15625 per second.
                maskScaleFacTarget = 12.5f;
            }

            float cleanFac = AppleContainer.instance.clean ? 0.125f : 1f;

            maskFocusPointCur = Vector3.Lerp(maskFocusPointCur, maskFocusPointTarget, 2.5f * cleanFac * Time.deltaTime);
            maskScaleFacCur = Mathf.Lerp(maskScaleFacCur, maskScaleFacTarget, 2.5f * cleanFac * 0.5f * Time.deltaTime);
            
            maskA.localScale = maskAScaleOriginal * maskScaleFacCur;
        }

        if (target != null && playerFollow != null) {
            rotateAround = playerFollow.myRefTransform.eulerAngles.y + 145f;
            
            Vector3 followPos = playerFollow.myRefTransform.position;
            
            Quaternion camYRotation = Quaternion.Euler(cameraHeight, rotateAround, cameraPan);
            // Rotating Vector3.one gives a diagonal of length √3, so the camera sits
            // DistanceAway·√3 back along that rotated diagonal, lifted by DistanceUp.
            Vector3 aimRotation = camYRotation * Vector3.one;

            camPosition = followPos + Vector3.up * DistanceUp - aimRotation * DistanceAway;
            // camMask keeps the unclamped and unoccluded position, which OccludeRay casts toward
            // from the player.
            camMask = followPos + Vector3.up * DistanceUp - aimRotation * DistanceAway;

            if (limitZ) {
                float limitZRadius = -0.75f;

                // With limitZ, the camera's z is never allowed above -0.75.
                if (camPosition.z > limitZRadius) {
                    camPosition.z = limitZRadius;
                }
            }


            // OccludeRay may move camPosition and sets smooth, so it must run before
            // SmoothCamMethod uses both.
            OccludeRay(ref followPos);
            SmoothCamMethod();


            Vector3 globalTop;
            
            if (playerFollow.inApple) {
                // Inside the apple, the player counts twice against the core and the sum is scaled
                // by 0.33. Outside, the camera aims at the plain mean of the player and three
                // fruits, which assumes fruitTransforms has at least three entries.
                globalTop = (playerFollow.myRefTransform.position + playerFollow.myRefTransform.position + fruitCore.position) * 0.33f;
            } else {
                globalTop = (playerFollow.myRefTransform.position + GameManager.instance.fruitTransforms[0].position + GameManager.instance.fruitTransforms[1].position + GameManager.instance.fruitTransforms[2].position) * 0.25f;
            }

            Vector3 dir = (globalTop - camPosition).normalized;
            
            myTransform.rotation = Quaternion.LookRotation(dir) * Quaternion.Euler(0f, angularRot * 5f, 0f);
            
            // Keeps the yaw within 0 to 360.
            if (rotateAround > 360) {
                rotateAround = 0;
            } else if (rotateAround < 0) {
                rotateAround += 360;
            }
        }


        //background
        if (GameManager.instance != null && GameManager.instance.backgroundTransform != null) {
            Vector3 camPos = GameManager.instance.playerCamTransform.position;
            Vector3 lookPos = camPos + GameManager.instance.playerCamTransform.forward;
            // Flattening the look point to the camera's height leaves only yaw, so the background
            // turns around the vertical axis without tilting.
            lookPos.y = camPos.y;

            Vector3 dir = (lookPos - camPos).normalized;

            GameManager.instance.backgroundTransform.rotation =  Quaternion.LookRotation(dir);
        }
    }

    void SmoothCamMethod() {
        // The ease rate is 6 normally or 10 after an occlusion hit; at dt 0.02 this covers 12% or
        // 20% of the gap per step.
        myTransform.position = Vector3.Lerp(myTransform.position, camPosition, Time.deltaTime * smooth);
    }

    public void HardSet() {
        // Snaps straight to the player's reference position, with no offset or easing.
        myTransform.position = playerFollow.myRefTransform.position;
    }

    void OccludeRay(ref Vector3 targetFollow) {
        // The follow speed starts at 6 each step, and an occluder below raises it to 10.
        smooth = 6f;
        RaycastHit wallHit;

        Debug.DrawLine(targetFollow, camMask, Color.red);

        //check obstruction
        if (Physics.Linecast(targetFollow, camMask, out wallHit, CamOcclusion)) {
            float distFrompoint = 0.5f;

            smooth = 10f;
            // Keeps the camera's height but moves x and z to 0.5 off the occluder along its
            // normal.
            camPosition = new Vector3(wallHit.point.x + wallHit.normal.x * distFrompoint, camPosition.y, wallHit.point.z + wallHit.normal.z * distFrompoint);
        }

        //to prevent clipping
        float clipSearchDist = 1f;

        Vector3 clipPlayerPos = camPosition;
        clipPlayerPos.y -= clipSearchDist;

        Vector3 clipCameraPos = camPosition;
        clipCameraPos.y += clipSearchDist;
        
        //check obstruction
        RaycastHit clipHit;

        if (Physics.Linecast(clipPlayerPos, clipCameraPos, out clipHit, CamOcclusion)) {
            float distFrompoint = 1f;

            smooth = 10f;
            if (camPosition.y > clipHit.point.y - 0.05f) {
                camPosition = new Vector3(clipHit.point.x + clipHit.normal.x * distFrompoint, camPosition.y, clipHit.point.z + clipHit.normal.z * distFrompoint);
            }
        }
    }
}
