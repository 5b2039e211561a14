/*
 * Drives a racing chase camera that follows the player car. It runs a per-frame state machine in
 * LateUpdate keyed on mode, and also eases the field of view, adds noise-based shake and sets
 * motion-blur parameters. ChangeCameraMode is the single place where mode and cameraChangeTime are
 * committed. It tears down the old mode, sets up the new one, and refuses some moves away from the
 * goal modes. IChangeToNormalDramaticCamera randomly picks a dramatic angle before switching to
 * NORMAL_DRAMATIC. The FOV coroutines and animation callbacks share goalFOV, isFovChanging,
 * followSpeed and IsCameraStuck with the per-frame code. Awake loads the camera prefab, and
 * Initialize must run before LateUpdate does anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FollowCamera : MonoBehaviour
{
	/// <summary>
	/// Current camera state read by LateUpdate; ChangeCameraMode assigns it at its end, together
	/// with cameraChangeTime.
	/// </summary>
	public CAMERA_MODE mode;
	/// <summary>
	/// Player car supplied by Initialize; LateUpdate returns at once while it is null.
	/// </summary>
	public BattleCar battleCar;

	/// <summary>
	/// Transform the rig follows each frame; it is the player car by default, and
	/// PlayCameraAnimation may swap it to the enemy car during the ready sequence.
	/// </summary>
	public Transform target;
	Camera cam;

	/// <summary>
	/// Local pose the camera returns to in NORMAL, when leaving a stuck drift shot, and at race
	/// start.
	/// </summary>
	private Vector3 camOrginPosition = new Vector3(0.0232549f, 0.782011f, -2.932582f);
	private Quaternion camOrginRotation = Quaternion.Euler(5.193804f, 0.4270935f, 0.7194977f);

	/// <summary>
	/// Local camera position used when entering GOAL_NEAR.
	/// </summary>
	private Vector3 camPositionGoal = new Vector3(-2.5f, 0.8f, 0f);

	/// <summary>
	/// Field-of-view values in degrees for Camera.fieldOfView. The aliases of FOV_READY copy it
	/// once when the class initialises, so changing FOV_READY later does not change them.
	/// </summary>
	public static float FOV_READY = 55f;
	public static float FOV_NORMAL = FOV_READY;
	public static float FOV_TO_NORMAL = FOV_READY;
	public static float FOV_DRIFT_GOOD = 70f;
	public static float FOV_DRIFT_GREAT = 75f;
	public static float FOV_DRIFT_PERFECT = 85f;
	public static float FOV_DRIFT_DRAMATIC = 35f;
	public static float FOV_DRIFT_DRAMATIC_40 = 45f;
	public static float FOV_DRIFT_DRAMATIC_50 = 50f;
	public static float FOV_DRIFT_DRAMATIC_65 = 55f;
	public static float FOV_USE_BOOST = 100f;
	public static float FOV_PERFECT_START = FOV_READY;
	public static float FOV_INITIAL_GOAL = FOV_READY;
	public static float FOV_NORMAL_DRAMATIC = FOV_READY;
	public static float FOV_NORMAL_DRAMATIC_AFTER_DRIFT = 45f;

	/// <summary>
	/// Each Vector2 is a (min, max) range passed to Random.Range when a dramatic angle picks its
	/// FOV; FIXED_WIDE uses only x.
	/// </summary>
	public static Vector2 FOV_NORMAL_DRAMATIC_2_TOO_CLOSE = new Vector2(55f, 60f);
	public static Vector2 FOV_NORMAL_DRAMATIC_2_BACK_CAM = new Vector2(50f, 60f);
	public static Vector2 FOV_NORMAL_DRAMATIC_2_SIDE_CAM = new Vector2(50f, 60f);
	public static Vector2 FOV_NORMAL_DRAMATIC_2_TOP_CAM = new Vector2(50f, 60f);
	public static Vector2 FOV_NORMAL_DRAMATIC_2_FIXED_WIDE = new Vector2(60f, 60f);

	public static float FOV_GOAL_FAR = 25f;
	public static float FOV_GOAL_NEAR = 70f;
	/// <summary>
	/// Negative, so going from READY to NORMAL pushes the camera 7 units backward along its own
	/// forward axis.
	/// </summary>
	public static float DIST_CAM_READY = -7;

	public float distance = 3.0f;
	public float height = 1.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float addDriftAnglesDamping = 30.0f;
	/// <summary>
	/// FOV that the end of LateUpdate eases toward while racing; mode branches overwrite it each
	/// frame unless isFovChanging is set.
	/// </summary>
	public float goalFOV = FOV_INITIAL_GOAL;
	public float fovUpdateSpeed = 2f;

	/// <summary>
	/// At 1 or more the rig snaps onto the target each frame; below 1 it is a per-second lerp rate,
	/// e.g. 0.2 at 60 fps moves about 0.0033 of the gap per frame.
	/// </summary>
	private float followSpeed = 1f;
	/// <summary>
	/// Which ready animation is playing; starts at 1, and 2 marks the last one, after which
	/// OnEndCameraAnimation hands control to the race.
	/// </summary>
	private int currentReadyAnimationCount = 1;

	public Animation camAnimation;
	public GameObject cameraHolder;

	private bool initDone = false;
	/// <summary>
	/// While true the rig stops following the target, and FOV easing and boost blur are suppressed.
	/// </summary>
	private bool IsCameraStuck = false;
	/// <summary>
	/// Vertical offset added to the look target in the DRIFT_DRAMATIC branches.
	/// </summary>
	private float driftTargetOffsetY = 0f;
	/// <summary>
	/// Speed at which the camera slides forward along the car late in a dramatic drift; reset to 0
	/// in the early phase and on leaving that mode.
	/// </summary>
	private float driftPassedSpeed = 0f;

	/// <summary>
	/// Local camera position chosen by IChangeToNormalDramaticCamera; NORMAL_DRAMATIC slerps toward
	/// it and nudges its y and z at runtime.
	/// </summary>
	private Vector3 normalDramaticCamPosition = Vector3.zero;
	private float normalDramaticFov = FOV_NORMAL_DRAMATIC;
	/// <summary>
	/// Single-bit mask for the "Car" layer, used by the visibility raycast; e.g. layer 8 gives 256.
	/// </summary>
	private int layerMask;

	/// <summary>
	/// Time.time of the last committed mode change; LateUpdate measures elapsed time in the current
	/// mode from it.
	/// </summary>
	private float cameraChangeTime;

	private enum DRAMATIC_CAMERA_TYPE
	{
		TOO_CLOSE = 0,
		BACK_CAM = 1,
		SIDE_CAM = 2,
		TOP_CAM = 3,
		FIXED_WIDE = 4,
		COUNT = 5,
	}

	/// <summary>
	/// The default value of each field is 0, i.e. TOO_CLOSE. next is written by the selection
	/// coroutine, becomes current in ChangeCameraMode, and last keeps the previous value so a type
	/// change can be detected.
	/// </summary>
	private DRAMATIC_CAMERA_TYPE dramaticCamType = new DRAMATIC_CAMERA_TYPE();
	private	DRAMATIC_CAMERA_TYPE nextDramaticCamType = new DRAMATIC_CAMERA_TYPE();
	private DRAMATIC_CAMERA_TYPE lastDramaticCamType = new DRAMATIC_CAMERA_TYPE();

	/// <summary>
	/// Set for the duration of a ChangeFOV/ChangeFOV2 coroutine; while set, mode branches leave
	/// goalFOV and fovUpdateSpeed alone.
	/// </summary>
	public bool isFovChanging = false;

	void Awake()
	{
		// Computed before LoadCamera so the mask exists before any frame runs.
		layerMask = 1 << LayerMask.NameToLayer("Car");
		LoadCamera();
	}

	/// <summary>
	/// Places the rig 6 units ahead of and 3 above the player car, facing back at it, then enables
	/// LateUpdate via initDone.
	/// </summary>
	public void Initialize(BattleCar playerCar, BattleCar enemyCar)
	{
		battleCar = playerCar;
		target = playerCar.transform;
		transform.position = battleCar.transform.position + battleCar.transform.forward * 6 + battleCar.transform.up * 3;
		transform.LookAt(playerCar.transform.position);

		// After Awake has loaded the prefab, the first Camera among this object's children becomes
		// cam; every cam-based method depends on this call having run.
		cam = GetComponentInChildren<Camera>();

		initDone = true;
	}

	public void LoadCamera()
	{
		// The motion-blur flag selects which camera prefab is instantiated.
		string strPrefabAssetPath = BattleManager.UseMotionBlur ? "Prefabs/Battle/MainCameraMotionBlur" : "Prefabs/Battle/MainCamera";

		Object resource = ResourceManager.Instance.Load(strPrefabAssetPath);
		GameObject obj = GameObjectBrivavel.Instantiate(resource) as GameObject;
		obj.name = "MainCamera";
		obj.transform.parent = cameraHolder.transform;

		// Gives the loaded camera a 0.5-unit trigger sphere centred on it, so overlaps with car
		// colliders can raise trigger events.
		SphereCollider sphereCollider = obj.AddComponent<SphereCollider>();
		sphereCollider.isTrigger = true;
		sphereCollider.center = Vector3.zero;
		sphereCollider.radius = 0.5f;
	}

	public void SetEnableCamera(bool bEnabled)
	{
		cam.enabled = bEnabled;

		// GetComponentsInChildren includes cam itself, so it is toggled twice with the same value.
		Camera[] subCams = cam.GetComponentsInChildren<Camera>();
		foreach (Camera each in subCams)
		{
			each.enabled = bEnabled;
		}
	}

	public void SetCameraLookAt(Vector3 lookAt)
	{
		cam.transform.LookAt(lookAt);
	}

	public void SetCameraFOV(float fov)
	{
		cam.fieldOfView = fov;
	}

	public Vector3 GetCameraPosition()
	{
		return cam.transform.position;
	}

	public Camera GetInternalCamera()
	{
		return cam;
	}

	void LateUpdate()
	{
		// Wait until all transforms have been calculated before
		// following.

		if (!target || !initDone || battleCar == null)
			return;

		if (!IsCameraStuck && mode != CAMERA_MODE.READY)
		{
			// With followSpeed at 1 or more the lerp factor is 1 and the rig snaps. Rotation
			// always eases at 5×deltaTime, about 0.083 of the gap per frame at 60 fps.
			transform.position = Vector3.Lerp(transform.position, target.position, followSpeed >= 1f ? 1f : followSpeed * Time.deltaTime);
			transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, 5f * Time.deltaTime);
		}

		// Seconds spent in the current mode; most timed transitions and ramps below are driven by
		// it.
		float cameraChangeDeltaTime = Time.time - cameraChangeTime;

		switch (mode)
		{
			case CAMERA_MODE.DRIFT_DRAMATIC:
			{
				// Late drift phase: restore the normal pose if stuck, then request
				// NORMAL_DRAMATIC. The request goes through a coroutine, so mode stays
				// DRIFT_DRAMATIC, and this branch can repeat, until that coroutine resumes.
				if (battleCar.driftProgress > 0.65f)
				{
					cam.fieldOfView = FOV_DRIFT_DRAMATIC_65;

					if (IsCameraStuck)
					{
						cam.transform.localPosition = camOrginPosition;
						cam.transform.localRotation = camOrginRotation;

						transform.position = target.position;
						transform.rotation = target.rotation;

						IsCameraStuck = false;
					}

					transform.rotation = target.rotation;

					cam.transform.LookAt(battleCar.transform.position + battleCar.transform.forward * 0f);

					ChangeToNormalDramaticCamera();
				}
				else
				{
					// Look point 1.5 units to the car's left of the model, plus a forward lead of
					// clamp(5 − 3t, 0, 5). That is 5 units at the switch, 2 at one second, and 0
					// from about 1.67 s on.
					Vector3 targetPos = battleCar.modelRootObject.transform.position - battleCar.transform.right * 1.5f + battleCar.modelRootObject.transform.forward * Mathf.Clamp(5 - cameraChangeDeltaTime * 3, 0, 5);
					// Three phases keyed on driftProgress: above 0.5 and above 0.4 zoom in and
					// slide the camera with the car, and below 0.4 is the opening swoop.
					if (battleCar.driftProgress > 0.5f)
					{
						cam.fieldOfView = iTween.FloatUpdate(cam.fieldOfView, FOV_DRIFT_DRAMATIC_50, 50f * Time.deltaTime);
						driftPassedSpeed = iTween.FloatUpdate(driftPassedSpeed, battleCar.speed * 0.3f, 1f);
						cam.transform.position += battleCar.transform.forward * driftPassedSpeed * Time.deltaTime;
						targetPos += Vector3.up * driftTargetOffsetY;
					}
					else if (battleCar.driftProgress > 0.4f)
					{
						cam.fieldOfView = iTween.FloatUpdate(cam.fieldOfView, FOV_DRIFT_DRAMATIC_40, 200f * Time.deltaTime);
						driftPassedSpeed = iTween.FloatUpdate(driftPassedSpeed, battleCar.speed * 0.5f, 0.5f);
						cam.transform.position += battleCar.transform.forward * driftPassedSpeed * Time.deltaTime;
						targetPos += Vector3.up * driftTargetOffsetY;
					}
					else
					{
						driftPassedSpeed = 0f;
						// Target offset is 0 until 1.2 s, then drops one unit per second, e.g. −1
						// at 2.2 s, bottoming at −2 from 3.2 s.
						driftTargetOffsetY = iTween.FloatUpdate(driftTargetOffsetY, Mathf.Clamp(-(cameraChangeDeltaTime - 1.2f), -2f, 0f), 10f);
						targetPos += Vector3.up * driftTargetOffsetY;
						// FOV grows from 5° at the switch by 5° per second, e.g. 10° after one
						// second.
						cam.fieldOfView = 5 + cameraChangeDeltaTime * 5;
						// Movement along the car's drift camera direction runs at double speed at
						// the switch, easing to single speed from one second on.
						cam.transform.position += battleCar.driftCameraDir * Time.deltaTime * Mathf.Clamp(2 - cameraChangeDeltaTime, 1f, 2f) * battleCar.driftCameraMovingSpeed;
					}

					cam.transform.LookAt(targetPos);
				}
				break;
			}
			case CAMERA_MODE.DRIFT_NORMAL:
			{
				// Near-instant pull back to the origin pose: 50×deltaTime exceeds 1 below 50 fps,
				// and Lerp clamps it to a snap.
				if (!isFovChanging)
				{
					goalFOV = 45f;
					fovUpdateSpeed = 1f;
				}

				cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, camOrginPosition, Time.deltaTime * 50f);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, camOrginRotation, Time.deltaTime *50f);
				break;
			}
			case CAMERA_MODE.BOOSTER:
			{
				if (!isFovChanging)
				{
					goalFOV = 45f;
					fovUpdateSpeed = 1f;
				}

				// The pose comes from a child named BOOSTER; after 3 s the mode returns to NORMAL
				// on its own.
				Transform boosterTransform = transform.FindChild("BOOSTER");
				cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, boosterTransform.localPosition, Time.deltaTime * 2);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, boosterTransform.localRotation, Time.deltaTime * 2);

				if (cameraChangeDeltaTime > 3f)
				{
					ChangeCameraMode(CAMERA_MODE.NORMAL);
				}

				break;
			}
			case CAMERA_MODE.GOAL_FAR:
			{
				// The division and multiplication by elapsed time cancel, so the target is current
				// FOV plus ±0.5 jitter minus 50×deltaTime, clamped to 2–10°.
				if (cameraChangeDeltaTime > 0.5f)
				{
					cam.fieldOfView = iTween.FloatUpdate(cam.fieldOfView, Mathf.Clamp(Random.Range(-0.5f, 0.5f) + cam.fieldOfView - 50f * Time.deltaTime / cameraChangeDeltaTime * cameraChangeDeltaTime, 2f, 10f), 20f);
				}
	
				BattleManager battleManager = BattleManager.Instance;
				BattleCar cc = battleManager.playerCar;
				Vector3 lookTarget = cc.transform.position;
				// In a two-car race with the enemy within 20 units, the camera aims at the
				// midpoint of both cars.
				if (!battleManager.IsSoloRace)
				{
					float distance = Vector3.Distance(cc.transform.position, battleManager.enemyCar.transform.position);
					if (distance < 20f)
					{
						lookTarget = (cc.transform.position + battleManager.enemyCar.transform.position) * 0.5f;
					}
				}
				cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, Quaternion.LookRotation((lookTarget - cam.transform.position).normalized), Time.deltaTime * 10f);

				// Once fewer than 80 units remain, hand over to the close finish shot.
				if (battleCar.leftDistance < 80)
				{
					ChangeCameraMode(CAMERA_MODE.GOAL_NEAR);
				}
				break;
			}
			case CAMERA_MODE.GOAL_NEAR:
			{
				cam.transform.LookAt(target.position + target.forward * 2.5f + Vector3.up * 1f);
				break;
			}
			case CAMERA_MODE.NORMAL:
			{
				if (!isFovChanging)
				{
					goalFOV = FOV_NORMAL;
					fovUpdateSpeed = 0.6f;
				}

				// Slow return to the origin pose at 2×deltaTime per frame.
				cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, camOrginPosition, Time.deltaTime * 2f);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, camOrginRotation, Time.deltaTime * 2f);
				break;
			}
			case CAMERA_MODE.NORMAL_DRAMATIC:
			{
				if (!isFovChanging)
				{
					goalFOV = normalDramaticFov;
					fovUpdateSpeed = 1f;
				}

				if (battleCar.IsDrift)
				{
					// A hard drift (progress above 0.7) forces a fresh angle unless already
					// TOO_CLOSE. The return skips the rest of this frame, including FOV easing,
					// shake and blur.
					if (dramaticCamType != DRAMATIC_CAMERA_TYPE.TOO_CLOSE && battleCar.driftProgress > 0.7f)
					{
						ChangeToNormalDramaticCamera();
						return;
					}
				}

				// FIXED_WIDE keeps whatever rotation it was given and does not track the car.
				bool bIsLookAt = (dramaticCamType != DRAMATIC_CAMERA_TYPE.FIXED_WIDE);

				if (bIsLookAt)
				{
					Vector3 targetPos = target.position;

					if (dramaticCamType == DRAMATIC_CAMERA_TYPE.TOO_CLOSE)
					{
						float fAddHeightRange = 0f;

						if (battleCar.IsDrift || dramaticCamType == DRAMATIC_CAMERA_TYPE.SIDE_CAM)
						{
							if (!BattleManager.Instance.IsTutorial)
							{
								fAddHeightRange = Random.Range(-1f, 1.5f);
							}
						}
						

						// The car body's forward is flattened to the horizontal plane so the aim
						// point sits 5 units ahead at the car's height. The random lift is redrawn
						// every frame while drifting, which produces jitter.
						Vector3 laterOfCar = battleCar.bodyObject.transform.forward;
						laterOfCar = new Vector3(laterOfCar.x, 0, laterOfCar.z);
						laterOfCar.Normalize();

						targetPos = target.position + laterOfCar * 5f + Vector3.up * fAddHeightRange;
					}
					else if (dramaticCamType == DRAMATIC_CAMERA_TYPE.SIDE_CAM)
					{
						// Side shots aim half a unit above the car.
						targetPos = target.position + target.forward * 0f + Vector3.up * 0.5f;
					}
					else if (dramaticCamType == DRAMATIC_CAMERA_TYPE.TOP_CAM)
					{
						// Top shots frame the midpoint of both cars; in a solo race the target
						// stays on the player car.
						BattleManager battleManager = BattleManager.Instance;

						if (!battleManager.IsSoloRace)
						{
							Transform enemyTransform = battleManager.enemyCar.transform;
							targetPos = (target.position + enemyTransform.position) * 0.5f;
						}
					}

					// TOO_CLOSE turns slowly (0.5×deltaTime) for a lagging feel; the other types
					// track at 10×deltaTime.
					float deltaMultiplier = dramaticCamType == DRAMATIC_CAMERA_TYPE.TOO_CLOSE ? 0.5f : 10f;
					cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, Quaternion.LookRotation(targetPos - cam.transform.position), Time.deltaTime * deltaMultiplier);
				}

				Vector3 destinationPosInLocal = normalDramaticCamPosition;
				if (battleCar.IsDrift)
				{
					// While drifting, the destination shifts sideways by up to one unit at full
					// progress; a right drift uses −1, toward the car's left.
					destinationPosInLocal += (battleCar.currentDriftIsRight ? -1f : 1f) * cam.transform.worldToLocalMatrix.MultiplyVector(battleCar.transform.right) * battleCar.driftProgress * 1.0f;
				}

				cam.transform.localPosition = Vector3.Slerp(cam.transform.localPosition, destinationPosInLocal, Time.deltaTime * 3f);

				// Check if camera, car and track is overlapped
				if (!battleCar.IsDrift)
				{
					// Back cam change to other vision by time
					if (dramaticCamType == DRAMATIC_CAMERA_TYPE.BACK_CAM ||
					    dramaticCamType == DRAMATIC_CAMERA_TYPE.SIDE_CAM ||
					    dramaticCamType == DRAMATIC_CAMERA_TYPE.TOP_CAM ||
					    dramaticCamType == DRAMATIC_CAMERA_TYPE.FIXED_WIDE)
					{
						// When there is no upcoming drift point, the distance stays 0, which is
						// below 80, so the non-fixed types below take the re-pick path.
						float driftTriggerDist = 0f;

						if (BattleManager.Instance.driftActionPoints != null &&
						    battleCar.currentDriftActionTriggerIndex < BattleManager.Instance.driftActionPoints.Count)
						{
							// The distance is measured only while currentDriftActionTriggerIndex
							// is within the driftActionPoints list.
							driftTriggerDist = Vector3.Distance(target.position,
							                                    BattleManager.Instance.driftActionPoints[
								                                    battleCar.currentDriftActionTriggerIndex]);
						}

						float camDist = Vector3.Distance(target.position, cam.transform.position);

						// The wide shot is abandoned when the car is not visible, or after 1.5 s
						// once the car is more than 15 units away.
						if (dramaticCamType == DRAMATIC_CAMERA_TYPE.FIXED_WIDE)
						{
							// Fixed Wide Camera
							if (!battleCar.visible ||
							    (cameraChangeDeltaTime > (1.5f) && camDist > 15f))
							{
								ChangeToNormalDramaticCamera();
							}
						}
						else
						{
							// Within 80 units of the next drift point, or after 1 s at more than
							// 40 units, or after 3 s regardless, a new angle is chosen.
							if (driftTriggerDist < 80f)
							{
								// if camera passed by car, change type of dramatic camera!
								ChangeToNormalDramaticCamera();
							}
							else if (( // car has too far
							         cameraChangeDeltaTime > (1f) && camDist > 40f)
							         // time out
							         || cameraChangeDeltaTime > (3f))
							{
								ChangeToNormalDramaticCamera();
							}
						}
					}
				}

				// TOO_CLOSE keeps clear of the enemy car: within 2.5 units (squared test against
				// 6.25) the camera rises 2 units per second.
				if (dramaticCamType == DRAMATIC_CAMERA_TYPE.TOO_CLOSE)
				{
					if (!BattleManager.Instance.IsSoloRace)
					{
						float distance =
							Vector3.SqrMagnitude(cam.transform.position - BattleManager.Instance.enemyCar.transform.position);

						if (distance < 2.5f * 2.5f)
						{
							normalDramaticCamPosition.y += Time.deltaTime * 2f;
						}
					}

					// Within 60 units of the next drift point, the car counts as visible when
					// drifting left. Otherwise a raycast from the camera toward the point checks
					// for anything on the Car layer.
					if (battleCar.currentDriftActionTriggerIndex < BattleManager.Instance.driftActionPoints.Count)
					{
						float dist = Vector3.SqrMagnitude(BattleManager.Instance.driftActionPoints[battleCar.currentDriftActionTriggerIndex] - target.position);
						if (dist < 60f * 60f)
						{
							bool visibleCar = battleCar.IsDrift && !battleCar.currentDriftIsRight;

							// To accel are rapidly visibility
							if (!visibleCar)
							{
								Vector3 dirToActionPoint = BattleManager.Instance.driftActionPoints[battleCar.currentDriftActionTriggerIndex] - cam.transform.position;
								visibleCar = Physics.Raycast(new Ray(cam.transform.position, dirToActionPoint.normalized), dirToActionPoint.magnitude, layerMask);
							}

							// On a visible car, or when too low, the camera eases toward height
							// 0.8 and depth −2.5.
							if (visibleCar || normalDramaticCamPosition.y < 0.5f)
							{
								normalDramaticCamPosition.y = Mathf.Lerp(normalDramaticCamPosition.y, 0.8f, Time.deltaTime * 2.5f);
								normalDramaticCamPosition.z = Mathf.Lerp(normalDramaticCamPosition.z, -2.5f, Time.deltaTime *2.5f);
							}
						}
					}
				}

				// Shake camera
				if (dramaticCamType == DRAMATIC_CAMERA_TYPE.TOO_CLOSE && battleCar.IsDrift)
				{
					// During a close drift the camera rises to at least 1 and rolls ±10° toward
					// the drift side, at a rate of driftProgress×3×deltaTime once progress passes
					// 0.2.
					if (normalDramaticCamPosition.y < 1f)
					{
						normalDramaticCamPosition.y = Mathf.Lerp(normalDramaticCamPosition.y, 1f, Time.deltaTime * 2.5f);
					}
					if (battleCar.driftProgress > 0.2f)
					{
						cameraHolder.transform.localRotation = Quaternion.Slerp(cameraHolder.transform.localRotation,
						                                                        Quaternion.Euler(0f, 0f,
						                                                                         battleCar.
							                                                                         currentDriftIsRight
							                                                                         ? 10f
							                                                                         : -10f),
						                                                        Time.deltaTime *
						                                                        battleCar.driftProgress * 3f);
					}
				}
				else if (cameraChangeDeltaTime > 0.5f)
				{
					// Outside that case, after half a second in the mode, any roll eases back to
					// level.
					cameraHolder.transform.localRotation = Quaternion.Lerp(cameraHolder.transform.localRotation, Quaternion.identity, Time.deltaTime * 0.5f);
				}

				break;
			}
		}

		if (!IsCameraStuck && mode != CAMERA_MODE.DRIFT_DRAMATIC && BattleManager.Instance.raceState == RACE_STATE.RACING)
		{
			// Widening gets an extra 10% of the gap, e.g. goal 100 from 55 at speed 2 gives 2 +
			// 4.5 = 6.5; narrowing uses the plain speed.
			cam.fieldOfView = iTween.FloatUpdate(cam.fieldOfView, goalFOV, fovUpdateSpeed + (goalFOV > cam.fieldOfView ? (goalFOV - cam.fieldOfView) * 0.1f : 0f));
		}

		if (!BattleManager.Instance.IsTutorial)
		{
			// Shaking camera by RPM
			float distanceToCar = Vector3.Distance(cam.transform.position, target.position);
			bool bIsYShakeEnabled = (battleCar.IsDrift || DRAMATIC_CAMERA_TYPE.SIDE_CAM == dramaticCamType);
			bool bIsXShakeEnabled = (
				mode != CAMERA_MODE.NORMAL &&
				mode != CAMERA_MODE.READY &&
				mode != CAMERA_MODE.GOAL_FAR &&
				mode != CAMERA_MODE.GOAL_NEAR
			);
			Vector3 changePos = Vector3.zero;

			float rpmMultiplier = (float)BattleManager.Instance.playerCar.realSpeed * 0.1f;
			if (bIsYShakeEnabled)
			{
				// Fast Perlin noise (70 per second) gives about ±0.5, scaled by 0.015 ×
				// realSpeed/10. At realSpeed 200 that is ±0.15, then ×4/distance, so it is
				// unchanged at 4 units.
				changePos.y = (Mathf.PerlinNoise(Time.time * 70f, 0f) - 0.5f) * 0.015f * rpmMultiplier;
				changePos.y *= 4f / distanceToCar;
			}

			if (bIsXShakeEnabled)
			{
				float multiplier = (mode == CAMERA_MODE.NORMAL || mode == CAMERA_MODE.GOAL_NEAR || mode == CAMERA_MODE.DRIFT_DRAMATIC) ? 0.2f : 1f;
				float _speed = -0.3f;
				// Slow noise drift of about ±1 unit sideways, cut to 20% in NORMAL, GOAL_NEAR and
				// DRIFT_DRAMATIC.
				changePos.x = (Mathf.PerlinNoise(Time.time * _speed + 100f, 0f) - 0.5f) * 2f;
				changePos.x *= multiplier;
			}

			cameraHolder.transform.localPosition = changePos;
		}

		// motion blur
		if (BattleManager.UseMotionBlur && BattleManager.Instance != null)
		{
			// The blur centre is the manager's focus point projected to viewport space and clamped
			// into 0–1.
			Vector3 vFocusPos = BattleManager.Instance.GetCameraFocusWorldPoint();
			Vector3 vFocusScreenPos = cam.WorldToViewportPoint(vFocusPos);
			MotionBlurRenderer.FocusPointX = Mathf.Clamp01(vFocusScreenPos.x);
			MotionBlurRenderer.FocusPointY = Mathf.Clamp01(vFocusScreenPos.y);

			float blurStrength = MotionBlurRenderer.BlurStrength;
            
			// Blur ramps to full while boosting, except in GOAL_FAR, DRIFT_DRAMATIC or a stuck
			// camera; otherwise it fades out. Values within 0.001 of the end snap to it.
			if (BattleManager.Instance.playerCar.IsBoosting
				&& mode != CAMERA_MODE.GOAL_FAR
				&& mode != CAMERA_MODE.DRIFT_DRAMATIC
				&& !IsCameraStuck)
			{
				if (blurStrength < 0.999f)
				{
					blurStrength = iTween.FloatUpdate(MotionBlurRenderer.BlurStrength, 1f, 2f);
				}
				else
				{
					blurStrength = 1f;
				}
			}
			else
			{
				if (blurStrength > 0.001f)
				{
					blurStrength = iTween.FloatUpdate(MotionBlurRenderer.BlurStrength, 0f, 2f);
				}
				else
				{
					blurStrength = 0f;
				}
			}

			MotionBlurRenderer.BlurStrength = blurStrength;
		}
	}

	private void CameraShake(bool isForward)
	{
		// Uses iTween to shake the rig's world position vertically by 0.1 for half a second.
		iTween.ShakePosition(gameObject, iTween.Hash("islocal", false, "y", 0.1f, "time", 0.5f));
	}

	public void StartMatrixCamera()
	{
		StartCoroutine(IStartMatrixCamera());
	}
	
	/// <summary>
	/// A frozen-time orbit with the defaults: 50 cuts, each turning 7.2° and waiting 0.05 real
	/// seconds, plus accumulating position jitter within 0.1. Realtime waits are needed because
	/// timeScale is 0. Pose and timeScale 1 are restored at the end.
	/// </summary>
	private IEnumerator IStartMatrixCamera(float time = 2.5f, float angle = 360f, int cutCount = 50)
	{
		Vector3 orgPos = transform.position;
		Quaternion orgRot = transform.rotation;

		Time.timeScale = 0f;
		for (var i = 0; i < cutCount; i++)
		{
			transform.position += Random.insideUnitSphere * 0.1f;
			transform.Rotate(Vector3.up * (angle / cutCount));
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(time / cutCount));
		}

		transform.position = orgPos;
		transform.rotation = orgRot;

		Time.timeScale = 1f;

		yield return null;
	}

	public void OnEndCameraAnimation()
	{
		// Ignored while the start countdown is active.
		if (BattleManager.Instance.countStartTime > 0f)
		{
			return;
		}

		// After the last ready animation, the camera returns to the player car and NORMAL, and the
		// countdown starts unless in a tutorial or the girl-appear scene is current.
		if (currentReadyAnimationCount == 2)
		{
			camAnimation.Stop();
			target = BattleManager.Instance.playerCar.transform;
			ChangeCameraMode(CAMERA_MODE.NORMAL);
			BattleManager.Instance.ShowPassengerIcon();

			if (!BattleManager.Instance.IsTutorial && !(UIManager.GetInstance().CurrentScene is GirlAppearUI))
			{
				BattleManager.Instance.OnStartCount();
			}
		}
		else
		{
			// Otherwise advance to the next clip, e.g. count 2 plays "ready_camera_02", and mark
			// the intro as skipped at that point.
			++currentReadyAnimationCount;

			if (currentReadyAnimationCount == 2)
			{
				BattleManager.Instance.alreadySkipped = true;
			}

			PlayCameraAnimation("ready_camera_0" + currentReadyAnimationCount);
		}
	}

	public void OnEndBossCamera()
	{
		// detach parent
		transform.parent = null;

		camAnimation.Stop();
		UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_GIRLAPPEAR);
		ChangeCameraMode(CAMERA_MODE.NORMAL);
		BattleManager.Instance.ShowPassengerIcon();
	}

	public void OnEndChaseCamera()
	{
		transform.parent = null;
		camAnimation.Stop();
		
		// The girl-appear sub-scene is shown only when a passenger is set.
		if (BattleManager.Instance.passengerGirlId > 0)
		{
			UIManager.GetInstance().ReplaceSubScene(BATTLE_SUB_SCENES.BS_GIRLAPPEAR);
		}

		ChangeCameraMode(CAMERA_MODE.NORMAL);
		BattleManager.Instance.ShowPassengerIcon();

		if (!BattleManager.Instance.IsTutorial && !(UIManager.GetInstance().CurrentScene is GirlAppearUI))
		{
			BattleManager.Instance.OnStartCount();
		}
	}

	public void SkipCameraAnimation()
	{
		// Setting the count to 2 makes any later OnEndCameraAnimation take the finishing branch;
		// this method itself does not start the countdown.
		currentReadyAnimationCount = 2;
		camAnimation.Stop();

		target = BattleManager.Instance.playerCar.transform;
		ChangeCameraMode(CAMERA_MODE.NORMAL);

		BattleManager.Instance.ShowPassengerIcon();
	}

	public void PlayCameraAnimation(string name)
	{
		// The first clip also starts a delayed engine-start cue, started by name.
		if (currentReadyAnimationCount == 1)
		{
			StartCoroutine("IDelayedHooka");
		}
		else if (currentReadyAnimationCount == 2)
		{
			// In a belt battle where the player is in position 1, the second ready clip frames the
			// enemy car instead.
			if (GameData.Instance != null && GameData.Instance.battleStart != null &&
			    GameData.Instance.battleStart.RaceType == (byte)BATTLE_TYPE.BELT_BATTLE &&
			    GameData.Instance.battleStart.HasMyPosition &&
			    GameData.Instance.battleStart.MyPosition == 1)
			{
				target = BattleManager.Instance.enemyCar.transform;
			}
		}

		// The rig snaps onto the target first, so the clip plays relative to that car.
		transform.position = target.position;
		transform.rotation = target.rotation;
		camAnimation.Play(name);
	}

	private IEnumerator IDelayedHooka()
	{
		// Scaled-time wait of 0.75–1.2 s before the engine cue; the null check covers the manager
		// going away in the meantime.
		yield return new WaitForSeconds(Random.Range(0.75f, 1.2f));

		if (null != BattleManager.Instance)
		{
			BattleManager.Instance.OnStartYourEngines();
		}
	}

	public void StartBossCameraAnimation()
	{
		camAnimation.Play("boss00");
	}

	public void StartChaseCameraAnimation()
	{
		camAnimation.Play("camera_chase");
	}

	public void OnRaceStart(bool isPerfectStart)
	{
		camAnimation.Stop();
		cam.transform.localPosition = camOrginPosition;
		cam.transform.localRotation = camOrginRotation;
		// isPerfectStart fills the isLongStraight slot and the perfect-start flag is always true.
		// So a perfect start draws from the wide pool with no 0.5 s pause and never FIXED_WIDE,
		// while a normal start gets TOO_CLOSE.
		ChangeToNormalDramaticCamera(isPerfectStart, true);
	}

	public void ChangeCameraMode(CAMERA_MODE newMode)
	{
		bool success = true;

		// Teardown of the outgoing mode runs before the new one is set up.
		if (mode == CAMERA_MODE.READY)
		{
			cam.fieldOfView = FOV_READY;
		}

		if (mode == CAMERA_MODE.DRIFT_DRAMATIC)
		{
			driftPassedSpeed = 0f;
			cam.fieldOfView = FOV_DRIFT_DRAMATIC;

			if (IsCameraStuck)
			{
				IsCameraStuck = false;
				cam.transform.localPosition = camOrginPosition;
				cam.transform.localRotation = camOrginRotation;

				transform.position = target.position;
				transform.rotation = target.rotation;
			}
		}

		// Leaving a goal shot for BOOSTER, NORMAL_DRAMATIC or NORMAL is refused: the camera is
		// pinned and the return leaves mode and cameraChangeTime unchanged.
		if (mode == CAMERA_MODE.GOAL_FAR || mode == CAMERA_MODE.GOAL_NEAR)
		{
			if (newMode == CAMERA_MODE.BOOSTER ||
				newMode == CAMERA_MODE.NORMAL_DRAMATIC ||
				newMode == CAMERA_MODE.NORMAL
				)
			{
				IsCameraStuck = true;
				return;
			}
		}

		switch (newMode)
		{
			case CAMERA_MODE.READY:
			{
				IsCameraStuck = false;
				break;
			}
			case CAMERA_MODE.NORMAL:
			{
				// Coming out of READY, the camera starts from the origin pose pushed 7 units back,
				// and LateUpdate eases it in from there.
				if (mode == CAMERA_MODE.READY)
				{
					cam.transform.localPosition = camOrginPosition;
					cam.transform.localRotation = camOrginRotation;
					cam.transform.position += cam.transform.forward * DIST_CAM_READY;
				}

				if (!isFovChanging)
				{
					goalFOV = FOV_TO_NORMAL;
					fovUpdateSpeed = 2f;
				}

				IsCameraStuck = false;
				followSpeed = 1f;
				break;
			}
			case CAMERA_MODE.DRIFT_DRAMATIC:
			{
				// The drift shot pins the rig and puts the camera at the car's drift camera point,
				// looking 10 units behind the car.
				IsCameraStuck = true;
				cam.transform.position = battleCar.driftCameraPos;
				cam.transform.LookAt(battleCar.transform.position - battleCar.transform.forward * 10f);
				followSpeed = 1f;
				break;
			}
			case CAMERA_MODE.DRIFT_NORMAL:
			{
				IsCameraStuck = false;
				cam.transform.position = camOrginPosition;
				cam.transform.rotation = camOrginRotation;
				followSpeed = 1f;
				break;
			}
			case CAMERA_MODE.GOAL_FAR:
			{
				cameraHolder.transform.localRotation = Quaternion.identity;

				// The finish uses linear fog from 100 to 1000 units, and the rig is placed at the
				// track's Goal trigger facing against EndZone's forward.
				RenderSettings.fogMode = FogMode.Linear;
				RenderSettings.fogStartDistance = 100f;
				RenderSettings.fogEndDistance = 1000f;

				IsCameraStuck = true;
				camAnimation.Play("goal_camera");
				cam.fieldOfView = FOV_GOAL_FAR;

				transform.position = BattleManager.Instance.track.transform.FindChild("TriggerGroup").FindChild("Goal").transform.position;
				transform.rotation = Quaternion.LookRotation(-BattleManager.Instance.track.transform.FindChild("EndZone").transform.forward);
				followSpeed = 1f;

				// Close to the end, go straight to GOAL_NEAR. The nested call commits that mode,
				// and the return stops this call from overwriting it with GOAL_FAR.
				if (battleCar.leftDistance < 150f)
				{
					ChangeCameraMode(CAMERA_MODE.GOAL_NEAR);
					return;
				}
				break;
			}
			case CAMERA_MODE.GOAL_NEAR:
			{
				cameraHolder.transform.localRotation = Quaternion.identity;

				IsCameraStuck = true;
				camAnimation.Stop();
				cam.transform.localPosition = camPositionGoal;
				cam.transform.LookAt(target.position + target.forward * 2.0f + Vector3.up * 1.0f);
				cam.fieldOfView = FOV_GOAL_NEAR;
				followSpeed = 1f;

				break;
			}
			case CAMERA_MODE.NORMAL_DRAMATIC:
			{
				// The type queued by the selection coroutine becomes current here.
				lastDramaticCamType = dramaticCamType;
				dramaticCamType = nextDramaticCamType;

				// The pose snaps only on a real type change or when coming from a drift shot,
				// which also sets FOV to 45; otherwise LateUpdate eases toward the new values.
				if (lastDramaticCamType != dramaticCamType || mode == CAMERA_MODE.DRIFT_DRAMATIC)
				{
					if (mode == CAMERA_MODE.DRIFT_DRAMATIC)
					{
						normalDramaticFov = FOV_NORMAL_DRAMATIC_AFTER_DRIFT;
					}

					cam.transform.localPosition = normalDramaticCamPosition;
					cam.transform.LookAt(target);
					cameraHolder.transform.localRotation = Quaternion.identity;
				}

				// The wide shot applies its FOV immediately rather than through easing.
				if (dramaticCamType == DRAMATIC_CAMERA_TYPE.FIXED_WIDE)
				{
					cam.fieldOfView = normalDramaticFov;
				}
				break;
			}
			default:
			{
				break;
			}
		}

		if (success)
		{
			// Committing the time restarts every elapsed-time check in LateUpdate.
			cameraChangeTime = Time.time;
			mode = newMode;
		}
	}

	public void ChangeToDriftCamera(bool isRightTurn, bool useFixedCam)
	{
		// A fixed drift shot switches synchronously; otherwise a new dramatic angle is chosen
		// through the coroutine.
		if (useFixedCam)
		{
			ChangeCameraMode(CAMERA_MODE.DRIFT_DRAMATIC);
		}
		else
		{
			ChangeToNormalDramaticCamera();
		}
	}

	public void ChangeToNormalDramaticCamera(bool isLongStraight = false, bool isPerfectStart = false, bool isLastAction = false, bool isFixed = false, float delay = 0f)
	{
		// Tutorials never use dramatic angles.
		if (BattleManager.Instance.IsTutorial)
		{
			ChangeCameraMode(CAMERA_MODE.NORMAL);
			return;
		}

		StartCoroutine(IChangeToNormalDramaticCamera(isLongStraight, isPerfectStart, isLastAction, isFixed, delay));
	}

	private IEnumerator IChangeToNormalDramaticCamera(bool isLongStraight, bool isPerfectStart, bool isLastAction, bool isFixed, float delay)
	{
		// A last action adds one second before the optional delay.
		if (isLastAction)
		{
			yield return new WaitForSeconds(1f);
		}

		yield return new WaitForSeconds(delay);

		BattleManager battleManager = BattleManager.Instance;

		// Select dramatic camera angle
		if (isLongStraight)
		{
			// isLongStraight allow all of dramatic camera setting
			if (isPerfectStart || battleManager.isPrologue ||
			    Random.Range(0f, 1f) < ((battleManager.ZoneId - 1) * 0.3f))
			{
				// 20% chance of the fixed wide shot, never on a perfect start.
				if (!isPerfectStart && Random.Range(0f, 1f) < 0.2f)
				{
					nextDramaticCamType = DRAMATIC_CAMERA_TYPE.FIXED_WIDE;
				}
				else
				{
					if (battleManager.IsSoloRace)
					{
						nextDramaticCamType = (Random.Range(0f, 1f) < 0.5f ? DRAMATIC_CAMERA_TYPE.BACK_CAM : DRAMATIC_CAMERA_TYPE.SIDE_CAM); 
					}
					else
					{
						// With the enemy within 10 units, 80% go to a close angle. Within 5, half
						// of those become TOP_CAM when IsPlayerCarInRestrictedRange is false for
						// (−10, 100), and the rest SIDE_CAM; farther away, BACK_CAM.
						float dist = Vector3.Distance(battleManager.playerCar.transform.position, battleManager.enemyCar.transform.position);

						if (dist < 10.0f && Random.Range(0f, 1f) < 0.8f)
						{
							if (dist < 5.0f && Random.Range(0f, 1f) < 0.5f && !battleManager.IsSoloRace && !battleManager.IsPlayerCarInRestrictedRange(new Vector2(-10.0f, 100.0f)))
							{
								nextDramaticCamType = DRAMATIC_CAMERA_TYPE.TOP_CAM;
							}
							else
							{
								nextDramaticCamType = DRAMATIC_CAMERA_TYPE.SIDE_CAM;
							}
						}
						else
						{
							nextDramaticCamType = DRAMATIC_CAMERA_TYPE.BACK_CAM;
						}
					}
				}
			}
			else
			{
				nextDramaticCamType = DRAMATIC_CAMERA_TYPE.TOO_CLOSE;
			}
		}
		else
		{
			// short part, show too closely!
			nextDramaticCamType = DRAMATIC_CAMERA_TYPE.TOO_CLOSE;
		}

		// Dramatic vision is
		// 1. too close
		// 2. follow back
		// 3. Side angle
		// 4. Top under angle

		switch (nextDramaticCamType)
		{
			case DRAMATIC_CAMERA_TYPE.TOO_CLOSE:
			{
				// x is 0.15–0.5 with a 65% chance of negative. The y minimum is 0.5 + max(0, (5 −
				// ZoneId)×0.1), e.g. 0.9 in zone 1 and 0.5 from zone 5. z is −2.8 to −2.3.
				normalDramaticCamPosition = new Vector3(Random.Range(0.15f, 0.5f) * (Random.Range(0f, 1f) < 0.65 ? -1f : 1f),
				                                        Random.Range(0.5f + Mathf.Max(0f, (5 - BattleManager.Instance.ZoneId) * 0.1f), 1f),
				                                        Random.Range(-2.8f, -2.3f));
				IsCameraStuck = false;
				followSpeed = 1f;
				normalDramaticFov = Random.Range(FOV_NORMAL_DRAMATIC_2_TOO_CLOSE.x, FOV_NORMAL_DRAMATIC_2_TOO_CLOSE.y);
				break;
			}
			case DRAMATIC_CAMERA_TYPE.BACK_CAM:
			{
				if (!isPerfectStart)
				{
					// Outside a perfect start, non-close angles pause 0.5 s before applying, so
					// the current shot holds a little longer.
					yield return new WaitForSeconds(0.5f);
				}

				// A random follow lag; the z range is 10 to 30 − 10×followSpeed, e.g. 10–30 at 0
				// and 10–20 at 1.
				followSpeed = Random.Range(0f, 1f);
				normalDramaticCamPosition = new Vector3(Random.Range(0.4f, 2.5f) * (Random.Range(0f, 1f) < 0.5 ? -1f : 1f),
				                                        Random.Range(1f, 1.8f),
				                                        Random.Range(10f, 20f + -10f * followSpeed + 10f));
				IsCameraStuck = false;
				normalDramaticFov = Random.Range(FOV_NORMAL_DRAMATIC_2_BACK_CAM.x, FOV_NORMAL_DRAMATIC_2_BACK_CAM.y);
				break;
			}
			case DRAMATIC_CAMERA_TYPE.SIDE_CAM:
			{
				if (!isPerfectStart)
				{
					yield return new WaitForSeconds(0.5f);
				}

				// Values above 1 make the rig snap, so only part of this range lags.
				followSpeed = Random.Range(0.8f, 2f);
				normalDramaticCamPosition = new Vector3(Random.Range(1.7f, 2.6f),
				                                        Random.Range(0.4f, 1.35f),
				                                        Random.Range(0.8f, 1.6f));
				IsCameraStuck = false;
				normalDramaticFov = Random.Range(FOV_NORMAL_DRAMATIC_2_SIDE_CAM.x, FOV_NORMAL_DRAMATIC_2_SIDE_CAM.y);
				break;
			}
			case DRAMATIC_CAMERA_TYPE.TOP_CAM:
			{
				if (!isPerfectStart)
				{
					yield return new WaitForSeconds(0.5f);
				}

				followSpeed = 1f;
				normalDramaticCamPosition = new Vector3(-1.5f,
				                                        Random.Range(3f, 5f),
				                                        -1.0f);
				IsCameraStuck = false;
				normalDramaticFov = Random.Range(FOV_NORMAL_DRAMATIC_2_TOP_CAM.x, FOV_NORMAL_DRAMATIC_2_TOP_CAM.y);
				break;
			}
			case DRAMATIC_CAMERA_TYPE.FIXED_WIDE:
			{
				if (!isPerfectStart)
				{
					yield return new WaitForSeconds(0.5f);
				}
				
				// The rig is pinned for the wide shot, so this follow rate has no effect while
				// IsCameraStuck stays true.
				followSpeed = 0.2f;
				normalDramaticCamPosition = new Vector3(Random.Range(-3f, 1f),
				                                        Random.Range(1f, 2f),
				                                        Random.Range(7f, 12f));
				IsCameraStuck = true;
				normalDramaticFov = FOV_NORMAL_DRAMATIC_2_FIXED_WIDE.x;
				break;
			}
		}

		// Commits the selection; ChangeCameraMode copies nextDramaticCamType into the current
		// type.
		ChangeCameraMode(CAMERA_MODE.NORMAL_DRAMATIC);
	}

	// Disable car model when camera overlapped
	void OnTriggerEnter(Collider other)
	{
		// Car models overlapping the camera are hidden, then shown again on exit.
		if (other.tag == "Car" && other.gameObject.name == "Model")
		{
			other.gameObject.SetActive(false);
		}
	}

	// Enable car model when camera not overlapped
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Car" && other.gameObject.name == "Model")
		{
			other.gameObject.SetActive(true);
		}
	}

	public void ChangeFOV(float fov, float speed, float time)
	{
		// While a change is active, only a wider target replaces it, e.g. an active goal of 100
		// ignores 85 but accepts 110. The earlier coroutine keeps running and clears isFovChanging
		// when its own time ends.
		if (isFovChanging && goalFOV >= fov)
		{
			return;
		}

		StartCoroutine(IChangeFOV(fov, speed, time));
	}

	private IEnumerator IChangeFOV(float fov, float speed, float time)
	{
		isFovChanging = true;
		goalFOV = fov;
		fovUpdateSpeed = speed;

		// The goal is held for this many scaled seconds; afterwards mode branches take goalFOV
		// back.
		yield return new WaitForSeconds(time);

		isFovChanging = false;
	}

	public void ChangeFOV2(float fov, float speed, float time, float fov2, float speed2, float time2)
	{
		// Two-stage version with no guard: each stage holds its own goal and speed for its own
		// duration.
		StartCoroutine(IChangeFOV2(fov, speed, time, fov2, speed2, time2));
	}

	private IEnumerator IChangeFOV2(float fov, float speed, float time, float fov2, float speed2, float time2)
	{
		isFovChanging = true;
		goalFOV = fov;
		fovUpdateSpeed = speed;

		yield return new WaitForSeconds(time);

		goalFOV = fov2;
		fovUpdateSpeed = speed2;

		yield return new WaitForSeconds(time2);

		isFovChanging = false;
	}
}
