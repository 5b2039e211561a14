/*
 * Drives the battle camera rig, which does nothing until SetBattleCar parents it to the player
 * car. After that, each LateUpdate places the child transform camPosition according to the current
 * CAMERA_TYPE. ChangeCamera starts a coroutine that waits for an optional delay (plus one extra
 * second when leaving a drift). It then swaps the type, records cameraChangeTime and sets
 * cameraChangeDirty, which the per-type code reads to snap on the first frame and to time its
 * blends afterwards. After placement, a zoom pulse narrows the field of view and motion blur is
 * scaled by player speed, while animation events chain the pre-race ready clips.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Battle/Battle Camera")]
public class BattleCamera : MonoBehaviour
{
    /// <summary>
    /// Forces which of the three straight-race framings is chosen; NOCHEAT lets the car angles
    /// decide.
    /// </summary>
    enum CAMERA_CHEAT
    {
        NOCHEAT,
        RISKY,
        WIN,
        LOSE
    }

    public float fovMax = 70.0f;
    public float fovMin = 50.0f;
    [HideInInspector]
    public Camera cam;
    BattleManager battleManager;
    Transform myTransform;
    /// <summary>
    /// Field of view read in Start; the base from which zoom and addingFov are applied every frame.
    /// </summary>
    float fovOrigin;
    /// <summary>
    /// Added unchanged to the field of view every frame, after the zoom reduction.
    /// </summary>
    public float addingFov;
    Transform goalCameraTrans;
    CAMERA_TYPE type;
    /// <summary>
    /// Time.time of the last applied switch; per-type blend factors grow with the seconds since it.
    /// </summary>
    float cameraChangeTime;
    public Transform camPosition;

    /// <summary>
    /// Sideways distance, in world units, used for the car-relative straight-camera positions.
    /// </summary>
    float distanceToPlayerOrigin = 6.5f;
#region 직진에서 사용
    /// <summary>
    /// Enemy-to-player direction remembered while the angle was in the 20–40 degree band, and
    /// seeded by IChangeCamera in single battles.
    /// </summary>
    Vector3 lastStraightCamE2P = Vector3.right;
#endregion
    /// <summary>
    /// Small offset, each axis within ±0.3, re-rolled every 0.6–2 seconds and added to the fixed
    /// straight-camera positions.
    /// </summary>
    Vector3 randomMoving = Vector3.zero;
    Vector3 smoothDampAmount = Vector3.zero;

    /// <summary>
    /// Sets the side of the drift camera's sideways offset: +1 for right, -1 for left.
    /// </summary>
    public bool isRightDrift;

    public UILabel debugCameraClipName;

    /// <summary>
    /// Written by CheckCameraBlending; when false, MoveCamera snaps to its targets instead of
    /// slerping.
    /// </summary>
    bool needBlend = true;
    FXPostProcess postProcess;
    bool isInitialized;
    BattleCar playerCar;
    BattleCar enemyCar;
    CAMERA_CHEAT cheat;
    bool jitter;
    Vector3 wantedPos;
    Quaternion wantedRot;
    Vector3 targetPos;
    /// <summary>
    /// Time.time after which randomMoving is re-rolled.
    /// </summary>
    float nextUpdateRandomMovingVector;
    /// <summary>
    /// Framing chosen by RACING_STRAIGHT on the previous frame (1–3); a change restarts the blend
    /// ramp.
    /// </summary>
    int lastRacingCameraType;
    float smoothDampUpdateTime;
    /// <summary>
    /// Set by IChangeCamera; the first update after a switch snaps or reparents, then clears it.
    /// </summary>
    bool cameraChangeDirty;
    /// <summary>
    /// When true, CheckCameraBlending requests blending whatever the angle.
    /// </summary>
    bool forcedBlending;

    void Awake()
    {
        // The camera stays disabled until SetBattleCar supplies the cars and a starting pose.
        myTransform = transform;
        cam.enabled = false;
    }

    void Start()
    {
        fovOrigin = cam.fieldOfView;
        battleManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
        cameraChangeTime = Time.time;
        postProcess = cam.GetComponent<FXPostProcess>();
    }

    /// <summary>
    /// Puts the time scale back to normal after SetRiskyCamera has lowered it.
    /// </summary>
    void Destroy()
    {
        Time.timeScale = 1f;
    }    

    /// <summary>
    /// Must run before any camera work. It sets isInitialized, attaches the rig to the player car
    /// with a zero local offset and the car's pose, enables the camera and caches the track's goal
    /// camera transform.
    /// </summary>
    public void SetBattleCar(BattleCar pc, BattleCar ec)
    {
        isInitialized = true;
        playerCar = pc;
        enemyCar = ec;
        transform.parent = playerCar.transform;
        transform.localPosition = Vector3.zero;
        myTransform.position = playerCar.transform.position;
        myTransform.rotation = playerCar.transform.rotation;
        cam.enabled = true;
        goalCameraTrans = BattleManager.Instance.track.goalCameraPosition.transform;
    }

    /// <summary>
    /// Runs after the cars move in Update, so the camera reads each frame's final poses.
    /// </summary>
    void LateUpdate()
    {
        if (!isInitialized)
        {
            return;
        }

        UpdateCamera();
    }

    public bool Jitter
    {
        set { jitter = value; }
    }

    /// <summary>
    /// Slow-motion shot: time runs at 0.2 until 0.4 seconds of scaled Time.time pass, about 2 real
    /// seconds, then the earlier type is restored.
    /// </summary>
    IEnumerator SetRiskyCamera()
    {
        Time.timeScale = 0.2f;
        var startTime = Time.time;
        jitter = true;
        // Saved before switching so the same type comes back afterwards.
        var typeBuf = type;
        ChangeCamera(CAMERA_TYPE.RACING_RISKY);

        while (Time.time - startTime < 0.4f)
        {
            yield return new WaitForEndOfFrame();
        }

        ChangeCamera(typeBuf);
        jitter = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Re-rolls smoothDampAmount at random 0.4–0.7 second intervals and returns early until then.
    /// </summary>
    void UpdateCameraDamp()
    {
        if (Time.time < smoothDampUpdateTime)
        {
            return;
        }

        smoothDampUpdateTime = Time.time + Random.Range(0.4f, 0.7f);
        smoothDampAmount = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
    }

    void UpdateCamera()
    {
        if (nextUpdateRandomMovingVector < Time.time)
        {
            nextUpdateRandomMovingVector = Time.time + Random.Range(0.6f, 2f);
            randomMoving = new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
        }

        // Seconds since the last switch; the straight camera zeroes it when its framing changes.
        float elapsedTimeCameraChange = Time.time - cameraChangeTime;
        float fov = fovOrigin;

        switch (type)
        {
            // These types move nothing here.
            case CAMERA_TYPE.NONE:
            case CAMERA_TYPE.READY_COUNT1:
                break;
            case CAMERA_TYPE.READY_COUNT2:
                break;
            case CAMERA_TYPE.RACING_STRAIGHT:
                float distanceToPlayer = distanceToPlayerOrigin;

                // Enemy-to-player direction and gap; e2p is normalised for the angle tests that
                // follow.
                Vector3 e2p = playerCar.transform.position - enemyCar.transform.position;
                float distance = e2p.magnitude;
                e2p.Normalize();

                // angleWithRight is in degrees, from 0 to 180. angleWithForward is a cosine that
                // is positive when the player is ahead along its own forward axis.
                float angleWithRight = Vector3.Angle(battleManager.enemyCar.transform.right, e2p);
                float angleWithForward = Vector3.Dot(playerCar.transform.forward, e2p);

                wantedPos = myTransform.position;

                // Inside the 20–40 degree band the position is taken relative to the car and e2p
                // is remembered; at 40 degrees or more the remembered direction is reused.
                if (angleWithRight  > 20f && angleWithRight  < 40f)
                {
                    if (distance > 15f)
                    {
                        wantedPos = battleManager.playerCar.transform.position + battleManager.playerCar.transform.forward * 1f + battleManager.playerCar.transform.right * distanceToPlayer + Vector3.up * 1f;
                    }
                    else
                    {
                        wantedPos = battleManager.playerCar.transform.position + e2p * distanceToPlayer + Vector3.up * 1f;
                    }
                    lastStraightCamE2P = e2p;
                }
                else if (angleWithRight  >= 40f)
                {
                    wantedPos = battleManager.playerCar.transform.position + lastStraightCamE2P * distanceToPlayer + Vector3.up * 1f;
                }
                else
                {
                    wantedPos = battleManager.playerCar.transform.position + battleManager.playerCar.transform.forward * 1f + battleManager.playerCar.transform.right * distanceToPlayer + Vector3.up * 1f;
                }

                targetPos = playerCar.transform.position;

                // Framing is 1 for the RISKY cheat or, with no cheat, an angle under 20 degrees.
                // Otherwise it is 2 for WIN or when the player is ahead, and 3 for anything else.
                // Example: an angle of 30 with a cosine of 0.5 gives 2.
                int racingCameraType = 0;
                if (cheat == CAMERA_CHEAT.RISKY || (cheat == CAMERA_CHEAT.NOCHEAT && angleWithRight  < 20f))
                {
                    racingCameraType = 1;
                    wantedPos = new Vector3(8.7f, 1.88f, 7.2f) + randomMoving;
                    wantedRot = Quaternion.Euler(new Vector3(0.5f, 240f, 352.7f));
                }
                else if (cheat == CAMERA_CHEAT.WIN || (cheat == CAMERA_CHEAT.NOCHEAT && angleWithForward > 0f))
                {
                    racingCameraType = 2;
                    wantedPos = new Vector3(3f, 1.8f, 5.6f) + randomMoving;
                    wantedRot = Quaternion.Euler(new Vector3(7.6f, -143f, -10.5f));
                }
                else
                {
                    racingCameraType = 3;
                    wantedPos = new Vector3(3.45f, 2.5f, -7.4f) + randomMoving;
                    wantedRot = Quaternion.Euler(new Vector3(7.4f, 329f, -0.5f));
                }

                // Shifts one unit along e2p and lifts by the car body's local height so the
                // framing follows the body's vertical offset.
                wantedPos += e2p * 1f;
                wantedPos += Vector3.up * playerCar.bodyObject.transform.localPosition.y;

                // A new framing restarts the blend timing from zero.
                if (lastRacingCameraType != racingCameraType)
                {
                    elapsedTimeCameraChange = 0f;
                }

                lastRacingCameraType = racingCameraType;

                // Blending is checked between the current facing and the direction from the new
                // position to the player.
                CheckCameraBlending(camPosition.forward, targetPos - wantedPos);
                // The lerp factor is elapsed*0.1 for the first 0.3 seconds, so at most 0.03, then
                // deltaTime*0.3. The first frame after a switch snaps straight to the target; for
                // example, 0.2 seconds after a change the factor is 0.02.
                camPosition.localPosition = !cameraChangeDirty ? Vector3.Lerp(camPosition.localPosition, wantedPos, elapsedTimeCameraChange > 0.3f ? Time.deltaTime * 0.3f : elapsedTimeCameraChange * 0.1f) : wantedPos;
                camPosition.localRotation = !cameraChangeDirty ? Quaternion.Lerp(camPosition.localRotation, wantedRot, elapsedTimeCameraChange > 0.3f ? Time.deltaTime * 0.3f : elapsedTimeCameraChange * 0.1f) : wantedRot;
                cameraChangeDirty = false;
                break;
            // Survival uses one fixed local framing: the position lerps at elapsed*0.01 for 0.3
            // seconds, then at deltaTime, and the rotation is set directly.
            case CAMERA_TYPE.RACING_STRAIGHT_SURVIVAL:
                distanceToPlayer = distanceToPlayerOrigin;

                wantedPos = playerCar.transform.position + playerCar.transform.right * 1 * 4 + Vector3.up * 2 - playerCar.transform.forward*distanceToPlayer;
                targetPos = playerCar.transform.position + Vector3.up * 1;

                wantedPos = new Vector3(4.11f, 1.58f, 3.96f) + randomMoving;
                targetPos = playerCar.transform.position;
                wantedRot = Quaternion.Euler(new Vector3(10.62f, -121.37f, -6.58f));

                CheckCameraBlending(camPosition.forward, targetPos - wantedPos);
                camPosition.localPosition = !cameraChangeDirty ? Vector3.Lerp(camPosition.localPosition, wantedPos, elapsedTimeCameraChange > 0.3f ? Time.deltaTime * 1f : elapsedTimeCameraChange * 0.01f) : wantedPos;
                camPosition.localRotation = wantedRot;
                cameraChangeDirty = false;
                break;
            case CAMERA_TYPE.RACING_DRIFT_PREPARE:
            case CAMERA_TYPE.RACING_DRIFT_IN:                
                // Sits 3 right, 4 up and 7 back in car space, aimed 60 units ahead minus one unit
                // per elapsed second. DRIFT_IN hands over to RACING_DRIFT after 0.5 seconds.
                MoveCamera(new Vector3(3f, 4f, -7f), new Vector3(0f, 0f, 60f - elapsedTimeCameraChange * 1f), false, string.Empty, true);
                if (type == CAMERA_TYPE.RACING_DRIFT_IN && elapsedTimeCameraChange > 0.5f)
                {
                    ChangeCamera(CAMERA_TYPE.RACING_DRIFT);
                }
                break;
            case CAMERA_TYPE.RACING_DRIFT:
                // The x offset is dir*(base - 0.3*elapsed), with a base of -3 for right drifts and
                // -1 for left. At 2 seconds a right drift gives -3.6 and a left drift gives +1.6.
                float dir = isRightDrift ? 1 : -1;
                MoveCamera(new Vector3(dir*((isRightDrift ? -3 : -1) - elapsedTimeCameraChange * 0.3f), 4, -7),
                           new Vector3(dir*0.2f, 1, 3),
                           false, string.Empty, true);
                break;
            case CAMERA_TYPE.RACING_DRIFT_OUT:
                MoveCamera(new Vector3(4f, 2f, 1f), new Vector3(0f, 1f, 0f), false, string.Empty, true);
                break;
            case CAMERA_TYPE.RACING_GOAL_PREPARE:
                break;
            case CAMERA_TYPE.RACING_GOAL:
                // Reparents camPosition to the track's goal camera and aims one unit above the
                // player, every frame.
                camPosition.parent = goalCameraTrans;
                camPosition.localPosition = Vector3.zero;
                camPosition.LookAt(playerCar.transform.position + Vector3.up * 1);
                break;
            case CAMERA_TYPE.RACING_RISKY:
                // Placed in world space every frame: 2 ahead, 3 right and 1.5 up, looking 3 units
                // ahead of the car.
                wantedPos = playerCar.transform.position + playerCar.transform.forward * 2f + Vector3.up * 1.5f + playerCar.transform.right*3;
                targetPos = playerCar.transform.position + Vector3.up * 1f + playerCar.transform.forward*3;
                camPosition.position = wantedPos;
                camPosition.LookAt(targetPos);
                break;
        }

        // Each unit of zoomFactor narrows the view by 3 degrees.
        cam.fieldOfView = fov - zoomFactor * 3f + addingFov;

        UpdatePostProcess();
    }

    void UpdatePostProcess()
    {
        if (postProcess == null || playerCar == null)
        {
            return;
        }

        float maximumBlur = 10f;
        float fullBlurSpeed = 50f;

        // The speed ratio to 50 is capped at 1 and squared, then multiplied by 10. Speed 25 gives
        // 0.25 and a blur of 2.5; speed 50 or more gives 10.
        float speedRate = Mathf.Min((float)playerCar.speed / fullBlurSpeed, 1f);
        speedRate *= speedRate;

        float currentBlur = speedRate * maximumBlur;

        postProcess.Material.SetFloat("_MotionBlurSpread", currentBlur);
    }

    /// <summary>
    /// Compares the normalised current and new directions; their dot product must exceed
    /// Mathf.Cos(45) for blending unless blending is forced.
    /// </summary>
    void CheckCameraBlending(Vector3 curDir, Vector3 newDir)
    {
        if (forcedBlending)
        {
            needBlend = true;
            return;
        }

        float diff = Vector3.Dot(curDir.normalized, newDir.normalized);
        if (diff > Mathf.Cos(45))
        {
            needBlend = true;
        }
        else
        {
            needBlend = false;
        }
    }

    /// <summary>
    /// pos and target are given in player-car axes (right, up, forward) and converted to world
    /// points.
    /// </summary>
    void MoveCamera(Vector3 pos, Vector3 target, bool isFixedPos, string animationName, bool useBlending)
    {
        wantedPos = playerCar.transform.position + playerCar.transform.right * pos.x + playerCar.transform.up * pos.y + playerCar.transform.forward * pos.z;
        targetPos = playerCar.transform.position + playerCar.transform.right * target.x + playerCar.transform.up * target.y + playerCar.transform.forward * target.z;
        // The rotation looks from camPosition's current position, not from wantedPos.
        wantedRot = Quaternion.LookRotation(targetPos - camPosition.position);

        float elapsedTimeCameraChange = Time.time - cameraChangeTime;

        // On the first frame after a switch, fixed positions detach the rig, others attach it
        // under the car body. Blending is decided once here.
        if (cameraChangeDirty)
        {
            if (isFixedPos && transform.parent != null)
            {
                transform.parent = null;
                camPosition.position = wantedPos;
                camPosition.rotation = wantedRot;
            }
            else if (!isFixedPos && transform.parent == null)
            {
                transform.parent = playerCar.bodyObject.transform;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }

            if (useBlending)
            {
                CheckCameraBlending(camPosition.forward, targetPos - wantedPos);
            }

            cameraChangeDirty = false;
        }

        // Fixed positions keep wherever the detach placed them.
        if (!isFixedPos)        
        {
            camPosition.position = needBlend && useBlending ? Vector3.Slerp(camPosition.position, wantedPos, elapsedTimeCameraChange * 0.09f) : wantedPos;
        }

        // The slerp factor is elapsed*0.09, so 1 second after a switch each frame moves 9% of the
        // remaining way. The rotation only slerps while the car drifts.
        camPosition.rotation = needBlend && useBlending && playerCar.IsDrift ? Quaternion.Slerp(camPosition.rotation, wantedRot, elapsedTimeCameraChange * 0.09f) : wantedRot;
    }

    /// <summary>
    /// Survival battles use clips with the _SV suffix, and the debug label shows the clip name.
    /// </summary>
    public void PlayCameraAnimation(string animationName)
    {
        if (battleManager.battleMode == BATTLE_MODE.SURVIVAL)
        {
            animationName = animationName + "_SV";
        }

        debugCameraClipName.text = animationName;
        animation.Play(animationName);
    }

    /// <summary>
    /// The switch is deferred to a coroutine, so type changes no earlier than a later frame.
    /// </summary>
    public void ChangeCamera(CAMERA_TYPE newType, bool isForcedBlending = false, float delay = 0f)
    {
        StartCoroutine(IChangeCamera(newType, isForcedBlending, delay));
    }

    IEnumerator IChangeCamera(CAMERA_TYPE newType, bool isForcedBlending = false, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        // Leaving a drift camera holds it one extra second.
        if (type == CAMERA_TYPE.RACING_DRIFT)
        {
            yield return new WaitForSeconds(1f);
        }

        // In single battles the remembered direction is seeded from right plus twice forward, with
        // forward flipped when the player trails. Other modes use the survival framing.
        if (newType == CAMERA_TYPE.RACING_STRAIGHT)
        {
            if (battleManager.battleMode == BATTLE_MODE.SINGLE)
            {
                float sign = playerCar.GetDistanceProgress() > enemyCar.GetDistanceProgress() ? 1f : -1f;
                lastStraightCamE2P = (playerCar.transform.right + sign * playerCar.transform.forward * 2).normalized;
            }
            else
            {
                newType = CAMERA_TYPE.RACING_STRAIGHT_SURVIVAL;
            }
        }

        // Set together so the next update sees one consistent switch.
        forcedBlending = isForcedBlending;
        type = newType;
        cameraChangeTime = Time.time;
        cameraChangeDirty = true;
        yield return null;
    }

    /// <summary>
    /// Animation event handler that chains camera_ready through camera_ready4 and tells the battle
    /// manager to start the countdown on start_count.
    /// </summary>
    IEnumerator OnEndCameraAnimation(string eventName)
    {
        if (eventName == "camera_ready")
        {
            PlayCameraAnimation("camera_ready2");
        }
        else if (eventName == "camera_ready2")
        {
            PlayCameraAnimation("camera_ready3");
        }
        else if (eventName == "camera_ready3")
        {
            PlayCameraAnimation("camera_ready4");
        }
        else if (eventName == "start_count")
        {
            battleManager.SendMessage("OnStartCount");
        }

        yield return null;
    }

    /// <summary>
    /// Acts only while the first ready clip plays: it jumps to the second clip and starts the
    /// countdown at once.
    /// </summary>
    public void SkipReadyCamera()
    {
        if (!animation.IsPlaying("camera_ready"))
        {
            return;
        }

        animation.Stop();
        PlayCameraAnimation("camera_ready2");
        battleManager.SendMessage("OnStartCount");
    }

    /// <summary>
    /// Clears the debug label, stops the ready animation and switches to the straight camera with
    /// forced blending.
    /// </summary>
    public void OnStart()
    {        
        debugCameraClipName.text = string.Empty;
        animation.Stop();
        ChangeCamera(CAMERA_TYPE.RACING_STRAIGHT, true);
    }

    public void OnFinishPlayerCar()
    {
        ChangeCamera(CAMERA_TYPE.RACING_GOAL);
    }

    float zoomFactor;
    bool isZoomFactorReverse = false;

    /// <summary>
    /// Restarts the zoom pulse from the current zoomFactor; stopping by name only affects
    /// coroutines started by name.
    /// </summary>
    public void TweenActionButtonPressed()
    {
        StopCoroutine("TweenZoomInOut");
        isZoomFactorReverse = false;
        StartCoroutine("TweenZoomInOut");
    }

    /// <summary>
    /// Raises zoomFactor until it reaches 1, then lowers it until it is 0 or below, one step per
    /// frame.
    /// </summary>
    IEnumerator TweenZoomInOut()
    {
        while (!isZoomFactorReverse && zoomFactor < 1f)
        {
            zoomFactor = iTween.FloatUpdate(zoomFactor, 2f, 20f);
            yield return null;
        }

        isZoomFactorReverse = true;

        while (zoomFactor > 0f)
        {
            zoomFactor = iTween.FloatUpdate(zoomFactor, -1f, 2f);
            yield return null;
        }

        yield return null;
    }
}
