/*
 * Orbits a camera around parentCarObj and also switches between objects in the cars array: arrow
 * keys cycle the index with wrap-around, OnChangeCar shows only the selected car, and S saves a
 * screenshot. Drag, pinch and scroll rotate and zoom about the car, and Update continues a
 * released drag as inertia for SmoothTime seconds, otherwise drifting slowly. Distance is not
 * cached: every zoom reads GetDistance, and SetDistance clamps it to a range picked from the
 * exhibited car count in the showroom. SetCameraPosType applies one of three presets and turns
 * input off for the right preset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class MyCarCamera2 : MonoBehaviour {
	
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

	private float xAngleMin = 5.0f;
	private float xAngleMax = 55.0f;

	/// <summary>
	/// A drag across the whole screen width yaws 180/3.5 * 1, about 51.4 degrees.
	/// </summary>
	private float rotateSpeedDrag = 1.0f;
	private float rotateSpeedH = 180.0f / 3.5f;
	private float rotateSpeedV = 30.0f;
	private float zoomSpeed = 2.0f * 10;
	private float SmoothTime = 1.5f;

	private Queue<Vector2> queueDelta = new Queue<Vector2>();

	/// <summary>
	/// Awake sets x to _minDeltaX so the idle drift turns from the start.
	/// </summary>
	private Vector3 _lastInertia = (Vector2)Vector2.zero;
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

	public enum POSTYPE
	{
		POS_CENTER,
		POS_CENTER_RIGHT,
		POS_RIGHT
	}
	
	public GameObject orangeCar;
	public GameObject yellowCar;
	/// <summary>
	/// Cars shown one at a time; currentCarIndex picks the active one.
	/// </summary>
	public GameObject[] cars;
	private int currentCarIndex = 0;
	
	void Awake()
	{
		GlobalVar.mainStageCarCamera = gameObject.GetComponent<Camera>();
		_lastInertia.x = _minDeltaX;
		// Shows only the first car before any input.
		OnChangeCar();
	}

	void OnDestroy()
	{
		GlobalVar.mainStageCarCamera = null;
	}
	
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
		// In the showroom the range follows the exhibited car count; other counts and sub-scenes
		// keep the last range.
		if(MainsceneUIManager.GetInstance() != null && MainsceneUIManager.GetInstance().GetCurrentSubSceneType() == SUB_SCENES.SHOWROOM && null != GameData.Instance)
		{
			List <CarInfo> exhibitedCars = GameData.Instance.GetExhibitedCars();
			switch(exhibitedCars.Count)
			{
			case 1:
				zoomMin = 4.0f;
				zoomMax = 5.5f;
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
		
		// The clamped distance is not stored, so the next call reads it back from the transform
		// through GetDistance.
		float distance = ZoomLimit( _distance, zoomMin, zoomMax );
		Vector3 pos = ( -transform.forward * distance) + parentCarObj.transform.position;
		transform.position = pos;
	}

	/// <summary>
	/// POS_RIGHT turns drag, pinch and scroll off until another preset turns them back on; the
	/// center-right and right presets set this transform at once while the child camera tweens.
	/// </summary>
	public void SetCameraPosType(POSTYPE _posType, float duration = 0f, float fov = 60.0f)
	{
		POSTYPE old = posType;
		posType = _posType;

		switch (posType) {
		case POSTYPE.POS_CENTER:
			useCameraMove = true;
			TweenPosition.Begin( camera.gameObject, duration, centerPos);
			SetFov(fov, duration);
			break;
		case POSTYPE.POS_CENTER_RIGHT:
			useCameraMove = true;
			TweenPosition.Begin( camera.gameObject, duration, centerRightPos);
			transform.localPosition = centerRightStartPos;
			transform.localEulerAngles = centerRightStartRot;
			SetFov(fov, duration);
			break;
		case POSTYPE.POS_RIGHT:
			useCameraMove = false;
			TweenPosition.Begin( camera.gameObject, duration, rightPos);
			transform.localPosition = rightStartPos;
			transform.localEulerAngles = rightStartRot;
			SetFov(fov, duration);
			break;
		}
	}
	
	private void SetFov(float fov, float duration)
	{
		StartCoroutine(ISetFov(fov, duration));
	}
	
	/// <summary>
	/// Linear lerp to fov over duration, then an exact final assignment that also covers a duration
	/// of zero.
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
		
	/// <summary>
	/// Yaws about world up through the car, then pitches so elevation stays within 5 to 55 degrees,
	/// then re-aims at the car.
	/// </summary>
	void RotateAroundYXAxis(float angleY, float angleX, bool force = false)
	{
		transform.RotateAround(parentCarObj.transform.position, Vector3.up, angleY);
		
		Vector3 targetRight = transform.position - parentCarObj.transform.position;
		Vector3 targetRightFlat = new Vector3(targetRight.x, 0, targetRight.z);
		float angle = Vector3.Angle(targetRight, targetRightFlat);

		float newAngle = angle + angleX;
		float newRotateX = angleX;
		if (newAngle > xAngleMax)
		{
			newRotateX = xAngleMax - angle;
		}
		if (newAngle < xAngleMin)
		{
			newRotateX = xAngleMin - angle;
		}
		// The cross of the car-to-camera direction with up is horizontal and perpendicular to the
		// view, so the pitch adds no roll.
		Vector3 rot = Vector3.Cross((transform.position - parentCarObj.transform.position).normalized, Vector3.up).normalized;
		transform.RotateAround(parentCarObj.transform.position, rot, newRotateX);
		transform.LookAt(parentCarObj.transform.position);
	}
	
	/// <summary>
	/// Quadratic ease-in over 0.5 s: halfway in time covers a quarter of the distance.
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
			// Inertia starts only when the press ended a drag.
			if( _isMove )
			{
				_underInertia = true;
			}
			
			_isDown = false;
			_isMove = false;
			_isUp = true;
		}
	}

	/// <summary>
	/// Mean of queued deltas, or an x-only fallback built from _lastInertia and _minDeltaX when the
	/// queue is empty.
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
			float rotX = delta.x / Screen.width * rotateSpeedH;
			float rotY = delta.y / Screen.height * rotateSpeedV;
			_delta = delta;

			// The first drag of a new press during inertia collapses the queue to its average, so
			// the new flick adds to the current momentum.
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
				if (Input.GetKey(KeyCode.A))
				{
					// Editor-only: holding A zooms with horizontal drag.
					SetDistance(GetDistance() + rotX * 0.1f);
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

			_isDown = false;
			_isMove = true;
			_isUp = false;
		}
	}
	
	void OnPinch(float deltaDistance)
	{
		if (useCameraMove)
		{
			float delta = deltaDistance / Screen.width * zoomSpeed;
			// A deltaDistance of 96 on a 1920 pixel wide screen gives 96/1920*20 = 1 unit closer.
			SetDistance(GetDistance() + -delta);
		}
	}
	
	void OnChangeCar()
	{
		// Hides every car, then shows the selected one if the index is in range; an empty array
		// leaves nothing active.
		foreach (GameObject car in cars)
		{
			car.SetActive(false);
		}
		if (currentCarIndex < cars.Length)
		{
			cars[currentCarIndex].SetActive(true);
		}
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.S))
		{
			// The file name comes from DateTime.Now.ToString() with slashes turned into
			// underscores and dots and colons removed, so its exact form follows the current
			// culture.
			Application.CaptureScreenshot("screenshot_DriftGirls_" + System.DateTime.Now.ToString().Replace("/", "_").Replace(".", string.Empty).Replace(":", string.Empty) + ".png");
		}

		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			// Right wraps from the last car to 0; left wraps from 0 to the last.
			currentCarIndex++;
			if (currentCarIndex >= cars.Length)
			{
				currentCarIndex = 0;
			}
			OnChangeCar();
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			currentCarIndex--;
			if (currentCarIndex < 0)
			{
				currentCarIndex = cars.Length - 1;
			}
			OnChangeCar();
		}

		if (useCameraMove)
		{
			// Re-applies the range and clamp every frame, even with no scroll.
			SetDistance(GetDistance() - Input.GetAxis ("Mouse ScrollWheel") * 5f);

			if (_underInertia && _time <= SmoothTime) 
			{
				// Decays linearly to zero over SmoothTime 1.5 s, e.g. (20,0) at 0.75 s gives
				// (10,0).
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
				_lastInertia = deltaInertia;
			}
			else
			{
				_delta = Vector3.zero;
				_underInertia = false;
				_time = 0;
				
				if (!_isMove)
				{
					if (queueDelta.Count != 0) queueDelta.Clear();
				}
				
				// Idle drift: a positive x keeps at least 0.3, and zero or negative becomes -0.3;
				// y works the same way with 0.03.
				float x = _lastInertia.x > 0 ? Mathf.Max(_lastInertia.x, _minDeltaX) : -Mathf.Max(_lastInertia.x, _minDeltaX);
				float y = _lastInertia.y > 0 ? Mathf.Max(_lastInertia.y, _minDeltaX/10) : -Mathf.Max(_lastInertia.y, _minDeltaX/10);
				
				x = x / Screen.width * rotateSpeedH;
				y = y / Screen.height * rotateSpeedV;
				RotateAroundYXAxis(x, -y);
			}
		}
	}
}
