/*
 * Passes an animation event's string to the assigned UIEffect, if any.
 */
using UnityEngine;

public class UIAnimationCallback : MonoBehaviour {

	[SerializeField] private UIEffect uiEffect;

	public void AnimationCallback(string eventType) {
		
		if(uiEffect != null) {
			uiEffect.OnAnimationEvent(eventType);
		}
	}
}
