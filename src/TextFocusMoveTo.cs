/*
 * Drives a focus that slides from start to end and pulses a finger or circle. isDown flips on each
 * PlayAnimation, so the scale tween plays forward and then back. When OnScalingFinish and
 * OnMoveToFinish run after their tweens, the cycle is: scale forward, move, scale back, then wait
 * 0.5 s, snap to start and repeat.
 */
using UnityEngine;
using System.Collections;

public class TextFocusMoveTo : MonoBehaviour {
	[SerializeField]
	private TweenPosition position;
	[SerializeField]
	private TweenScale finger;	
	[SerializeField]
	private TweenScale circle;
	private bool isDown = true;
	
	public Vector3 SetPostion(TextTutorialManager.FocusType focusType, Vector3 start, Vector3 end) {
		// Both ends are shifted by (+30, -60) so the pointer sits off the target; start (0, 0, 0)
		// gives from (30, -60, 0).
		position.from = new Vector3(start.x + 30f, start.y - 60f, start.z);
		position.to = new Vector3(end.x + 30f, end.y - 60f, end.z);	
		switch(focusType)
		{
			case TextTutorialManager.FocusType.Finger :
				finger.gameObject.SetActive(true);
				break;
			case TextTutorialManager.FocusType.Circle :
				circle.gameObject.SetActive(true);
				break;
		}
		// The shifted start is returned so the manager can use it as the object's first
		// localPosition.
		return position.from;
	}
	
	public void OnMoveToFinish() {
		PlayAnimation();
	}
	
	public void OnScalingFinish() {
		if (isDown == true) {
			StartCoroutine(PlayAnimationReset());
		} else {
			position.PlayCustom(true);
		}
	}
	
	public void PlayAnimation() {
		if (finger.gameObject.activeSelf == true) {
			finger.PlayCustom(isDown);
		}
		if (circle.gameObject.activeSelf == true) {
			circle.PlayCustom(isDown);
		}
		isDown = !isDown;
	}
	
	public IEnumerator PlayAnimationReset() {
		yield return new WaitForSeconds(0.5f);
		// The focus can be destroyed during the wait, so the coroutine stops instead of moving a
		// missing transform.
		if (position == null || position.transform == null)
			yield break;
		position.transform.localPosition = position.from;
		PlayAnimation();
	}
}
