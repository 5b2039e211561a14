/*
 * Account-creation sub scene. It reads id, name and two password fields, and rejects mismatched
 * passwords with a popup. Otherwise it shows a loading dialog, starts the network and runs
 * JoinInProc, which waits until the session reaches AuthProcessing and then sends a MsgJoinInReq.
 * Each field's submit handler moves focus to the next empty field and joins once all four fields
 * are filled. Escape closes the top popup or returns to the FIRST sub scene.
 */
using UnityEngine;
using System.Collections;
using Google.ProtocolBuffers;

public class SSJoinIn : SubScene {

	public UILabel JoinInBtnLabel;
	public UIInput UserId;
	public UIInput Password1;
	public UIInput Password2;
	public UIInput UserName;
	Coroutine joinInCoroutine;



	public override IEnumerator InitSubScene()
	{
		JoinInBtnLabel.text = GameData.Instance.GetGameText("entry_button_title_05", "Join in");
		yield return null;
	}

	public override IEnumerator Enter( SubSceneParameter param = null)
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PLACE_LOGIN);
		yield return null;				
	}

	public override void Exit()
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PLACE_LOGIN);
	}

	/// <summary>
	/// Polls each frame until AuthProcessing. Only pass1 is sent, since pass2 is used only for the
	/// match check in OnClickJoinIn. The device unique identifier is sent with the request.
	/// </summary>
	IEnumerator JoinInProc(string userid, string username, string pass1, string pass2)
	{
		GameData.Instance.DeleteAllNewMarkInfo();
		while(Session.Instance.curState!=Session.SN_State.AuthProcessing)
			yield return null;

		string clientId = Session.Instance.GetClientId();
		Session.Instance._pre.Send(MsgJoinInReq.CreateBuilder()
			.SetAccountid(userid)
			.SetUsername(username)
			.SetPasswd(pass1)
			.SetClientId(clientId)
			.SetDevid(SystemInfo.deviceUniqueIdentifier)
			.Build());
	}

	void OnClickJoinIn()
	{
		string userid = this.UserId.value;
		string username = this.UserName.value;
		string pass1 = this.Password1.value;
		string pass2 = this.Password2.value;
		// Any nonzero CompareTo result counts as a mismatch and stops before the network starts.
		if (0!=pass1.CompareTo(pass2))
		{
			PopupManager.GetInstance().AddCommonPopup("error", CommonPopup.ICONTYPE.NONE, "password mismatch", "OK", string.Empty);
			return;
		}
		// If the dialog's 10-second limit runs out, this callback disconnects the session.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate (){
			Session.Instance.Disconnect();
		});
		Session.Instance.StartNetwork();
		// Stops a still-waiting earlier attempt, so repeated submits send only one request.
		if (joinInCoroutine != null)
			StopCoroutine(joinInCoroutine);
		joinInCoroutine = StartCoroutine(JoinInProc(userid, username, pass1, pass2));
	}

	public void OnSubmitUserId()
	{
		if (this.UserId.value.Length != 0 && this.Password1.value.Length == 0)
			this.Password1.isSelected = true;
		if (0<this.UserId.value.Length && 0<this.Password1.value.Length && 0<this.Password2.value.Length && 0<this.UserName.value.Length)
			OnClickJoinIn();
	}

	public void OnSubmitPassword1()
	{
		if (this.Password2.value.Length == 0)
			this.Password2.isSelected = true;
		if (0<this.UserId.value.Length && 0<this.Password1.value.Length && 0<this.Password2.value.Length && 0<this.UserName.value.Length)
			OnClickJoinIn();
	}

	public void OnSubmitPassword2()
	{
		if (this.UserName.value.Length == 0)
			this.UserName.isSelected = true;
		if (0<this.UserId.value.Length && 0<this.Password1.value.Length && 0<this.Password2.value.Length && 0<this.UserName.value.Length)
			OnClickJoinIn();
	}

	public void OnSubmitNickname()
	{
		if (0<this.UserId.value.Length && 0<this.Password1.value.Length && 0<this.Password2.value.Length && 0<this.UserName.value.Length)
			OnClickJoinIn();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape leaves the scene only when OnClickBackRemovePopup returns false.
			if (PopupManager.GetInstance ().OnClickBackRemovePopup () == false) {
				OnClickBack ();				
			}
		}
	}

	void OnClickBack(){
		UXAudio.OnBack ();
		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.FIRST, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);	
	}
}
