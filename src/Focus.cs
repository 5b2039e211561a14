/*
 * Pairs a spawned tutorial focus object with its action type so DestroyObject can stop the
 * coroutines on the matching TextFocusScaling or TextFocusMoveTo component before the manager
 * destroys the object.
 */
using UnityEngine;

public class Focus {
	public TextTutorialManager.FocusActionType focusActionType;
	public GameObject focus;
	
	public Focus(TextTutorialManager.FocusActionType _focusActionType, GameObject _focus) {
		focusActionType = _focusActionType;
		focus = _focus;
	}
		
	public void DestroyObject() {
		switch(focusActionType)
		{
			case TextTutorialManager.FocusActionType.Scaling :
				focus.GetComponent<TextFocusScaling>().StopAllCoroutines();
				break;
			case TextTutorialManager.FocusActionType.MoveTo :
				focus.GetComponent<TextFocusMoveTo>().StopAllCoroutines();
				break;
		}
	}
}
