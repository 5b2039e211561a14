/*
 * Startup setup: loads volume settings, keeps the screen awake, initializes the locale, records
 * the screen size once and caps the frame rate at 30.
 */
using UnityEngine;

public class Intro : MonoBehaviour {

	string m_PublicKey_Base64 = "YOUR_PUBLIC_KEY_BASE64";

	void Awake () {
		VolumeManager.LoadVolumeInfo();
	}

	void Start () {
		Screen.sleepTimeout = -1;
		Locale.Initialize();


		if( GameInfo.screenData == null )
			GameInfo.SetScreenSize( Screen.width, Screen.height );
		
		Application.targetFrameRate = 30;
	}
}
