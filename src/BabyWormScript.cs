/*
 * Drives a two-part worm whose top and bottom rigidbodies hop across whatever surface lies beneath
 * them. Each Update linecasts down each part's local axis to find the surface normal, turns the
 * part toward it, and, when a part lands, calls InitJump to push the other part. partTurn makes
 * the two parts jump alternately. FixedUpdate applies the fading jump impulses plus a pull toward
 * the surface. A LineRenderer joins the parts and a face sprite turns toward the camera. When the
 * player's tip comes near the top part, GetSucked removes the rigidbodies, FixedUpdate drags both
 * parts to the tip and then destroys the worm and lowers AppleContainer's worm count.
 */
using UnityEngine;

public class BabyWormScript : MonoBehaviour {

    [HideInInspector]
    public Transform myTransform;
    public Transform myFace;

    [HideInInspector]
    public Transform topTransform;
    [HideInInspector]
    public Transform bottomTransform;

    [HideInInspector]
    public Rigidbody topRigidbody;
    [HideInInspector]
    public Rigidbody bottomRigidbody;

    [Header("layerMasks")]
    public LayerMask collideLayerMask;

    private bool bottomGrounded;
    private bool topGrounded;

    /// <summary>
    /// Selects which landing may trigger the next jump. It starts at 0, so the bottom's landing
    /// launches the top first. After that, the top's landing (part 1) launches the bottom, and so
    /// on alternately.
    /// </summary>
    private int partTurn;

    private Vector3 topMoveDir;
    private Vector3 bottomMoveDir;

    /// <summary>
    /// Horizontal heading with x and z each in [-1, 1] and y at 0; it is not normalized and only
    /// feeds the sideways part of each jump.
    /// </summary>
    private Vector3 globalMoveDir;
    private float globalMoveFac;

    private float topInputH;
    private float topInputV;

    private float bottomInputH;
    private float bottomInputV;

    private float jumpForce;
    private float gravityForce;

    /// <summary>
    /// Ground checks run only while canLandCounter has reached canLandDur; the counter starts full,
    /// so checks run from the first frame.
    /// </summary>
    private int canLandDur;
    private int canLandCounter;

    private Vector3 topJumpForceTarget;
    private Vector3 topJumpForceCur;

    private Vector3 bottomJumpForceTarget;
    private Vector3 bottomJumpForceCur;

    private Vector3 topSurfaceFwd;
    private Vector3 topSurfaceDir;
    private Vector3 topGravity;
    private Quaternion topMainTargetRot;

    private Vector3 bottomSurfaceFwd;
    private Vector3 bottomSurfaceDir;
    private Vector3 bottomGravity;
    private Quaternion bottomMainTargetRot;

    /// <summary>
    /// While true, the worm keeps its reversed heading and counts Update frames up to
    /// moveBackToCenterDur before picking a fresh random heading.
    /// </summary>
    private bool moveBackToCenter;

    private int moveBackToCenterDurMin;
    private int moveBackToCenterDurMax;
    private int moveBackToCenterDur;
    private int moveBackToCenterCounter;

    private LineRenderer myLine;

    public Material lineMat;

    [HideInInspector]
    public bool sucked;

    /// <summary>
    /// During suction, suckForceCur eases toward suckForceTarget, which GetSucked sets to 5.
    /// </summary>
    private float suckForceTarget;
    private float suckForceCur;

    void Start() {
        myTransform = transform;
        
        // Expects children named "top" and "bottom"; the rest of the script uses both transforms
        // and their rigidbodies without further checks in most places.
        topTransform = myTransform.Find("top");
        // Both parts are unparented so their rigidbodies move in world space independently of this
        // object. FixedUpdate destroys them along with it.
        topTransform.parent = null;

        topRigidbody = topTransform.GetComponent<Rigidbody>();

        bottomTransform = myTransform.Find("bottom");
        bottomTransform.parent = null;

        bottomRigidbody = bottomTransform.GetComponent<Rigidbody>();


        // The line object stays a child of the worm, but with useWorldSpace its two points are set
        // directly to the detached parts each Update.
        GameObject lineGO = new GameObject("babyWormLineO");

        Transform lineT = lineGO.transform;
        lineT.parent = myTransform;
        BasicFunctions.ResetTransform(lineT);
        myLine = lineGO.AddComponent<LineRenderer>();
        myLine.positionCount = 2;
        myLine.material = lineMat;
        // The line is twice as wide as the top part's local x scale, so the body looks as thick as
        // its end parts.
        float lineW = topTransform.localScale.x * 2.0f;
        myLine.startWidth = lineW;
        myLine.endWidth = lineW;
        myLine.useWorldSpace = true;
        myLine.numCapVertices = 12;


        //settings
        jumpForce = 1.5f;
        gravityForce = 1.55f;

        canLandDur = 10;
        canLandCounter = canLandDur;

        globalMoveFac = 0.025f;

        // y stays 0 because Vector3 fields default to zero, which keeps the heading horizontal.
        globalMoveDir.x = Random.Range(-1f, 1f);
        globalMoveDir.z = Random.Range(-1f, 1f);

        moveBackToCenterDurMin = 280;
        moveBackToCenterDurMax = 320;

        moveBackToCenterDur = moveBackToCenterDurMin;
        moveBackToCenterCounter = moveBackToCenterDur;

        moveBackToCenter = false;

        sucked = false;

    }

    void Update() {
        if (!sucked) {
            if (moveBackToCenter) {
                if (moveBackToCenterCounter < moveBackToCenterDur) {
                    moveBackToCenterCounter++;
                } else {
                    globalMoveDir.x = Random.Range(-1f, 1f);
                    globalMoveDir.z = Random.Range(-1f, 1f);

                    moveBackToCenter = false;
                }
            } else {
                if (topGrounded) {
                    float heightCheckMax = 0.1375f;

                    // Once the bottom part rises to world height y ≥ 0.1375 while the top is
                    // grounded, the worm reverses its heading for 280 to 319 Update frames and then
                    // picks a new random direction.
                    if (bottomTransform.position.y >= heightCheckMax) {
                        moveBackToCenter = true;
                        moveBackToCenterDur = Mathf.RoundToInt(Random.Range(moveBackToCenterDurMin, moveBackToCenterDurMax));
                        moveBackToCenterCounter = 0;

                        // The heading flips sign, so the sideways push of the next jumps points
                        // back the way the worm came.
                        globalMoveDir = -globalMoveDir;
                    }
                }
            }

            if (canLandCounter < canLandDur) {
                canLandCounter++;
            }


            if (topTransform != null) {
                float topSurfaceSearchBoxSize = 3f;
                // The probe runs from 0.3 above the part to 30 below it along the part's own up
                // axis, so it follows the part onto walls and undersides. On a miss the previous
                // surface values are kept.
                Vector3 topSurfaceSearchStart = topTransform.position + topTransform.up * (topSurfaceSearchBoxSize * 0.1f);
                Vector3 topSurfaceSearchTarget = topTransform.position + topTransform.up * -(topSurfaceSearchBoxSize * 10f);

                RaycastHit topSurfaceSearchHit;

                if (Physics.Linecast(topSurfaceSearchStart, topSurfaceSearchTarget, out topSurfaceSearchHit, collideLayerMask)) {
                    // topSurfaceDir points into the surface and topGravity equals the surface
                    // normal; FixedUpdate pushes velocity opposite to topGravity, which is toward
                    // the surface.
                    topSurfaceDir = -topSurfaceSearchHit.normal;
                    topGravity = -(topSurfaceDir * 1f);
                    topMainTargetRot = Quaternion.LookRotation(topSurfaceDir);
                }

                topMoveDir = Vector3.Cross(topSurfaceDir, topTransform.InverseTransformDirection(topMoveDir));
                // If the cross product is zero, the part's own forward is used as the forward
                // direction.
                topSurfaceFwd = topMoveDir.magnitude > 0f ? topMoveDir.normalized : topTransform.forward.normalized;

                if (topSurfaceFwd != Vector3.zero) {
                    float rotFac = 20f;
                    Vector3 footPlaneDir = -topSurfaceDir.normalized;
                    // Removes the component of the forward direction that lies along the normal,
                    // leaving a tangent. LookRotation then gets a forward along the surface and an
                    // up equal to the normal. Slerp at 20·deltaTime gives a factor of about 0.33
                    // at 60 fps.
                    Vector3 footPlaneCross = topSurfaceFwd - Vector3.Dot(topSurfaceFwd, footPlaneDir) * footPlaneDir;
                    topTransform.rotation = Quaternion.Slerp(topTransform.rotation, Quaternion.LookRotation(footPlaneCross, footPlaneDir), rotFac * Time.deltaTime);
                }

                //ground check
                if (canLandCounter >= canLandDur) {
                    float groundedSearchBoxSize = 0.005f;
                    // A probe 0.005 above to 0.005 below the part along its up axis, so only
                    // near-contact counts as grounded.
                    Vector3 groundedSearchStart = topTransform.position + topTransform.up * (groundedSearchBoxSize);
                    Vector3 groundedSearchTarget = topTransform.position;
                    groundedSearchTarget += topTransform.up * -(groundedSearchBoxSize);

                    if (Physics.Linecast(groundedSearchStart, groundedSearchTarget, collideLayerMask)) {
                        // The jump starts only on the frame the part becomes grounded, so it fires
                        // once per landing rather than every frame spent on the ground.
                        if (!topGrounded) {
                            InitJump(jumpForce, 1);

                            topGrounded = true;
                        }
                    } else {
                        topGrounded = false;
                    }
                    
                    Debug.DrawLine(groundedSearchStart, groundedSearchTarget, Color.black);
                }
            }

            if (bottomTransform != null) {
                float bottomSurfaceSearchBoxSize = 3f;
                // Same surface search as for the top part, using the bottom part's own up axis.
                Vector3 bottomSurfaceSearchStart = bottomTransform.position + bottomTransform.up * (bottomSurfaceSearchBoxSize * 0.1f);
                Vector3 bottomSurfaceSearchTarget = bottomTransform.position + bottomTransform.up * -(bottomSurfaceSearchBoxSize * 10f);

                RaycastHit bottomSurfaceSearchHit;

                if (Physics.Linecast(bottomSurfaceSearchStart, bottomSurfaceSearchTarget, out bottomSurfaceSearchHit, collideLayerMask)) {
                    bottomSurfaceDir = -bottomSurfaceSearchHit.normal;
                    bottomGravity = -(bottomSurfaceDir * 1f);
                    bottomMainTargetRot = Quaternion.LookRotation(bottomSurfaceDir);
                }

                bottomMoveDir = Vector3.Cross(bottomSurfaceDir, bottomTransform.InverseTransformDirection(bottomMoveDir));
                bottomSurfaceFwd = bottomMoveDir.magnitude > 0f ? bottomMoveDir.normalized : bottomTransform.forward.normalized;

                if (bottomSurfaceFwd != Vector3.zero) {
                    float rotFac = 20f;
                    Vector3 footPlaneDir = -bottomSurfaceDir.normalized;
                    Vector3 footPlaneCross = bottomSurfaceFwd - Vector3.Dot(bottomSurfaceFwd, footPlaneDir) * footPlaneDir;
                    bottomTransform.rotation = Quaternion.Slerp(bottomTransform.rotation, Quaternion.LookRotation(footPlaneCross, footPlaneDir), rotFac * Time.deltaTime);
                }

                //ground check
                if (canLandCounter >= canLandDur) {
                    float groundedSearchBoxSize = 0.005f;
                    Vector3 groundedSearchStart = bottomTransform.position + bottomTransform.up * (groundedSearchBoxSize);
                    Vector3 groundedSearchTarget = bottomTransform.position;
                    groundedSearchTarget += bottomTransform.up * -(groundedSearchBoxSize);

                    if (Physics.Linecast(groundedSearchStart, groundedSearchTarget, collideLayerMask)) {
                        // The bottom's landing passes part 0, so when partTurn allows it this
                        // pushes the top part.
                        if (!bottomGrounded) {
                            InitJump(jumpForce, 0);

                            bottomGrounded = true;
                        }
                    } else {
                        bottomGrounded = false;
                    }
                    
                    Debug.DrawLine(groundedSearchStart, groundedSearchTarget, Color.black);
                }
            }

            //player check
            if (GameManager.instance.playerScript != null) {
                // Suction is checked only while the player is in its inZuig state and is measured
                // against the top part alone.
                if (GameManager.instance.playerScript.inZuig) {
                    Vector3 suckTipPos = GameManager.instance.playerScript.stofzuigerTipPosCur;
                    Vector3 worm = topTransform.position;

                    float suckTipCheckRad = 0.0875f;

                    // Within 0.0875 of stofzuigerTipPosCur the worm switches to being sucked in;
                    // from the next frame this whole block is skipped.
                    if (Vector3.Distance(suckTipPos, worm) <= suckTipCheckRad) {
                        GetSucked();
                    }
                }
            }
        }
        

        //face
        if (myFace != null) {
            Vector3 facePos = myFace.position;
            Vector3 camPos = GameManager.instance.playerCamTransform.position;
            Vector3 dirToCam = (camPos - facePos).normalized;
            
            if (dirToCam.magnitude > 0f) {
                Quaternion dirToCamRot = Quaternion.LookRotation(dirToCam);
                myFace.rotation = dirToCamRot;
            }

            // The face is placed 0.025 from the top part toward the camera, so it always shows in
            // front of the body.
            myFace.position = topTransform.position + dirToCam * 0.025f;
        }

        if (myLine != null) {
            myLine.SetPosition(0, bottomTransform.position);
            myLine.SetPosition(1, topTransform.position);
        }
    }

    private void FixedUpdate() {
        if (!sucked) {
            // The target fades toward zero by 8·deltaTime each step, and the current force chases
            // it at 65·deltaTime. Lerp clamps t at 1, so with a 0.02 fixed step (65·0.02 = 1.3)
            // the current force equals the target right away. The impulse is applied on every step
            // while the force fades.
            topJumpForceTarget = Vector3.Lerp(topJumpForceTarget, Vector3.zero, 8f * Time.deltaTime);
            topJumpForceCur = Vector3.Lerp(topJumpForceCur, topJumpForceTarget, 65f * Time.deltaTime);
            topRigidbody.AddForce(topJumpForceCur, ForceMode.Impulse);

            if (topRigidbody != null) {
                // For a normal of (0,1,0) and a 0.02 step, this changes velocity by (0, -0.031, 0)
                // per step.
                topRigidbody.velocity += topGravity * -(gravityForce * Time.deltaTime);
            }

            bottomJumpForceTarget = Vector3.Lerp(bottomJumpForceTarget, Vector3.zero, 8f * Time.deltaTime);
            bottomJumpForceCur = Vector3.Lerp(bottomJumpForceCur, bottomJumpForceTarget, 65f * Time.deltaTime);
            bottomRigidbody.AddForce(bottomJumpForceCur, ForceMode.Impulse);   
            
            if (bottomRigidbody != null) {
                bottomRigidbody.velocity += bottomGravity * -(gravityForce * Time.deltaTime);
            }
        } else {
            // Rigidbodies are gone at this point, so the parts move by setting their transforms
            // directly.
            Vector3 playerTip = GameManager.instance.playerScript.stofzuigerTipPosCur;
            
            Vector3 topWormDir = (playerTip - topTransform.position).normalized;
            Vector3 bottomWormDir = (playerTip - bottomTransform.position).normalized;

            // Suction ramps up over time toward an effective 5 × 1.25 = 6.25. The bottom moves
            // three times faster than the top (0.3 vs 0.1), so the body folds onto the tip.
            suckForceCur = Mathf.Lerp(suckForceCur, suckForceTarget, 5f * Time.deltaTime);
            float suckFinalTarget = suckForceCur * 1.25f;

            float suckForceTop = 0.1f * suckFinalTarget * Time.deltaTime;
            float suckForceBottom = 0.3f * suckFinalTarget * Time.deltaTime;

            topTransform.position += topWormDir * suckForceTop;
            bottomTransform.position += bottomWormDir * suckForceBottom;

            float suckedDist = Vector3.Distance(topTransform.position, playerTip);
            // Only the top's distance decides removal; at 0.01 or less the worm is finished.
            float destroyDist = 0.01f;

            if (suckedDist <= destroyDist) {
                // Decremented once: Destroy waits for the end of the frame, so the script is
                // turned off below, and a later physics step of this frame does not run it again.
                AppleContainer.instance.babyWormCountCur--;

                if (myFace != null && myFace.gameObject != null) {
                    Destroy(myFace.gameObject);
                }

                // The detached top and bottom objects are not children, so they go separately.
                Destroy(topTransform.gameObject);
                Destroy(bottomTransform.gameObject);
                Destroy(gameObject);
                enabled = false;

                // The pop effect spawns at the tip, where the worm disappeared, using entry 3 of
                // dustParticles0.
                PrefabManager.instance.SpawnPrefab(PrefabManager.instance.dustParticles0[3], playerTip, Quaternion.identity);

                AudioManager.instance.PlaySound(GameManager.instance.popSource, AudioManager.instance.pop0, 1.1f, 1.2f, 0.35f, 0.375f);
            }
        }
    }

    /// <summary>
    /// Called from Update. _part is the part that just landed: 1 for the top and 0 for the bottom.
    /// A landing that does not match partTurn is ignored. Worked example with _fac 1.5: jumpFac is
    /// 6, and the vector is 0.95 × the launched part's up plus 0.25 × Cross(landed part's surface
    /// direction, heading), each scaled by 6·deltaTime.
    /// </summary>
    private void InitJump(float _fac, int _part) {
        if (partTurn == _part) {

            float jumpRoomFac = 0.95f;
            float jumpSideFac = 0.25f;
            //create jumpForceVector
            Vector3 _jumpForceVector = _part == 1 ? bottomTransform.up * jumpRoomFac : topTransform.up * jumpRoomFac;
            // Crossing the into-surface direction with the heading gives a vector perpendicular to
            // both, so the sideways push depends on the surface the landed part stands on.
            _jumpForceVector += _part == 0 ? Vector3.Cross(bottomSurfaceDir, globalMoveDir) * jumpSideFac : Vector3.Cross(topSurfaceDir, globalMoveDir) * jumpSideFac;

            float jumpFac = _fac * 4f;

            _jumpForceVector.x *= jumpFac * Time.deltaTime;
            _jumpForceVector.y *= jumpFac * Time.deltaTime;
            _jumpForceVector.z *= jumpFac * Time.deltaTime;

            if (_part == 1) {
                bottomJumpForceTarget = _jumpForceVector;
            } else {
                topJumpForceTarget = _jumpForceVector;
            }

            // Flips the turn only when a jump was actually set, so the next accepted landing must
            // come from the other part.
            partTurn = partTurn == 0 ? 1 : 0;
        }
    }

    /// <summary>
    /// Public, so other code can also start suction. Removing the rigidbodies stops physics on the
    /// parts, which lets FixedUpdate's suction branch place them by hand.
    /// </summary>
    public void GetSucked() {
        sucked = true;

        if (topRigidbody != null) {
            Destroy(topRigidbody);
        }
        
        if (bottomRigidbody != null) {
            Destroy(bottomRigidbody);
        }

        suckForceTarget = 5f;
    }
}
