/*
 * Plays an opening splash: Awake starts the attached clip at 70% of voice volume, and Start waits
 * for it to finish. Start then plays a company-name voice and, after that voice's length plus 0.7
 * seconds, loads the Entry scene asynchronously.
 */
using UnityEngine;
using System.Collections;

public class ToastBI : MonoBehaviour {

	[SerializeField] private UISprite sprite;
	[SerializeField] private AudioSource audio;
	[SerializeField] private UITexture renlatroLogo;

	void Awake () {
		VolumeManager.LoadVolumeInfo();
		if( audio != null )
			audio.volume = VolumeManager.volVoice * 0.7f;

		audio.Play();
		
		renlatroLogo.alpha = 0.0f;
	}
	
	IEnumerator Start(){
		// Waits for the first clip's length plus 0.1 seconds.
		yield return new WaitForSeconds(audio.clip.length + 0.1f);
	
		float len = 1f;
		string voiceSFV = "Sound/StartVoice/vo" + 0 + "_Company_Name";
		// A stored non-zero MainGirl id selects a character voice; a missing key or an id of 0
		// uses the locale clip from PlayCompanyName.
		if(PlayerPrefs.HasKey ("MainGirl")){
			int mainGirlID = PlayerPrefs.GetInt("MainGirl");
			if( mainGirlID != 0 ){

				voiceSFV = "vo" + mainGirlID + "_Company_Name";
				if(SoundManager.Instance != null){
					// len is read at the next yield, so only a length set by the time that yield
					// runs affects the wait.
					SoundManager.Instance.PlayVoiceForce(voiceSFV, (s) => {
						if(s != null){
							len = s.clip.length;
						} else {
							len = PlayCompanyName();
						}
					});
				}
			}else {
				len = PlayCompanyName();
			}

		} else {
			len = PlayCompanyName();
		}
		
		yield return new WaitForSeconds(len + 0.7f);
		StartCoroutine(LoadSceneAsync());
	}
	
	/// <summary>
	/// The clip path includes the locale's voice country code; if the audio source or the clip is
	/// missing, it returns a 1-second wait.
	/// </summary>
	private float PlayCompanyName(){
		string locale = Locale.GetVoiceCountryCode().ToString();
		string voiceST = "Sound/StartVoice/" + locale + "/vo00000_Company_Name";
		AudioClip ac = Resources.Load(voiceST) as AudioClip;
		if(audio && ac){
			audio.clip = ac;
			audio.volume = VolumeManager.volVoice;
			
			audio.Play();
			return ac.length;
		}
		return 1f;
	}
	
	IEnumerator LoadSceneAsync(){
		AsyncOperation loadingAsync = Application.LoadLevelAsync("Entry");
		yield return loadingAsync;
	}
}
