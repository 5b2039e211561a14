/*
 * Forwards each press to a named method on a target object and animates the button with tweens: an
 * alpha tween fades it in or out when it is shown or hidden, and a scale tween pulses it out and
 * back on each press. Two flags stop a new pulse from starting while a fade or an earlier pulse is
 * still running.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour {

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	public GameObject Target;
	public string FunctionName;

	public virtual void OnPress(bool isPressed)
	{
		if(enabled)
		{
			if(Target != null)
			{
				// DontRequireReceiver lets a target without a matching method go unnoticed; the
				// bool is sent on both press and release.
				Target.SendMessage(FunctionName, isPressed, SendMessageOptions.DontRequireReceiver);
			}
			
			if(isPressed)
			{
				ButtonTouchAnimationForward();
			}

		}
	}
	
	public void ButtonEnable()
	{
		if(!gameObject.activeSelf)
		{
			isEnableAnimating = true;

			gameObject.SetActive(true);
			
			TweenAlpha ta = gameObject.GetComponent<TweenAlpha>();
			ta.onFinished.Clear();
			ta.onFinished.Add(new EventDelegate(ButtonEnableAnimationEnd));
			ta.Play(true);
		}
	}
	
	public void ButtonDisable()
	{
		if(gameObject.activeSelf)
		{
			isEnableAnimating = true;

			TweenAlpha ta = gameObject.GetComponent<TweenAlpha>();
			ta.onFinished.Clear();
			ta.onFinished.Add(new EventDelegate(ButtonDisableAnimationEnd));
			ta.Play(false);
		}
	}
	
	private void ButtonEnableAnimationEnd()
	{
		isEnableAnimating = false;
	}
	
	private void ButtonDisableAnimationEnd()
	{
		isEnableAnimating = false;
		// The object is deactivated only after the fade-out finishes, so the fade stays visible.
		gameObject.SetActive(false);
	}
	
	private void ButtonTouchAnimationForward()
	{
		if(!isScaleAnimating && !isEnableAnimating)
		{
			isScaleAnimating = true;
			TweenScale ts = gameObject.GetComponent<TweenScale>();
			ts.onFinished.Clear();
			ts.onFinished.Add(new EventDelegate(ButtonTouchAnimationBackward));
			ts.Play(true);
		}		
	}
	
	private void ButtonTouchAnimationBackward()
	{
		TweenScale ts = gameObject.GetComponent<TweenScale>();
		ts.onFinished.Clear();
		ts.onFinished.Add(new EventDelegate(ButtonTouchAnimationBackwardEnd));
		ts.Play(false);
	}
	
	private void ButtonTouchAnimationBackwardEnd()
	{
		isScaleAnimating = false;
	}
	
	private bool isEnableAnimating = false;
	private bool isScaleAnimating = false;
}
