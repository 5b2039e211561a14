/*
 * Destroys its own GameObject once lifeTime seconds have passed after Start.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public float lifeTime;
	
	void Start () {
		Invoke("KillMe", lifeTime);
	}
	
	void KillMe () {
		Destroy(gameObject);
	}
}
