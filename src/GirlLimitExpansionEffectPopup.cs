/*
 * Plays the full-screen limit-expansion effect and reveals the girl's figure in step with events
 * the effect raises. SetPopup builds the figure in a coroutine, hidden, black and shrunk. Open
 * starts the effect and turns on the upper UI camera. The effect events then show the background,
 * grow the figure to 0.6 scale and fade it from black to white. The popup closes when the effect
 * finishes or maxLifeTime seconds after Open, whichever comes first, and Close deletes the effect
 * and turns the camera off again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GirlLimitExpansionEffectPopup : Popup 
{
	[SerializeField]
	private UITexture backgroundTexture;

	private UIGirl uiGirl;
	private UIEffect uiEffect;
	private float effectStartTime;
	/// <summary>
	/// Update closes the popup this many seconds after Open, even if the effect's finish callback
	/// never fires.
	/// </summary>
	private float maxLifeTime = 5f;

	public void SetPopup(int girlID)
	{
		StartCoroutine(ISetPopup(girlID));
	}

	private IEnumerator ISetPopup(int girlID)
	{
		useFade = false;
		useDamping = false;

		// Invisible until the first effect event sets alpha to 1.
		backgroundTexture.alpha = 0f;
		yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, 
		                                                                        GameData.Instance.GetMyGirlInfo(girlID), 
		                                                                        null, 
		                                                                        transform, 
		                                                                        false, 
		                                                                        false, 
		                                                                        delegate(UIGirl _uiGirl) 
		{
			uiGirl = _uiGirl;
            if(uiGirl)
            {
                uiGirl.SetDepth(GetComponent<UIPanel>().depth + 100);
                uiGirl.SetColor(Color.black);
                // Near-zero scale and the deactivation below keep the figure hidden until the
                // second event tweens it up.
                uiGirl.girlLayer.gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
                uiGirl.SetDressByGirlInfo(null, false);
                uiGirl.SetAccessaryByGirlInfo(null, false);
                uiGirl.gameObject.SetActive(false);
            }
		}));

		SoundManager.Instance.PlaySfx("se_ui_transcend");
	}

	public override void Open()
	{
		base.Open();

		GameObject upperUICamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
		if(upperUICamera != null)
			upperUICamera.SetActive(true);
		
		uiEffect = UIEffect.ShowEffect(UIEffect.EFFECT_TYPE.GIRL_EXPANSION);
		uiEffect.onEventCallback = delegate(string eventType)
		{
			if(eventType.Equals("GirlTranscendEffect1"))
			{
				backgroundTexture.alpha = 1f;
			}
			else if(eventType.Equals("GirlTranscendEffect2"))
			{
				if(uiGirl != null)
				{
					uiGirl.gameObject.SetActive(true);
					StartCoroutine(uiGirl.PlayTweenScale(uiGirl.girlLayer.gameObject.transform.localScale, new Vector3(0.6f, 0.6f, 1f), 0.1f));
				}
			}
			else if(eventType.Equals("GirlTranscendEffect3"))
			{
				StartCoroutine(uiGirl.PlayTweenColor(Color.black, Color.white, 0.3f));
			}
		};

		uiEffect.onFinishCallback = delegate(UIEffect ef)
		{
			Close();
		};
		
		// Starts the countdown that Update compares with maxLifeTime.
		effectStartTime = Time.time;
	}
	
	public override void Close(bool byScript = true)
	{
		if(uiEffect != null)
		{
			uiEffect.DeleteEffect();
			uiEffect = null;
		}
		
		GameObject upperUICamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
		if(upperUICamera != null)
			upperUICamera.SetActive(false);
		
		base.Close(byScript);
	}

	public override void OnClickBackButton ()
	{
		Close();
	}
	
	private void Update()
	{
		if(Time.time - effectStartTime >= maxLifeTime)
			Close();
	}
}
