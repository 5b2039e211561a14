/*
 * Turns the object each frame toward a camera, falling back to the object named MainCamera when
 * none is assigned.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour {
	public Camera lookAtCamera;
	public Vector3 axis = Vector3.one;
	
	void Start () {
		if (lookAtCamera == null) {
			lookAtCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		}
	}
	
	void Update () {
		if (lookAtCamera == null) return;
		
		Vector3 vec = lookAtCamera.transform.position;
		// An axis component above zero keeps the object's own coordinate there, so axis (0,1,0)
		// turns it only around the vertical.
		vec = new Vector3(axis.x > 0 ? transform.position.x : vec.x, axis.y > 0 ? transform.position.y : vec.y, axis.z > 0 ? transform.position.z : vec.z);
		transform.LookAt(vec);
	}
}
