using UnityEngine;

/// <summary>
/// One wheel of a battle car: rolls with the car's speed, and the front wheels (named "F...")
/// turn when the car steers into a drift. smokeTransform is where drift smoke and flames attach.
/// </summary>
public class Wheel : MonoBehaviour
{
	public BattleCar myCar;
	public Transform smokeTransform;
	public float tireWidth = 0.3f;
	public float radius = 0.35f;
	public bool isBossWheelEffect;

	private float steerAngle;
	private float rollAngle;

	void Awake()
	{
		if (smokeTransform == null)
			smokeTransform = transform;
	}

	bool IsFrontWheel
	{
		get { return name.StartsWith("F"); }
	}

	/// <summary>
	/// Turns a front wheel by angle degrees to the right or to the left; rear wheels stay straight.
	/// </summary>
	public void Handle(bool right, float angle)
	{
		steerAngle = IsFrontWheel ? (right ? angle : -angle) : 0f;
		ApplyRotation();
	}

	public void HandleZero()
	{
		steerAngle = 0f;
		ApplyRotation();
	}

	void Update()
	{
		if (myCar == null || radius <= 0f)
			return;
		// Distance rolled this frame over the radius gives the turn in radians.
		rollAngle += (float)myCar.speed * Time.deltaTime / radius * Mathf.Rad2Deg;
		rollAngle %= 360f;
		ApplyRotation();
	}

	void ApplyRotation()
	{
		transform.localRotation = Quaternion.Euler(rollAngle, steerAngle, 0f);
	}
}
