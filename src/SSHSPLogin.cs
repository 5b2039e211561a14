/*
 * Runs the start-up login screen. Start subscribes to the terms-agreement and login-result events,
 * starts the SDK, plays an intro voice, waits for it, asks about push notifications once, then
 * calls TouchLogin. TouchLogin checks the network and starts PlayGameStart, which plays a second
 * voice and then calls StartLogin. StartLogin either shows the terms view or registers the
 * after-login listener and calls HSPLogin with a chosen login type. HSPLoginCallback either moves
 * on to the update-check sub scene or opens an error popup that can retry. systemPopupType records
 * which popup is open, so Update knows what Escape should do.
 */
using UnityEngine;
using System.Collections;
using Google.ProtocolBuffers;
using System.Collections.Generic;

public class SSHSPLogin : SubScene {

	[SerializeField]
	private GameObject button;

	/// <summary>
	/// StartLogin and StartLoginUpdate set this and nothing resets it, so once set TouchLogin does
	/// nothing more for the life of this instance.
	/// </summary>
	private bool isStartLogin = false;
	float len = 0;
	/// <summary>
	/// Reset after the intro voice in Start and advanced by frame time in Update.
	/// </summary>
	float timeAcc = 0f;
	[SerializeField]
	GameObject touchToStart;

	bool skipTapToStart = true;

	[SerializeField]
	UILabel fbiLabel;

	/// <summary>
	/// Set while the network error popup is open, so repeated TouchLogin calls do not stack popups.
	/// The popup's retry handler clears it.
	/// </summary>
	bool isDisconnentPopup = false;

	/// <summary>
	/// The same instance is added before each login and removed in HSPLoginCallback on success, so
	/// the add and remove calls must pass this one object.
	/// </summary>
	HSPCallback.CallbackAfterLoginListener	afterLoginListene = new HSPCallback.CallbackAfterLoginListener();

	public AudioSource audioDriftGrils;

	/// <summary>
	/// Names the system popup currently shown; Update reads it to decide what Escape does.
	/// </summary>
	enum SystemPopupType{
		None,
		Network_Error_Type,
		HSP_Error_Type,
		Back_Button_Type,
		GoogleLogin_Error_Type
	};

	private bool isSystemPopup = false;
	private SystemPopupType systemPopupType;

	/// <summary>
	/// Awake runs before Start, so the AudioSource exists when PlayDriftGirls runs. With volVoice
	/// 1.0 it starts at 0.7, but the default clips later raise it to the full volVoice.
	/// </summary>
	void Awake()
	{
		VolumeManager.LoadVolumeInfo();
		audioDriftGrils = gameObject.AddComponent(typeof (AudioSource)) as AudioSource;
		audioDriftGrils.volume = VolumeManager.volVoice * 0.7f;
	}

	IEnumerator Start () {
		// Both handlers are removed in OnDestroy, so GameEvent stops calling into this destroyed
		// scene.
		GameEvent.toastTermsAgreeCallback += ToastTermsAgreeCallback;
		GameEvent.hspLoginCallback += HSPLoginCallback;

		if (HSPCore.CreateInstance () == false)
		{
			button.SetActive(true);
		}
		else
		{

		}

		fbiLabel.text = GameData.Instance.GetGameText ("intro_fbi_warning");

		GameData.Instance.InitializeSdk();
		GameData.Instance.StartSdk();
		
		// Waits for the returned length, which is 2 seconds when no clip could be played.
		len = PlayDriftGirls ();
		yield return new WaitForSeconds(len);
		timeAcc = 0f;
		// The question is only asked when no "Push" key exists. Either answer stores that key, so
		// later launches skip it. The loop below polls every frame until the popup callback sets
		// bGotPush, so TouchLogin waits for the player's answer.
		bool bGotPush = true;
		if(PlayerPrefs.HasKey("Push") == false)
		{
			bGotPush = false;
			PopupManager.GetInstance().AddBasisPopup(GameData.Instance.GetGameText("pushpopup_title"),CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("pushpopup_context"), GameData.Instance.GetGameText("pushpopup_ok"), GameData.Instance.GetGameText("pushpopup_cancel"), delegate(bool ret) {
				PlayerPrefs.SetString("Push","Push");
				if(ret == true)
				{
					

				}
				else
				{

					// Only declining writes "PushFlag" and calls SetPushNotification with false;
					// accepting stores nothing else.
					PlayerPrefs.SetString("PushFlag","fasle");
					HSPMessage.SetPushNotification(ret, (HSPMessage.HSPSetPushNotificationCB) new HSPCallback.HSPSetPushNotificationCallback(ret, delegate(bool isSuccess, bool toggle) {
					}));

				}
				bGotPush = true;
			},50000);


		}
		while( bGotPush == false ) {
			yield return null;
		}
		TouchLogin();

		yield return null;
	}

	/// <summary>
	/// Marks Back_Button_Type while the quit confirmation is open. OK quits the application, and
	/// cancel returns to None.
	/// </summary>
	void OnExitPopup()
	{
		UXAudio.OnPopupOpen();
		systemPopupType = SystemPopupType.Back_Button_Type;
		popup = PopupManager.GetInstance ().AddBasisPopup (GameData.Instance.GetGameText ("exit_popup_title"), CommonPopup.ICONTYPE.NONE, 
			GameData.Instance.GetGameText ("exit_popup_context"),
			GameData.Instance.GetGameText ("popup_common_ok"), GameData.Instance.GetGameText ("popup_common_cancel"),
			(ret)=>
			{
				systemPopupType = SystemPopupType.None;
				if( ret ) {
					Application.Quit();
				}
			}, 50000);
	}

	Popup popup;
	/// <summary>
	/// On Escape any tracked popup is closed first. With no popup it opens the exit prompt, an
	/// error type rebuilds its error popup, and Back_Button_Type only resets to None, so a second
	/// Escape dismisses the exit prompt.
	/// </summary>
	void Update(){
		if( Input.GetKeyDown(KeyCode.Escape) ) {
			if(popup != null) {
				popup.Close();
			}
			switch (systemPopupType) {
			case SystemPopupType.None:
				OnExitPopup ();
				break;
			case SystemPopupType.HSP_Error_Type:
				HSPErrorPopup ();
				break;
			case SystemPopupType.Network_Error_Type:
				NetworkDisconnectErrorPopup ();
				break;
			case SystemPopupType.Back_Button_Type:
				systemPopupType = SystemPopupType.None;
				break;
			case SystemPopupType.GoogleLogin_Error_Type:
				HSPErrorPopup ();
				break;
			}
		}

		// The flag is cleared before StartLogin, so each time it is raised, login starts once.
		if( GameData.Instance.isLogin ) {
			GameData.Instance.isLogin = false;

			StartLogin();
			
		}
		timeAcc += Time.deltaTime;
	}

	/// <summary>
	/// With no network it shows the disconnect popup at most once and returns without setting
	/// isStartLogin, so the popup's retry can call this again.
	/// </summary>
	void TouchLogin(){
		if( isStartLogin == false ) {

			// check network
			if( GameData.Instance != null && GameData.Instance.CheckNetworkConnection() == GameData.NETWORK_STATE.NONE ) {

				if( isDisconnentPopup == false ) {
					isDisconnentPopup = true;

					NetworkDisconnectErrorPopup();
				}
				return;
			}
			touchToStart.SetActive(false);
			StartLoginUpdate();
		}
	}

	/// <summary>
	/// Retry clears the state and calls TouchLogin again; the other choice quits.
	/// </summary>
	void NetworkDisconnectErrorPopup(){
		systemPopupType = SystemPopupType.Network_Error_Type;
		popup = GameData.Instance.NetworkDisconnectError (delegate {
			systemPopupType = SystemPopupType.None;
			isDisconnentPopup = false;

			TouchLogin ();
		}, delegate {
			systemPopupType = SystemPopupType.None;
			Application.Quit ();
		}, true);
	}

	/// <summary>
	/// A player with no stored "ToastTermsAgree" and country code "KR" sees the terms view first;
	/// the login then happens in ToastTermsAgreeCallback. Otherwise the login type is chosen in
	/// this order: GameData's type if it is not empty, then the saved "LoginType", then "GOOGLE".
	/// </summary>
	void StartLogin(){
		isStartLogin = true;
		touchToStart.SetActive(false);

		string cntrycode = HSPUtil.GetCountryCode ();
		if( PlayerPrefs.HasKey ("ToastTermsAgree") == false && cntrycode != null && cntrycode == "KR" ) {
			HSPCallback.CallbackToastTerms hspCallbackToastTerms = new HSPCallback.CallbackToastTerms ();
			HSPUtil.AlertViewWithToastTerms ((HSPUtil.HSPAlertViewWithToastTermsCB) hspCallbackToastTerms);
		}
		else {
			HSPCore.GetInstance().AddAfterLoginListener((HSPCore.HSPAfterLoginListener) afterLoginListene);

			if( GameData.Instance.type != string.Empty ) {
				GameData.Instance.HSPLogin (GameData.Instance.type);
			}
			else if( PlayerPrefs.HasKey ("LoginType") ) {
				GameData.Instance.HSPLogin (PlayerPrefs.GetString ("LoginType"));
			}
			else {
				GameData.Instance.HSPLogin ("GOOGLE");
			}
		}
	}

	void StartLoginUpdate(){
		isStartLogin = true;

		// The wait of 0 means login starts 0.3 seconds plus the clip length later.
		StartCoroutine ("PlayGameStart",0);
	}


	/// <summary>
	/// Loads the default start clip for the voice language from Resources and returns its length,
	/// or 2 seconds if it cannot be played.
	/// </summary>
	float PlayDefaultGameStart()
	{
		string strLang = Locale.GetVoiceCountryCode ().ToString ();
		
		string strPath = "Sound/StartVoice/" + strLang + "/vo00000_Game_Start";
		AudioClip AudioClips = Resources.Load (strPath) as AudioClip;
		
		if (audio && AudioClips) {
			audioDriftGrils.clip = AudioClips;
			audioDriftGrils.volume = VolumeManager.volVoice;
			audioDriftGrils.Play ();
			
			return audioDriftGrils.clip.length;
		}
		return 2.0f;
	}

	/// <summary>
	/// When "MainGirl" is stored and is not Default, that girl's clip plays through SoundManager;
	/// for example, ID 3 gives "vo3_Game_Start". Its callback sets len to the clip length, or falls
	/// back to the default clip. If SoundManager.Instance is null, nothing plays and len stays 2.
	/// After the wait StartLogin runs, and 0.1 seconds later the start sound plays.
	/// </summary>
	IEnumerator PlayGameStart(float wait){


		yield return new WaitForSeconds(wait + 0.3f);

		float len = 2f;
		string voiceSFV = "vo00000_Game_Start";

		if( PlayerPrefs.HasKey ("MainGirl") ) {
			
			int mainGirlID = PlayerPrefs.GetInt("MainGirl");
			
			if(mainGirlID != (int)eGIRLS_TYPE.Default )
			{
				
				voiceSFV = "vo" + mainGirlID + "_Game_Start";
				if( SoundManager.Instance != null ) {
					SoundManager.Instance.PlayVoiceForce(voiceSFV, (s) => {
						if( s != null ) {							
							len = s.clip.length;							
						} else {
							len = PlayDefaultGameStart();
						}
					});
				}
				
			}
			else
			{
				len = PlayDefaultGameStart();
			}
			
		}
		else
		{
			len = PlayDefaultGameStart();
		}
		

		yield return new WaitForSeconds(len);
		StartLogin();

		yield return new WaitForSeconds(0.1f);
		UXAudio.OnStartSound ();
	}
	/// <summary>
	/// Loads the clip, sets volume and plays it.
	/// </summary>
	float PlayDefaultDriftGirls()
	{
		string strLang = Locale.GetVoiceCountryCode ().ToString ();
		
		string strPath = "Sound/StartVoice/" + strLang + "/vo00000_Drift_Girls";
		AudioClip AudioClips = Resources.Load (strPath) as AudioClip;
		
		if (audioDriftGrils && AudioClips) {
			audioDriftGrils.clip = AudioClips;
			audioDriftGrils.volume = VolumeManager.volVoice;			
			audioDriftGrils.Play ();
			return AudioClips.length;
		}
		return 2.0f;
	}

	/// <summary>
	/// Uses the same choice as PlayGameStart for the "_Drift_Girls" clip, but returns the length
	/// for Start to wait on instead of waiting itself.
	/// </summary>
	float PlayDriftGirls(){
		
		float len = 2f;
		string voiceSFV = "vo00000_Drift_Girls";
		
		if( PlayerPrefs.HasKey ("MainGirl") ) {
			
			int mainGirlID = PlayerPrefs.GetInt("MainGirl");
			
			if(mainGirlID != (int)eGIRLS_TYPE.Default )
			{
				
				voiceSFV = "vo" + mainGirlID + "_Drift_Girls";
				if( SoundManager.Instance != null ) {
					SoundManager.Instance.PlayVoiceForce(voiceSFV, (s) => {
						if( s != null ) {							
							len = s.clip.length;							
						} else {
							len = PlayDefaultDriftGirls();
						}
					});
				}
				
			}
			else
			{
				len = PlayDefaultDriftGirls();
			}
		}
		else
		{
			len = PlayDefaultDriftGirls();
		}
		
		return len;
	}

	/// <summary>
	/// On refusal the terms view is shown again and login does not go ahead. Only agreement stores
	/// "ToastTermsAgree", which makes StartLogin skip the terms on later launches. After agreement,
	/// the listener and login-type choice are the same as in StartLogin.
	/// </summary>
	public void ToastTermsAgreeCallback( bool isAgree ) {
		if( isAgree ) {
			PlayerPrefs.SetString("ToastTermsAgree", "Agree");
		}
		else {
			HSPCallback.CallbackToastTerms hspCallbackToastTerms = new HSPCallback.CallbackToastTerms ();
			HSPUtil.AlertViewWithToastTerms ((HSPUtil.HSPAlertViewWithToastTermsCB) hspCallbackToastTerms);
			return;
		}
		
		HSPCore.GetInstance().AddAfterLoginListener((HSPCore.HSPAfterLoginListener) afterLoginListene);
		
		if( GameData.Instance.type != string.Empty ) {
			GameData.Instance.HSPLogin (GameData.Instance.type);
		}
		else if( PlayerPrefs.HasKey ("LoginType") ) {
			GameData.Instance.HSPLogin (PlayerPrefs.GetString ("LoginType"));
		}
		else {
			GameData.Instance.HSPLogin ("GOOGLE");
		}
	}

	/// <summary>
	/// On success it removes the listener and runs conversion tracking only when no "LoginType" was
	/// saved yet, meaning the first successful login. It then saves the current login type, queries
	/// IDP ids for this member, and moves to the CHECK_UPDATE sub scene. On failure it opens
	/// HSPErrorPopup.
	/// </summary>
	public void HSPLoginCallback( bool isSuccess )
	{
		if( isSuccess ) {
			HSPCore.GetInstance().RemoveAfterLoginListener((HSPCore.HSPAfterLoginListener) afterLoginListene);
			long memberNo = HSPCore.GetInstance().GetMemberNo();
			string gameId = HSPCore.GetInstance().GetGameID();
			string gameVer = HSPCore.GetInstance().GetGameVersion();

			if( !PlayerPrefs.HasKey ("LoginType") ) {
				try{
					ConversionTracker.Instance.Registration();
					ConversionTracker.Instance.Install();
				}
				catch (UnityException ex) {
					Toast.LogNCrash.LogNCrash.SendError(ex.ToString());
				}
			}
			PlayerPrefs.SetString("LoginType", HSPCore.GetInstance().GetLoginType().ToString());

			List<long> memberNoList = new List<long>();
			memberNoList.Add(HSPCore.GetInstance().GetMemberNo());
			HSPCallback.CallbackQueryId callbackQueryId = new HSPCallback.CallbackQueryId ();
			HSPSocial.QueryIdpIds(memberNoList, (HSPSocial.HSPQueryIdpIdsCB) callbackQueryId);

			EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.CHECK_UPDATE, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);

			OptionPopup optPopup = PopupManager.GetInstance().GetPopup<OptionPopup>();

			if( optPopup != null ) {
				optPopup.SetPopup(false);
			}

			GameData.Instance.InitializeAnalytics("YOUR_ANALYTICS_KEY_1", "YOUR_ANALYTICS_KEY_2");

			PerftestManager.J ("YOUR_PERFTEST_APP_KEY", memberNo.ToString (), gameId, gameVer);
		}			
		else {
			HSPErrorPopup();
		}
	}

	/// <summary>
	/// If no login type was ever chosen or saved, it offers Google or guest login. Otherwise it
	/// offers a retry, using the same type order as StartLogin, or quit. The callbacks reset
	/// systemPopupType to None, while Escape reopens the same popup.
	/// </summary>
	void HSPErrorPopup(){
		if( !PlayerPrefs.HasKey ("LoginType") && GameData.Instance.type == string.Empty ) {
			systemPopupType = SystemPopupType.GoogleLogin_Error_Type;
			popup = PopupManager.GetInstance ().AddBasisPopup (string.Empty, CommonPopup.ICONTYPE.NONE, 
				GameData.Instance.GetGameText ("popup_google_auto_login"),
				GameData.Instance.GetGameText ("popup_google_auto_login_google"), 
				GameData.Instance.GetGameText ("popup_google_auto_login_guest"),
				(reLogin)=>
				{
					systemPopupType = SystemPopupType.None;
					if( reLogin ) {		
						GameData.Instance.HSPLogin ("GOOGLE");
				}
				else {
					GameData.Instance.HSPLogin ("GUEST");
					}
				});
		}
		else {
			systemPopupType = SystemPopupType.HSP_Error_Type;
			popup = PopupManager.GetInstance ().AddBasisPopup (string.Empty, CommonPopup.ICONTYPE.NONE, 
				GameData.Instance.GetGameText ("hsp_login_failed"),
				GameData.Instance.GetGameText ("hsp_login_failed_relogin"), 
				GameData.Instance.GetGameText ("hsp_login_failed_exit"),
				(useRemapping)=>
				{
					systemPopupType = SystemPopupType.None;
					if (useRemapping) {
						if (GameData.Instance.type != string.Empty) {
							GameData.Instance.HSPLogin (GameData.Instance.type);
						} else if (PlayerPrefs.HasKey ("LoginType")) {
							GameData.Instance.HSPLogin (PlayerPrefs.GetString ("LoginType"));
						} else {
							GameData.Instance.HSPLogin ("GOOGLE");
						}
					} else {
						Application.Quit ();
					}
				});
			}		
	}

	public void OnClickChangLogin(){		
		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.MEMBERLOGIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE );
	}

	/// <summary>
	/// Removes the two handlers added in Start.
	/// </summary>
	void OnDestroy(){
		GameEvent.toastTermsAgreeCallback -= ToastTermsAgreeCallback;
		GameEvent.hspLoginCallback -= HSPLoginCallback;
	}

	public void TabToStartlButton(){
		TouchLogin ();
	}
}
