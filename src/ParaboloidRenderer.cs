using UnityEngine;

public class ParaboloidRenderer : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Reapplied every frame so the dish keeps facing up whatever its parent does.
		this.transform.rotation = Quaternion.Euler (new Vector3 (270, 0, 0));
	}
}
