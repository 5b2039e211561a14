using UnityEngine;

/// <summary>
/// Level of detail for a car in a race: beyond cullDistance from the main camera the car's
/// renderers are switched off, and on again once it comes back within that distance.
/// </summary>
public class CarLOD : MonoBehaviour
{
	public float cullDistance = 500f;

	bool visible = true;

	void LateUpdate()
	{
		Camera cam = Camera.main;
		if (cam == null)
			return;
		bool near = Vector3.Distance(cam.transform.position, transform.position) <= cullDistance;
		if (near == visible)
			return;
		visible = near;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = near;
	}
}
