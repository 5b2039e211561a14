/*
 * Treats its UIButtonToggle children as a one-of-many choice. Start turns all off, then turns on
 * turnOnToggleOnStart or, if unset, the first child found. When a child turns on, OnToggle
 * switches every child by index and sends functionName to target with the toggle as argument.
 */
using UnityEngine;

public class UIButtonToggleGroup : MonoBehaviour {

	public GameObject			target;
	public string				functionName;

	public UIButtonToggle		turnOnToggleOnStart; 

	// Use this for initialization
	void Start () {

		// Without a true argument, toggles under inactive objects are skipped.
		UIButtonToggle[] toggleButtonArray = GetComponentsInChildren<UIButtonToggle>();
		
		// 모든 버튼 비활성화
		foreach(UIButtonToggle uiButtonToggle in toggleButtonArray) {
			uiButtonToggle.Toggle(false);
		}

		if(turnOnToggleOnStart == null && toggleButtonArray.Length > 0) {
			turnOnToggleOnStart = toggleButtonArray[0];
		}

		if(turnOnToggleOnStart != null) {
			turnOnToggleOnStart.Toggle(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnToggle(UIButtonToggle _toggle) {
		SetToggleOn(_toggle.index);

		if(target != null && (!string.IsNullOrEmpty(functionName))) {
			target.SendMessage (functionName, _toggle, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetToggleOn(int index) {
		UIButtonToggle[] toggleButtonArray = GetComponentsInChildren<UIButtonToggle>();
		
		// 모든 버튼 비활성화
		foreach(UIButtonToggle uiButtonToggle in toggleButtonArray) {
			uiButtonToggle.Toggle(index == uiButtonToggle.index);
		}
	}
}
