/*
 * Entry sub-scene with join and sign-in buttons. InitSubScene shows both buttons with localized
 * labels. Enter jumps straight to member login when both "AuthString" and "AuthUser" are saved.
 * The click handlers swap in the join or sign-in sub-scene with no transition.
 */
using UnityEngine;
using System.Collections;

public class SSFirst : SubScene
{
	public UIButton joinInBtn;
	public UIButton signInBtn;
	public UILabel joinInBtnLabel;
	public UILabel signInBtnLabel;
	public UILabel stableInfoLabel;
	
	void Awake(){
		// Overwrites the info label with a fixed string each time the object wakes.
		stableInfoLabel.text = "DEV Server!";
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnDestroy()
	{	
	}
	
	public override IEnumerator InitSubScene()
	{
		joinInBtn.gameObject.SetActive(true);
		signInBtn.gameObject.SetActive(true);
		
		signInBtnLabel.text = GameData.Instance.GetGameText("entry_button_title_02", "login");
		joinInBtnLabel.text = GameData.Instance.GetGameText("entry_button_title_03", "new user");

		
		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param=null)
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.ASOP_UI_TITLE_SCENE);

		string AuthString = PlayerPrefs.GetString("AuthString");
		string AuthUser = PlayerPrefs.GetString("AuthUser");
		// GetString returns an empty string for a missing key, so on a first launch the length
		// checks fail and the buttons stay.
		if( null != AuthString && AuthString.Length > 0 && null != AuthUser && AuthUser.Length > 0)
		{
			EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.MEMBERLOGIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
		}

		yield return null;
	}
	
	private void OnClickJoinIn()
	{
		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.JOININ, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
	}
	
	private void OnClickSignIn()
	{
		EntrySceneUIManager.GetInstance().ReplaceSubScene(ENTRY_SUB_SCENES.SIGNIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
	}

	private void OnClickGooglePlayGame()
	{
	
	}
}
