/*
 * Parents two cars under the car1 and car2 anchors, plays a sound on Start and keeps
 * GameData.effectCount one higher while alive. OnFinished runs the stored callback, then destroys
 * the object.
 */
using UnityEngine;

public class Areaclear : MonoBehaviour {
	public Transform car1;
	public Transform car2;

	System.Action onComplete;

	void Start () {
		GameData.Instance.effectCount++;
		SoundManager.Instance.PlaySfx("se_ui_bossclear", null);
	}

	/// <summary>
	/// Must run before OnFinished, which calls the callback stored here.
	/// </summary>
	public void SetData(GameObject carMain, GameObject carSub, System.Action onComplete) {
		this.onComplete = onComplete;

		carMain.transform.parent = car1;
		carMain.transform.localPosition = Vector3.zero;
		carMain.transform.localRotation = Quaternion.Euler(0, 0, 0);
		
		carSub.transform.parent = car2;
		carSub.transform.localPosition = Vector3.zero;
		carSub.transform.localRotation = Quaternion.Euler(9, 90, 90);
	}

	void OnFinished() {
		onComplete();
		Destroy(gameObject);
	}

	void OnDestroy() {
		GameData.Instance.effectCount--;
	}
}
