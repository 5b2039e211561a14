/*
 * Follows the same flow as FingerScript for a focus highlight. It picks a fixed local position per
 * battle control, including BattleGreen, or uses pos unchanged, sets baseScale, then scales to
 * targetScale with iTween. iTween calls OnCompleted by name when the tween finishes, which runs
 * the stored callback if there is one.
 */
using UnityEngine;
using System;

public class FocusScript : MonoBehaviour {
	private System.Action onComplete;
	
	public void PlayAnimation(AnimationData animationData, Vector3 pos) {
		onComplete = animationData.onComplete;
		switch (animationData.positionType) 
		{
			case AnimationPositionType.BattleNitro :	
				this.transform.localPosition = new Vector3(-548.6945f, -59.88647f, 0);
				break;
			case AnimationPositionType.BattlDriftRight :	
				this.transform.localPosition = new Vector3(500, -232f, 0);
				break;
			case AnimationPositionType.BattlDriftLeft :	
				this.transform.localPosition = new Vector3(-500, -232f, 0);
				break;
			case AnimationPositionType.BattleAccel :	
				this.transform.localPosition = new Vector3(506, -196f, 0);
				break;
			case AnimationPositionType.BattleGreen :	
				this.transform.localPosition = new Vector3(468, 243, 0);
				break;
			default :	
				// Unlike the finger, no vertical offset is added, so the focus sits exactly on
				// pos.
				this.transform.localPosition = pos;
				break;
		}
		// Resetting to baseScale first makes every play start from the same size, even after a
		// tween was stopped mid-way.
		this.transform.localScale = animationData.baseScale;
		iTween.ScaleTo(this.gameObject,
			iTween.Hash("scale", animationData.targetScale,
				"time", animationData.time,
				"oncomplete", "OnCompleted", 
                "loopType", animationData.loopType,
				"easeType", animationData.easeType
				));
	}
	
	public void PauseAnimation() {
		iTween.Pause(this.gameObject);
	}
	
	public void ResumeAnimation() {
		iTween.Resume(this.gameObject);
	}
	
	public void StopAnimation() {
		iTween.Stop(this.gameObject);		
	}
	
	private void OnCompleted() {
		if (onComplete != null)	{			
			onComplete();
		}
	}
}
