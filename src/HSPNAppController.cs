/*
 * Switches HSP login providers by logging out and then logging in again through a chain of
 * callback objects. ProcessLogoutin stores the logout and login types on the HSPNAppController
 * singleton, marks the state as LOGOUT and starts LogoutCallback; its OnLogout creates a
 * LoginCallback for the stored login type, and a successful login queries the member's IdP id and
 * starts GameData's new login process. SimpleLoginoutProcess runs the same logout-then-login chain
 * with the Simple callbacks, which on success only save the login type through
 * GameData.SetLoginPrefs. The after-login and after-logout listeners set curState back to NONE or
 * to LOGIN.
 */
using UnityEngine;
using System.Collections;
using static HSPCore;
using HSPConst;
using System.Collections.Generic;
using HSPCallback;

public class HSPNAppController : MonoBehaviour {

	#region INSTANCE
	/// <summary>
	/// Assigned in Awake; before that GetInstance returns null, and the callbacks below read their
	/// types from it.
	/// </summary>
	static HSPNAppController instance = null;		
	public static HSPNAppController GetInstance()
	{
		return instance;
	}

	LogoutCallback logoutCallback;
	SimpleLogoutCallback simplelogoutCallback;

	HSPLoginCB callBacklogin;
	HSPLogoutCB callBacklogout;

	void Awake() 
	{ 
		instance = this;
	} 

	#endregion

	public Transition_Loginout curState;
	public enum Transition_Loginout{
		NONE,
		LOGIN,
		LOGOUT
	}

	public string loginType;
	public string logoutType;

	/// <summary>
	/// The callback objects exist only after Start runs, so ProcessLogoutin and
	/// SimpleLoginoutProcess need Start to have run first.
	/// </summary>
	void Start(){
		curState = Transition_Loginout.NONE;
		logoutCallback = new LogoutCallback("");
		simplelogoutCallback = new SimpleLogoutCallback("");
	}

	/// <summary>
	/// The types are stored before the logout call because LogoutCallback and LoginCallback read
	/// them back from this instance; the coroutine yields once and does not wait for the logout to
	/// finish.
	/// </summary>
	public IEnumerator ProcessLogoutin(string _logoutType, string _loginType){
		logoutType = _logoutType;
		loginType = _loginType;

		curState = Transition_Loginout.LOGOUT;
		logoutCallback.Logout(logoutType);

		yield return null;
	}

	public IEnumerator SimpleLoginoutProcess(string logoutType, string loginType)
	{
		simplelogoutCallback.Logout(logoutType, loginType);
		yield return null;
	}

	/// <summary>
	/// Keeps yielding as long as curState equals the given state, and ends once a listener changes
	/// it.
	/// </summary>
	IEnumerator TransitionWaiter(Transition_Loginout state){
		while(curState == state){
			yield return null;
		}
	}

	/// <summary>
	/// "GUEST" maps to Guest and "GOOGLE" to Google; any other string, including "FACEBOOK" or an
	/// empty one, maps to Facebook.
	/// </summary>
	public HSPOAuthProviderType GetOAuth(string type){
		HSPOAuthProviderType oauth = HSPOAuthProviderType.HSPOAuthProviderTypeNone;
		if(type != "GUEST"){
			oauth = type == "GOOGLE" ? HSPOAuthProviderType.HSPOAuthProviderTypeGoogle : HSPOAuthProviderType.HSPOAuthProviderTypeFacebook;
		}else{
			oauth = HSPOAuthProviderType.HSPOAuthProviderTypeGuest;
		}
		
		return oauth;
	}




}


public class AfterLoginListenerCallback : HSPAfterLoginListener {
	public void OnAfterLogin(){
		HSPNAppController.GetInstance().curState = HSPNAppController.Transition_Loginout.NONE;
	}
}

public class AfterLogoutListenerCallback : HSPAfterLogoutListener {
	public void OnAfterLogout(){
		HSPNAppController.GetInstance().curState = HSPNAppController.Transition_Loginout.LOGIN;
	}
}




public class LoginCallback : HSPLoginCB {

	string loginType;

	public LoginCallback(string _loginType){
		loginType = _loginType;
	}

	/// <summary>
	/// A type string other than the three handled ones starts no login, so OnLogin is never called.
	/// </summary>
	public void Login(string _loginType){
		loginType = _loginType;
		switch(loginType){
			case "GOOGLE":
				HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeGoogle, this, null);
				break;
				
			case "FACEBOOK":
				HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeFacebook, this, null);
				break;
				
			case "GUEST":
				HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeGuest, this, null);
				break;
		}
	}

	public void OnLogin(HSPResult result, bool isPlayable){
		using(result){
			if(result.IsSuccess()){
				List<long> memberNos = new List<long>();
				memberNos.Add(HSPCore.GetInstance().GetMemberNo());



				// The member number is read again inside the lambda to index the map returned for
				// that member.
				HSPSocial.QueryIdpIds(memberNos, new QueryIdpIdsCallback((Dictionary<long, string> idDictionary)=>{
					GameData.Instance.NewAppLoginStart(idDictionary[HSPCore.GetInstance().GetMemberNo()]);
					GameData.Instance.RunNewLoginProcess();
				}));

			}else if(loginType != HSPNAppController.GetInstance().logoutType){
				// Retries once with the logged-out provider; if that login fails too, it stops.
				Login(HSPNAppController.GetInstance().logoutType);
			}
		}
	}

}

public class LogoutCallback : HSPLogoutCB {

	string logoutType;

	public LogoutCallback(string _logoutType){
		logoutType = _logoutType;
	}

	/// <summary>
	/// The type is stored, then HSP is asked to log out; the result arrives in OnLogout.
	/// </summary>
	public void Logout(string _type){
		logoutType = _type;
		HSPCore.GetInstance().Logout(this);
	}
	
	public void OnLogout(HSPResult result) {
		using(result){
			// The login uses the controller's loginType, not this object's logoutType; if logout
			// fails, GameData's new login process runs without a new login.
			if(result.IsSuccess()){
					LoginCallback loginCallback = new LoginCallback(HSPNAppController.GetInstance().loginType);
					loginCallback.Login(HSPNAppController.GetInstance().loginType);
			}else{
				GameData.Instance.RunNewLoginProcess();
			}
		}
	}
}

public class SimpleLoginCallback : HSPLoginCB {
	
	string loginType;
	
	public SimpleLoginCallback(string _loginType){
		loginType = _loginType;
	}
	
	public void Login(string _loginType){
		loginType = _loginType;
		switch(loginType){
		case "GOOGLE":
			HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeGoogle, this, null);
			break;
			
		case "FACEBOOK":
			HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeFacebook, this, null);
			break;
			
		case "GUEST":
			HSPCore.GetInstance().Login(HSPOAuthProviderType.HSPOAuthProviderTypeGuest, this, null);
			break;
		}
	}
	
	/// <summary>
	/// Only a successful login saves the login type; a failure leaves the preferences unchanged.
	/// </summary>
	public void OnLogin(HSPResult result, bool isPlayable){
		using(result){
			if(result.IsSuccess()){
				GameData.Instance.SetLoginPrefs(loginType);
			}else{
			}
		}
	}
	
}

public class SimpleLogoutCallback : HSPLogoutCB {
	
	string logoutType;
	string loginType;

	public SimpleLogoutCallback(string _logoutType){
		logoutType = _logoutType;
	}
	
	/// <summary>
	/// loginType is stored before Logout because OnLogout builds the next login from it.
	/// </summary>
	public void Logout(string _logouttype, string _loginType){
		loginType = _loginType;
		logoutType = _logouttype;
		HSPCore.GetInstance().Logout(this);
	}
	
	public void OnLogout(HSPResult result) {
		using(result){
			if(result.IsSuccess()){
				SimpleLoginCallback loginCallback = new SimpleLoginCallback(loginType);
				loginCallback.Login(loginType);
			}else{
			}
		}
	}
}
