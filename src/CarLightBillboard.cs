using UnityEngine;

/// <summary>
/// Keeps one headlight glow of the car (targetGO, linked by CarLinker) turned to face the main
/// camera, as a billboard.
/// </summary>
public class CarLightBillboard : MonoBehaviour
{
	public GameObject targetGO;

	void LateUpdate()
	{
		if (targetGO == null || !targetGO.activeSelf)
			return;
		Camera cam = Camera.main;
		if (cam == null)
			return;
		targetGO.transform.rotation = cam.transform.rotation;
	}
}
