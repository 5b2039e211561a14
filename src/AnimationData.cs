/*
 * Carries the settings for one scale tween (placement, start and end scale, duration, easing, loop
 * mode and optional callback) that FingerScript and FocusScript read in PlayAnimation. By default
 * loopType is "once" and there is no callback.
 */
using System;
using UnityEngine;


public class AnimationData {
	public AnimationPositionType positionType;
	public Vector3 baseScale;
	public Vector3 targetScale;
	public float time;
	public iTween.EaseType easeType;
    public string loopType;
	public Action onComplete;
	
	public AnimationData(AnimationPositionType positionType, Vector3 baseScale, Vector3 targetScale, float time, iTween.EaseType easeType, string loopType = "once", Action onComplete = null)
	{
		this.positionType = positionType;
		this.baseScale = baseScale;
		this.targetScale = targetScale;
		this.time = time;
		this.easeType = easeType;
        this.loopType = loopType;
		this.onComplete = onComplete;
	}
}
