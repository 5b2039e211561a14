/*
 * Each frame gives this light the camera's yaw while keeping its own pitch and roll, and skips
 * this when MainCamera is unassigned.
 */
using UnityEngine;

public class MyCarDirectionalLight : MonoBehaviour {

	public Camera MainCamera;

	void Update () {
		if (MainCamera == null) return;
		
		Vector3 camAng = MainCamera.transform.rotation.eulerAngles;
		Vector3 lightAng = transform.rotation.eulerAngles;
		lightAng.y = camAng.y;

		transform.rotation = Quaternion.Euler(lightAng);
	}

}
