using UnityEngine;

/// <summary>
/// Keeps a particle effect (drift smoke) at its attach point on a car every frame; target is the
/// car the effect belongs to.
/// </summary>
public class InheritParentVelocity : MonoBehaviour
{
	public Transform attachPoint;
	public BattleCar target;

	void LateUpdate()
	{
		if (attachPoint != null)
			transform.position = attachPoint.position;
	}
}
