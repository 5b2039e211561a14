/*
 * Turns two mouse releases within 0.3 seconds into an OnDoubleClick message to this object's
 * components.
 */
using UnityEngine;

public class DoubleClick : MonoBehaviour {
	
	float doubleClickStart = 0;
	
	void OnMouseUp() {
		if ((Time.time - doubleClickStart) < 0.3f) {
			onDoubleClick();
			// With -1 stored, the next release is always at least one second later in this check,
			// so a third quick release starts a new pair.
			doubleClickStart = -1;
		}
		else {
			doubleClickStart = Time.time; 
		}
	}
	
	void onDoubleClick() {
		SendMessage("OnDoubleClick");
	}
}
