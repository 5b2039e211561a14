/*
 * Turns this object each frame to face the target, if set.
 */
using UnityEngine;

public class LensFlareLookAt : MonoBehaviour {
	
	public Transform target;
	
	void Update () {
		if(target == null)
			return;

		transform.LookAt(target.position);
	}
}
