/*
 * Signs in with an id and password. It checks that a password was entered, shows a loading dialog,
 * starts the network and runs SignInProc, which waits for AuthProcessing and then sends a
 * MsgSignInReq. signInSeq works as an attempt counter: every click and every loading timeout
 * increments it, and a waiting SignInProc quits once the value differs from the one it captured.
 */
using UnityEngine;
using System.Collections;
using Google.ProtocolBuffers;

public class SSSignIn : SubScene {

	public UILabel SignInBtnLabel;
	public UIInput UserId;
	public UIInput Password;

	private int signInSeq;

	public override IEnumerator InitSubScene()
	{
		SignInBtnLabel.text = GameData.Instance.GetGameText("entry_button_title_04", "Login");
		yield return null;
	}

	IEnumerator SignInProc(string accountid, string pass)
	{
		// Example: a click makes signInSeq 1 and this captures 1. A timeout then makes it 2, so
		// the loop below exits with yield break. The check only runs while waiting; once
		// AuthProcessing is reached, the request is sent.
		int seq = signInSeq;
		GameData.Instance.DeleteAllNewMarkInfo();

		// Starts the network only from Init; OnClickSignIn has usually already started it.
		if (Session.Instance.curState == Session.SN_State.Init) {
			Session.Instance.StartNetwork();			
		}

		while(Session.Instance.curState!=Session.SN_State.AuthProcessing)
		{
			if (seq != signInSeq)
				yield break;
			yield return null;
		}

		string clientId = Session.Instance.GetClientId();
		Session.Instance._pre.Send(MsgSignInReq.CreateBuilder()
			.SetAccountid(accountid)
			.SetPasswd(pass)
			.SetClientId(clientId)
			.SetDevid(SystemInfo.deviceUniqueIdentifier)
			.Build());
	}

	void OnClickSignIn()
	{
		string userid = UserId.value;
		string pass = Password.value;
		// Only the password is checked here; an empty id still proceeds.
		if (pass == null || 0>=pass.Length)
		{
			PopupManager.GetInstance().AddCommonPopup("error", CommonPopup.ICONTYPE.NONE, "password empty", "OK", string.Empty);
			return;
		}

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate (){
				signInSeq++;
				Session.Instance.Disconnect();
			});

		Session.Instance.StartNetwork();
		signInSeq++;
		StartCoroutine(SignInProc(userid, pass));
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (PopupManager.GetInstance().OnClickBackRemovePopup() == false) {
				OnClickBack();
			}
		}
	}

	/// <summary>
	/// Moves focus to the password when it is empty, and signs in once both fields are filled.
	/// </summary>
	public void OnSubmitUserId()
	{
		if (this.UserId.value.Length != 0 && this.Password.value.Length == 0)
			this.Password.isSelected = true;
		if (0<this.UserId.value.Length && 0<this.Password.value.Length)
			OnClickSignIn();
	}

	public void OnSubmitPassword()
	{
		if (this.UserId.value.Length == 0)
			this.UserId.isSelected = true;
		if (0<this.UserId.value.Length && 0<this.Password.value.Length)
			OnClickSignIn();
	}

	void OnClickBack(){
		UXAudio.OnBack ();
		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.FIRST, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);	
	}
}
