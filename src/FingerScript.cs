/*
 * Places a finger sprite at a fixed local position for each known battle control, or just above a
 * given point otherwise, then scales it with iTween from baseScale to targetScale. The
 * AnimationData callback is stored and run when the tween ends, and pause, resume and stop act on
 * the iTweens of this GameObject.
 */
using UnityEngine;
using System;

public class FingerScript : MonoBehaviour {
	private System.Action onComplete;
	
	public void PlayAnimation(AnimationData animationData, Vector3 pos) {
		// Stored before the tween starts so OnCompleted, which iTween calls by name through
		// "oncomplete", can run it.
		onComplete = animationData.onComplete;
		switch (animationData.positionType)
		{
			case AnimationPositionType.BattleNitro :	
				this.transform.localPosition = new Vector3(-495, -145f, 0);
				break;
			case AnimationPositionType.BattlDriftRight :	
				this.transform.localPosition = new Vector3(562f, -321f, 0);
				break;
			case AnimationPositionType.BattlDriftLeft :	
				this.transform.localPosition = new Vector3(-562, -321f, 0);
				break;
			case AnimationPositionType.BattleAccel :	
				this.transform.localPosition = new Vector3(563, -253f, 0);
				break;
			default :	
				// The default case lifts the finger 22 units above pos, so pos (100, 50, 0)
				// becomes (100, 72, 0).
				this.transform.localPosition = new Vector3(pos.x, pos.y + 22f, pos.z);
				break;
		}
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
