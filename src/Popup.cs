/*
 * Fades and scales a popup in and out, and reports open and close through optional callbacks.
 * Opening with damping turns off the UI event camera until the scale tween finishes. Closing runs
 * once, then removes the popup from PopupManager after the fade-out, or at once without fade.
 */
using UnityEngine;
using System;

public class Popup : MonoBehaviour {
	[HideInInspector]
	public Action<bool, string> callback = null; //callback when done event happened.
	[HideInInspector]
	public Popup targetPopupToRollback = null;
	[HideInInspector]
	public System.Action<Popup> openCallback = null; //callback on open
	[HideInInspector]
	public System.Action<Popup> closeCallback = null; //callback on close
	/// <summary>
	/// Set on the first Close call and never cleared here, so later Close calls do nothing.
	/// </summary>
	public bool isClosing = false;
	[HideInInspector]
	public bool useFade = true; //use fade when open and close
	[HideInInspector]
	public bool useDamping = true;	//use damping effect when open and close

	public GameObject GetGameObject() {
		return gameObject;
	}

	public virtual void Open() {
		if (useFade) {
			UIPanel[] panels = GetComponentsInChildren<UIPanel>();
			foreach(UIPanel panel in panels) {
				panel.alpha = 0;//start point
				TweenAlpha aTween = TweenAlpha.Begin(panel.gameObject, 0.2f, 1);
				aTween.ignoreTimeScale = true;
			}
		}

		if (useDamping) {
			gameObject.transform.localScale = Vector3.zero;//start point
			TweenScale tw = TweenScale.Begin(gameObject, 0.2f, Vector3.one);
			tw.ignoreTimeScale = true;
			tw.onFinished.Clear();
			tw.onFinished.Add(new EventDelegate(FadeInAnimationFinished));
			// Blocks UI input during the scale-in until FadeInAnimationFinished re-enables the
			// camera.
			GlobalVar.EnableUIEventCamera(false);
		}
	}

	public virtual void Close(bool byScript=true) {
		if (isClosing == false) {

            // Disabled first so clicks during the fade-out cannot trigger the popup again.
            Collider[] colliders = GetComponentsInChildren<Collider>();
            for(int i =0;i<colliders.Length;i++)
            {
                colliders[i].enabled = false;
            }

			// False only from OnClickBackButton, so the close sound plays for back-button closes
			// only.
			if (!byScript) {
				UXAudio.OnClose();
			}
			isClosing = true;

			if (useFade) {
				UIPanel[] panels = GetComponentsInChildren<UIPanel>();
				bool isFinished = true;
				foreach(UIPanel panel in panels) {
					TweenAlpha aTween = TweenAlpha.Begin(panel.gameObject, 0.1f, 0);
				
					if (isFinished) {
						isFinished = false;
						aTween.onFinished.Clear();
						aTween.onFinished.Add(new EventDelegate(FadeOutAnimationFinished));
					}
				}
				if (isFinished) {
					FadeOutAnimationFinished();
				}
			}
			else {
				FadeOutAnimationFinished();
			}
		}
	}

	public virtual void OnClickBackButton() {
		Close(false);
	}

	protected virtual void FadeInAnimationFinished() {
		if (openCallback != null) {
			openCallback(this);
		}

		GlobalVar.EnableUIEventCamera(true);
	}

	protected virtual void FadeOutAnimationFinished() {
		if (closeCallback != null) {
			closeCallback(this);
		}

		PopupManager.GetInstance().RemovePopup(this);

		GlobalVar.EnableUIEventCamera(true);
	}
}
