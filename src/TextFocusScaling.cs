/*
 * Sets up a focus that moves from start toward an offset end while fading, then pulses whichever
 * marker SetPostion turned on. PlayAnimation starts the position and alpha tweens, and
 * OnMoveToFinish plays the scale tween of each active marker.
 */
using UnityEngine;

public class TextFocusScaling : MonoBehaviour {
	[SerializeField]
	private TweenPosition position;
	[SerializeField]
	private TweenAlpha alpha;
	[SerializeField]
	private TweenScale finger;	
	[SerializeField]
	private TweenScale fingerFlip;	
	[SerializeField]
	private TweenScale circle;
		
	public Vector3 SetPostion(TextTutorialManager.FocusType focusType, Vector3 start, Vector3 end) {
		position.from = start;
		switch(focusType)
		{
			case TextTutorialManager.FocusType.Finger :
				finger.gameObject.SetActive(true);
				position.to = new Vector3(end.x + 30f, end.y - 60f, end.z);			
				break;
			case TextTutorialManager.FocusType.FingerFlip :
				fingerFlip.gameObject.SetActive(true);
				// FingerFlip mirrors the vertical offset: end (100, 200, 0) gives to (130, 260,
				// 0), where Finger would give (130, 140, 0).
				position.to = new Vector3(end.x + 30f, end.y + 60f, end.z);			
				break;
			case TextTutorialManager.FocusType.Circle :
				circle.gameObject.SetActive(true);
				// Circle leaves position.to as it was, either the prefab's value or the one from
				// an earlier call.
				break;
		}
		return position.from;
	}
	
	public void OnMoveToFinish() {
		if (finger.gameObject.activeSelf == true) {
			finger.PlayCustom(true);
		}
		if (fingerFlip.gameObject.activeSelf == true) {
			fingerFlip.PlayCustom(true);
		}
		if (circle.gameObject.activeSelf == true) {
			circle.PlayCustom(true);
		}
		
	}
	
	public void PlayAnimation() {
		position.PlayCustom(true);
		alpha.PlayCustom(true);
	}
}
