/*
 * Each frame, in edit mode too, moves cam to positionDummy and aims it at targetDummy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProxyDriverCamera : MonoBehaviour {

	public Camera cam;
	public Transform positionDummy;
	public Transform targetDummy;

	void Update () {
		cam.transform.position = positionDummy.position;
		cam.transform.LookAt(targetDummy.position);
	}
}
