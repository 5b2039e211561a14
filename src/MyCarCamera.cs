/*
 * Orbits a camera around parentCarObj: drags rotate it about the car, pinch and the scroll wheel
 * change its distance, and SetCameraPosType jumps or tweens it to fixed presets along with the
 * field of view. OnPress and OnDrag also record deltas and flags (_isMove, _underInertia,
 * queueDelta). Update reads these each frame, either continuing a released drag as decaying
 * inertia for SmoothTime seconds or keeping a slow idle drift. Distance changes pass through
 * SetDistance, which picks the zoom range from the current sub-scene and exhibited car count, then
 * places the camera along its backward axis at the clamped distance. RotateAroundYXAxis keeps the
 * camera's elevation above the car inside fixed limits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class MyCarCamera : MonoBehaviour {
	
	public bool		rotationLock;
	public float zoomMin = 4.0f;
	public float zoomMax = 5.5f;
	public GameObject parentCarObj;
	public Camera camera;
	[SerializeField] private Vector3 centerPos;
	[SerializeField] private Vector3 centerRightPos;
	[SerializeField] private Vector3 rightPos;
	[SerializeField] private Vector3 rightStartPos;
	[SerializeField] private Vector3 rightStartRot;
	[SerializeField] private Vector3 centerRightStartPos;
	[SerializeField] private Vector3 centerRightStartRot;
	[SerializeField] private Vector3 singleCarPos;

	/// <summary>
	/// When false, the pitch limit rises to 90 degrees and RotateAroundYXAxis stops re-aiming the
	/// camera at the car.
	/// </summary>
	public bool xAngleMaxEnable = true;
	/// <summary>
	/// Elevation limits in degrees, measured as the angle between the car-to-camera vector and the
	/// horizontal plane.
	/// </summary>
	private float xAngleMin = 5.0f;
	private float xAngleMax = 55.0f;

	private float rotateSpeedDrag = 2.0f;
	/// <summary>
	/// Degrees per full screen of drag before rotateSpeedDrag: a drag across the whole width gives
	/// 180/7 * 2, about 51.4 degrees of yaw.
	/// </summary>
	private float rotateSpeedH = 180.0f / 7.0f;
	private float rotateSpeedV = 30.0f;
	private float zoomSpeed = 20.0f;
	private float SmoothTime = 1.5f;

	/// <summary>
	/// Drag deltas gathered during one drag; AccumulateDelta averages them to seed the inertia.
	/// </summary>
	private Queue<Vector2> queueDelta = new Queue<Vector2>();

	/// <summary>
	/// Last inertia delta in screen units; Awake starts its x at _minDeltaX so the idle drift turns
	/// from the first frame.
	/// </summary>
	private Vector3 _lastInertia = (Vector2)Vector2.zero;
	/// <summary>
	/// Smallest idle drift: 0.3 / Screen.width * rotateSpeedH, about 0.004 degrees per frame on a
	/// 1920 pixel wide screen.
	/// </summary>
	private float _minDeltaX = 0.3f;
	
	private Vector3 _curPosition;
	private Vector3 _delta;
	private bool _underInertia;
	private float _time;
	
	private bool _isDown;
	private bool _isMove;
	private bool _isUp;
	private bool useCameraMove = true;

	private POSTYPE posType;

	private Vector3 lastDirRight = Vector3.one;

	/// <summary>
	/// Clamped distance from the car that SetDistance writes; zoom input adds to it and TweenCamera
	/// animates it.
	/// </summary>
	public float cameraDistance;
	/// <summary>
	/// Public so HOTween can animate it by name; TweenCamera's update slerps the rotation by it.
	/// </summary>
	public float tweenProgress;

	public enum POSTYPE
	{
		POS_CENTER,
		POS_CENTER_RIGHT,
		POS_RIGHT,
		POS_SHOWROOM_SINGLE_CAR,
		POS_SHOWROOM_TWO_CAR,
		POS_SHOWROOM_THREE_CAR,
		POS_SHOWROOM_FOCUS,
		POS_CUSTOMIZE_COLORING,
		POS_CUSTOMIZE_DECAL,
		POS_CUSTOMIZE_LICENSEPLATE,

		POS_DECAL_TOP,
		POS_DECAL_RIGHT,
		POS_DECAL_LEFT
	}

	void Awake()
	{
		GlobalVar.mainStageCarCamera = gameObject.GetComponent<Camera>();
		_lastInertia.x = _minDeltaX;
		// Seeds cameraDistance from the placed camera so the first zoom step starts from there.
		cameraDistance = Vector3.Distance(transform.position, parentCarObj.transform.position);
	}

	void OnDestroy()
	{
		GlobalVar.mainStageCarCamera = null;
	}

	/// <summary>
	/// Clamps dist into [minDist, maxDist], e.g. (7, 4.5, 6) gives 6; the max check runs second, so
	/// it wins if minDist exceeds maxDist.
	/// </summary>
	public static float	ZoomLimit( float dist, float minDist, float maxDist )
	{
		if( minDist > dist )
		{
			dist = minDist;
		}

		if( maxDist < dist )
		{
			dist = maxDist;
		}

		return dist;
	}

	public float GetDistance()
	{
		return Vector3.Distance(transform.position, parentCarObj.transform.position);
	}

	public void SetDistance( float _distance )
	{
		// Showroom ranges depend on the exhibited car count and customize has its own; any other
		// count or sub-scene keeps the last range.
		if(MainsceneUIManager.GetInstance() != null && MainsceneUIManager.GetInstance().GetCurrentSubSceneType() == SUB_SCENES.SHOWROOM && null != GameData.Instance)
		{
			List <CarInfo> exhibitedCars = GameData.Instance.GetExhibitedCars();
			switch(exhibitedCars.Count)
			{
			case 1:
				zoomMin = 4.5f;
				zoomMax = 6.0f;
				break;
			case 2:
				zoomMin = 4.5f;
				zoomMax = 6.0f;
				break;
			case 3:
				zoomMin = 5.7f;
				zoomMax = 6.5f;
				break;
			}
		}
		else if(MainsceneUIManager.GetInstance() != null && MainsceneUIManager.GetInstance().GetCurrentSubSceneType() == SUB_SCENES.CAR_CUSTOMIZE && null != GameData.Instance)
		{
			zoomMin = 3.7f;
			zoomMax = 5.0f;
		}

		// Storing the clamped value keeps repeated scroll or pinch steps from building up beyond
		// the limits.
		cameraDistance = ZoomLimit(_distance, zoomMin, zoomMax);
		// Keeps the current view direction and only slides along it: with forward (0,0,1) and
		// distance 5 the camera sits at the car plus (0,0,-5).
		Vector3 pos = ( -transform.forward * cameraDistance) + parentCarObj.transform.position;
		transform.position = pos;
	}

	public void SetCameraMoveEnable(bool moveEnable)
	{
		useCameraMove = moveEnable;
	}

	/// <summary>
	/// With a duration of at least 0.01 s, slerps the rotation and lets SetDistance place the
	/// camera on its orbit at each update, so targetPosition is only applied in the instant branch.
	/// </summary>
	void TweenCamera(Vector3 targetPosition, Quaternion targetRotation, float duration, bool clearCameraLocalTransform = false)
	{
		if (duration >= 0.01f)
		{
			var distance = Vector3.Distance(transform.position, parentCarObj.transform.position);
			// Stops earlier tweens on this component so two preset changes don't slerp against
			// each other.
			HOTween.Kill(this);
			var startRotation = transform.rotation;
			tweenProgress = 0.0f;
			HOTween.To(this, duration, new TweenParms().Prop("tweenProgress", 1.0f).OnUpdate(() => {
				transform.rotation = Quaternion.Slerp(startRotation, targetRotation, tweenProgress);
			}).Ease(EaseType.EaseInOutSine));
			// Tweens cameraDistance toward its own current value, so the distance holds while each
			// update re-runs SetDistance along the rotating forward axis.
			HOTween.To(this, duration, new TweenParms().Prop("cameraDistance", cameraDistance).Ease(EaseType.EaseInOutSine).OnUpdate(() => {
				SetDistance(cameraDistance);
			})
				);
		}
		else
		{
			transform.localPosition = targetPosition;
			transform.localRotation = targetRotation;
		}

		// The customize and decal presets pass true to reset the child camera, which the other
		// presets move with TweenPosition.
		if (clearCameraLocalTransform && camera != null)
		{
			var cameraTransform = camera.transform;
			cameraTransform.localPosition = Vector3.zero;
			cameraTransform.localRotation = Quaternion.identity;
			cameraTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Always finishes with SetFov using the same duration; the center-right and right presets set
	/// this transform at once even when duration is above zero, and only the child camera position
	/// tweens.
	/// </summary>
	public void SetCameraPosType(POSTYPE _posType, float duration = 0f, float fov = 60.0f)
	{
		POSTYPE old = posType;
		posType = _posType;

		switch (posType)
		{
		case POSTYPE.POS_CENTER:
			TweenPosition.Begin(camera.gameObject, duration, centerPos);
			break;
		case POSTYPE.POS_CENTER_RIGHT:
			TweenPosition.Begin(camera.gameObject, duration, centerRightPos);
			transform.localPosition = centerRightStartPos;
			transform.localEulerAngles = centerRightStartRot;
			break;
		case POSTYPE.POS_RIGHT:
			TweenPosition.Begin(camera.gameObject, duration, rightPos);
			transform.localPosition = rightStartPos;
			transform.localEulerAngles = rightStartRot;
			break;
		case POSTYPE.POS_SHOWROOM_SINGLE_CAR:
			TweenPosition.Begin(camera.gameObject, duration, centerRightPos);
			TweenCamera(new Vector3(1.27f,2.94f,-10.3f),Quaternion.Euler(10, -18.8f, 1), duration);
			break;
		case POSTYPE.POS_SHOWROOM_TWO_CAR:
			TweenPosition.Begin(camera.gameObject, duration, centerRightPos);
			TweenCamera(new Vector3(3.36f,3.16f,-10.8f),Quaternion.Euler(9.8f, -38.4f, -2.1f), duration);
			break;
		case POSTYPE.POS_SHOWROOM_THREE_CAR:
			TweenPosition.Begin(camera.gameObject, duration, centerRightPos);
			TweenCamera(new Vector3(0,2.79f,-13),Quaternion.Euler(5, -0.6f, -6.7f), duration);
			break;
		case POSTYPE.POS_SHOWROOM_FOCUS:
			TweenPosition.Begin(camera.gameObject, duration, singleCarPos);
			TweenCamera(new Vector3(2.3f, 2.79f, -12.6f),Quaternion.Euler(5.0f, -21.2f, 0),duration);
			break;
		case POSTYPE.POS_CUSTOMIZE_COLORING:
			TweenCamera(new Vector3(1.249573f, 2.720459f, -12.10101f),Quaternion.Euler(5.0f, -12.71271f, 0),duration, true);
			break;
		case POSTYPE.POS_CUSTOMIZE_DECAL:
			TweenCamera(new Vector3(5, 2.70f, -9.0f), Quaternion.Euler(5, -62.6f, 0), duration, true);
			break;
		case POSTYPE.POS_CUSTOMIZE_LICENSEPLATE:
			TweenCamera(new Vector3(2.33f, 2.70f, -1.37f), Quaternion.Euler(5, -156f, 0), duration, true);
			break;
		case POSTYPE.POS_DECAL_TOP:
			TweenCamera(new Vector3(0, 5.92f, -6.57f), Quaternion.Euler(90, -65.6f, 0), duration, true);
			break;
		case POSTYPE.POS_DECAL_RIGHT:
			TweenCamera(new Vector3(-3.43f, 2.54f, -5.21f), Quaternion.Euler(5, 111f, 0), duration, true);
			break;
		case POSTYPE.POS_DECAL_LEFT:
			TweenCamera(new Vector3(3.38f, 2.55f, -8.03f), Quaternion.Euler(5, -66f, 0), duration, true);
			break;
		}
		SetFov(fov, duration);
	}

	private MyCarCameraCallback myCarCameraCallback;
	public void SetMyCarCameraCallback(MyCarCameraCallback _myCarCameraCallback)
	{
		myCarCameraCallback = _myCarCameraCallback;
	}

	private Coroutine fovCoroutine;
	/// <summary>
	/// Stops any running field-of-view lerp first, so two calls never write the field of view in
	/// the same frame.
	/// </summary>
	private void SetFov(float fov, float duration)
	{
		if (fovCoroutine != null)
		{
			StopCoroutine(fovCoroutine);
		}
		fovCoroutine = StartCoroutine(ISetFov(fov, duration));
	}

	/// <summary>
	/// Lerps linearly from the current field of view: 60 to 40 over 0.5 s gives 50 at 0.25 s. The
	/// final assignment lands exactly on fov even when duration is zero or the last frame stopped
	/// short.
	/// </summary>
	private IEnumerator ISetFov( float fov, float duration )
	{
		float startTime = Time.time;
		float startFov = camera.fieldOfView;

		if( 0 < duration )
		{
			while((Time.time - startTime) <= duration)
			{
				camera.fieldOfView = Mathf.Lerp(startFov, fov, (Time.time - startTime)/duration);
				yield return null;
			}
		}
		camera.fieldOfView = fov;
	}

	private Vector3 lastPostion;

	/// <summary>
	/// Yaws around world up through the car, then pitches about the camera's right axis by angleX,
	/// cut so elevation stays between xAngleMin and the upper limit; at 50 degrees with angleX 10
	/// and a 55 limit it pitches 5.
	/// </summary>
	void RotateAroundYXAxis(float angleY, float angleX, bool force = false)
	{
		transform.RotateAround(parentCarObj.transform.position, Vector3.up, angleY);
		Vector3 targetRight = transform.position - parentCarObj.transform.position;
		Vector3 targetRightFlat = new Vector3(targetRight.x, 0, targetRight.z);
		// Vector3.Angle is unsigned, so this elevation is in 0..90 on either side of the
		// horizontal plane.
		float angle = Vector3.Angle(targetRight, targetRightFlat);

		float newAngle = angle + angleX;
		float newRotateX = angleX;
		float xMax = xAngleMaxEnable ? xAngleMax : 90f;
		if (newAngle > xMax)
		{
			newRotateX = xMax - angle;
		}
		if (newAngle < xAngleMin)
		{
			newRotateX = xAngleMin - angle;
		}
		Vector3 dirRight = transform.right;
		transform.RotateAround(parentCarObj.transform.position, dirRight, newRotateX);
		if (xAngleMaxEnable)
		{
			transform.LookAt(parentCarObj.transform.position);
		}
	}

	/// <summary>
	/// Quadratic ease-in over 0.5 s toward zoomMin or zoomMax: from 5 to 4, at 0.25 s t is 0.5, so
	/// the distance is 5 - 0.25 = 4.75; the target is read once at the start.
	/// </summary>
	private IEnumerator CameraZoom(bool zoomIn)
	{
		float duration = 0.5f;
		float startDistance = GetDistance();
		float targetDistance = zoomIn ? zoomMin : zoomMax;
		float startTime = Time.time;

		while (true)
		{
			float distance = startDistance;
			float elapsedTime = Time.time - startTime;
			
			if (elapsedTime >= duration)
			{
				SetDistance(targetDistance);
				break;
			}

			distance += (targetDistance - startDistance) * ((elapsedTime / duration) * elapsedTime / duration);
			SetDistance(distance);
			
			yield return null;
		}
	}
	
	void OnPress(bool isDown)
	{
		if( isDown )
		{
			_isDown = true;
			_isMove = false;
			_isUp = false;
		}
		else
		{
			// A release after a drag starts inertia; a plain tap leaves it off.
			if( _isMove )
			{
				_underInertia = true;
			}
			
			_isDown = false;
			_isMove = false;
			_isUp = true;
		}
	}
	#region[CarDetailEvent]

	void OnClick()
	{
		// Runs only with a callback set; raycasts the current UI ray against the Car layer alone
		// and hands the UICar object above the hit collider to the callback.
		if (myCarCameraCallback != null)
		{
			RaycastHit hit;
			// Shifts a single bit to the Car layer's index so the raycast ignores every other
			// layer.
			int layerMask = 1 << LayerMask.NameToLayer("Car");
			if(Physics.Raycast(UICamera.currentRay, out hit, UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane, layerMask))
			{
				GameObject carMainGear = hit.collider.gameObject.GetComponentInParent<UICar>().gameObject;
				myCarCameraCallback.OnClickCar( carMainGear );
			}
		}
	}

	#endregion

	/// <summary>
	/// Averages queued drag deltas, e.g. (10,2) and (20,4) give (15,3). An empty queue returns x
	/// only: 0.1 becomes 0.3, -0.1 stays -0.1, and -0.5 becomes -0.3.
	/// </summary>
	private Vector2 AccumulateDelta()
	{
		if (queueDelta.Count == 0)
		{
			Vector2 vec = Vector2.zero;
			float x = Mathf.Max(_lastInertia.x, _lastInertia.x > 0 ? _minDeltaX : -_minDeltaX);
			vec.x = x;
			return vec;
		}

		Vector2 delta = Vector2.zero;
		foreach (Vector2 vec in queueDelta)
		{
			delta += vec;
		}
		delta.x = delta.x / queueDelta.Count;
		delta.y = delta.y / queueDelta.Count;
		return delta;
	}

	void OnDrag(Vector2 delta)
	{
		if (useCameraMove)
		{
			// Dividing by screen size makes the turn per swipe independent of resolution.
			float rotX = delta.x / Screen.width * rotateSpeedH;
			float rotY = delta.y / Screen.height * rotateSpeedV;
			// Update falls back on _delta when the queue is empty during inertia.
			_delta = delta;

			// The first drag event of a new press during inertia folds the old queue into one
			// averaged entry and restarts _time, so the next flick blends with the current
			// momentum.
			if (_underInertia && !_isMove)
			{
				Vector2 _newDelta = AccumulateDelta();
				queueDelta.Clear();
				queueDelta.Enqueue(_newDelta);
				_time = 0;
			}
			queueDelta.Enqueue(delta);

			if (Application.isEditor)
			{
				// In the editor, holding A turns horizontal drag into zoom.
				if (Input.GetKey(KeyCode.A))
				{
					SetDistance(cameraDistance + rotX * 0.1f);
				}
				else
				{
					RotateAroundYXAxis(rotX * rotateSpeedDrag, -rotY * rotateSpeedDrag, true);
				}
			}
			else
			{
				RotateAroundYXAxis(rotX * rotateSpeedDrag, -rotY * rotateSpeedDrag);
			}

			// Marks the press as a drag so the release in OnPress starts inertia and Update keeps
			// the queue.
			_isDown = false;
			_isMove = true;
			_isUp = false;
		}
	}

	void OnPinch(float deltaDistance)
	{
		if (useCameraMove)
		{
			// A deltaDistance of 96 on a 1920 pixel wide screen gives 96/1920*20 = 1, moving the
			// camera one unit closer; negative values move it away.
			float delta = deltaDistance / Screen.width * zoomSpeed;
			SetDistance(cameraDistance + -delta);
		}
	}

	// You can prefer using this method to handle mouse wheel event instead of OnPinch.
	private void Update()
	{
		lastPostion = transform.position;

		if (useCameraMove)
		{
			// Runs every frame even with no scroll, so the zoom range and clamp are re-applied
			// continuously.
			SetDistance(cameraDistance - Input.GetAxis ("Mouse ScrollWheel") * 5f);

			// Inertia 
			if (_underInertia && _time <= SmoothTime)
			{
				// Decays linearly to zero over SmoothTime: an average of (20,0) at _time 0.75
				// gives (10,0). Inertia turns skip rotateSpeedDrag, so the same delta turns half
				// as far as during a drag.
				Vector2 deltaInertia = Vector2.Lerp(_delta, Vector2.zero, _time/SmoothTime);
				if (queueDelta.Count != 0)
				{
					deltaInertia = AccumulateDelta();
					deltaInertia = Vector2.Lerp(deltaInertia, Vector2.zero, _time/SmoothTime);					
				}

				float rotX = deltaInertia.x / Screen.width * rotateSpeedH;
				float rotY = deltaInertia.y / Screen.height * rotateSpeedV;
				RotateAroundYXAxis(rotX, -rotY);
				_time += Time.deltaTime;
				// Saved so the idle drift after inertia follows the sign of the last inertia
				// frame.
				_lastInertia = deltaInertia;
			}
			else
			{
				// Idle branch: ends inertia and drops queued deltas unless a drag is under way.
				_delta = Vector3.zero;
				_underInertia = false;
				_time = 0;

				if (!_isMove)
				{
					if (queueDelta.Count != 0) queueDelta.Clear();
				}

				// Idle drift per frame: a positive x keeps at least _minDeltaX (0.1 gives 0.3, 5
				// stays 5), while zero or negative gives -0.3; y works the same way with 0.03.
				float x = _lastInertia.x > 0 ? Mathf.Max(_lastInertia.x, _minDeltaX) : -Mathf.Max(_lastInertia.x, _minDeltaX);
				float y = _lastInertia.y > 0 ? Mathf.Max(_lastInertia.y, _minDeltaX/10) : -Mathf.Max(_lastInertia.y, _minDeltaX/10);
				
				// Same conversion as OnDrag, without rotateSpeedDrag.
				x = x / Screen.width * rotateSpeedH;
				y = y / Screen.height * rotateSpeedV;
				RotateAroundYXAxis(x, -y);
			}
		}
	}
}
