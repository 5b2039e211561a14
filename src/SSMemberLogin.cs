/*
 * Login sub scene for a saved account. On entry it labels the login button with the stored
 * "AuthUser" and shows both buttons. Logging in, by button or by releasing Space while no input
 * has focus, shows a loading dialog, starts the network and runs AuthProc. AuthProc waits for
 * AuthProcessing, then sends the stored auth string and user in a MsgAuthReq. Logout empties both
 * stored values and returns to FIRST.
 */
using UnityEngine;
using System.Collections;
using Google.ProtocolBuffers;

public class SSMemberLogin : SubScene {

	public UIButton	loginBtn;
	public UIButton	logoutBtn;

	public UILabel loginBtnLabel;
	public UILabel logoutBtnLabel;

	public UILabel stableInfoLabel;

	public AudioSource audio;
	Coroutine authCoroutine;

	void Awake()
	{
		// Buttons stay hidden until Enter has set their labels.
		loginBtn.gameObject.SetActive(false);
		logoutBtn.gameObject.SetActive(false);

		stableInfoLabel.text = "DEV Server!";
	}

	void OnDestroy()
	{

	}

	public override IEnumerator InitSubScene()
	{
		yield return null;
	}

	public override IEnumerator Enter( SubSceneParameter param = null)
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PLACE_LOGIN);

		string AuthUser = PlayerPrefs.GetString("AuthUser");

		loginBtnLabel.text = AuthUser + " " + GameData.Instance.GetGameText("entry_button_title_04", "Login");
		logoutBtnLabel.text = GameData.Instance.GetGameText("entry_button_title_01", "Logout");

		loginBtn.gameObject.SetActive(true);
		logoutBtn.gameObject.SetActive(true);
		yield return null;
	}

	IEnumerator AuthProc()
	{
		while(Session.Instance.curState != Session.SN_State.AuthProcessing)
			yield return null;

		string AuthString = PlayerPrefs.GetString("AuthString");
		string AuthUser = PlayerPrefs.GetString("AuthUser");

		Session.Instance._pre.Send(MsgAuthReq.CreateBuilder()
			.SetAuthString(AuthString)
			.SetAccountid(AuthUser)
			.Build());
	}

	void Update()
	{
		// Releasing Space counts only when no input field has focus, so typing a space does not
		// start a login.
		if( UICamera.inputHasFocus == false )
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
			}

			if (Input.GetKeyUp(KeyCode.Space))
			{
				OnClickMemberLogin();
			}
		}
	}

	void OnClickHSPLogin()
	{

	}

	void OnClickHSPLogout()
	{
	}

	void OnClickMemberLogout()
	{
		PlayerPrefs.SetString("AuthString", string.Empty);
		PlayerPrefs.SetString("AuthUser", string.Empty);

		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.FIRST, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
	}

	void OnClickMemberLogin()
	{
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate (){
				Session.Instance.Disconnect();
			});

		Session.Instance.StartNetwork();
		// A previous waiting AuthProc is stopped so only one MsgAuthReq is sent.
		if (authCoroutine != null)
			StopCoroutine(authCoroutine);
		authCoroutine = StartCoroutine(AuthProc());
	}
}
