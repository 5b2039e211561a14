using UnityEngine;

/// <summary>
/// Has no behaviour of its own; both Unity callbacks are empty.
/// </summary>
public class PartnerPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
