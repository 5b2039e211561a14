/*
 * Callback classes that the HSP SDK invokes after promotion checks, login, logout, account
 * remapping, ID queries, friend loading, purchases, item delivery and push settings. Most of them
 * wrap the HSPResult in a using block so it is disposed once handled, check IsSuccess, and then
 * pass the outcome to GameData, GameEvent, Session or PopupManager. Several take an Action in
 * their constructor and call it only on success. ReqReMappingCallback keeps state across its own
 * asynchronous steps: it stores the mapping popup it opens so that later results can close it.
 */
namespace HSPCallback {
	using System;
	using System.Collections.Generic;
	using HSPCGP;
	using static HSPCore;
	using UnityEngine;
	using HSPCallback;
	
	public class CallbackCheckPromotion:HSPCheckPromotionCB {

		
		/// <summary>
		/// Returns at once unless debug mode is on; a successful check with an active promotion
		/// shows the landscape banner URL in a notice popup.
		/// </summary>
		public virtual void OnCheckPromotion(HSPPromotionState promotionState, HSPResult result){
			if(!GameData.Instance.bDebug)
				return;

			// The using block disposes the result on both the success path and the failure path.
			using(result){	
				if(result.IsSuccess()){
					
					switch (promotionState) {
						case HSPPromotionState.HSPPromotionStatePromotionNone://프로모션 없음.
							break;
							
						case HSPPromotionState.HSPPromotionStatePromotion:
							HSPPromotionInfo promotionInfo = HSPCGP.GetPromotionInfo();
							string data = promotionInfo.GetPromotionId() +" : "+ promotionInfo.GetTypeCode() +" : "+ promotionInfo.GetEventUrl(false);
							data = promotionInfo.GetButtonUrl(false) +" : "+ promotionInfo.GetBubbleText(false) +" : "+ promotionInfo.GetRewardCode(false) +" : "+ promotionInfo.GetRewardValue(false);
							data = promotionInfo.GetPromotionBannerLandUrl(false) +" : "+ promotionInfo.GetPromotionBannerPortUrl(false) +" : "+ promotionInfo.GetRewardCode(false) +" : "+ promotionInfo.GetEventUrl(false);
							data = promotionInfo.GetPromotionBannerLandUrl(true) +" : "+ promotionInfo.GetPromotionBannerPortUrl(true) +" : "+ promotionInfo.GetRewardCode(true) +" : "+ promotionInfo.GetEventUrl(true);
														
							// The popup's result callback reports which button was pressed through
							// a simple notice.
							PopupManager.GetInstance().AddNoticePopup(promotionInfo.GetPromotionBannerLandUrl(false), (popupResult) => {
								if(popupResult)
									PopupManager.GetInstance().AddSimpleNotice("Click OK", 5);
								else
									PopupManager.GetInstance().AddSimpleNotice("Click cancel", 5);
							});
							// serviceProperties stays null until CallbackAfterLoginListener stores
							// it, so the server-address notice is skipped before that.
							if(GameData.Instance.serviceProperties != null)
								PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.serviceProperties.GetServerAddress(HSPServiceProperties.HSPServerName.HSPServerNameBI), 35);
							break;

						case HSPPromotionState.HSPPromotionStateClosed:
							break;
						case HSPPromotionState.HSPPromotionStateNagle:
							break;
							
						default:
							break;
					}	
				}else{			
					PopupManager.GetInstance().AddSimpleNotice("result FAILED", 3);
				}
			}
		}
	}
	
	public class CallbackQueryId:HSPSocial.HSPQueryIdpIdsCB {
	
		public virtual void onOauthIDsReceive(Dictionary<long, string> oauthIDMap, HSPResult result){
		}
	}
	public class CallbackAfterLoginPauseListener:HSPAfterLoginListener {

		
		public void OnAfterLogin ()
		{
			// Unregisters through GameData before requesting pending item delivery;
			// ItemDeliveryCallback then reports the outcome to GameData.
			GameData.Instance.RemoveAfterLoginListener();
			HSPItemDelivery.RequestItemDelivery(new ItemDeliveryCallback());
		}
	}

	public class CallbackAfterLoginListener:HSPAfterLoginListener {
		
		public void OnAfterLogin ()
		{
			// The login event is raised first, then the service properties are stored for later
			// use such as the promotion check, and then GameData continues its post-login work.
			GameEvent.hspLoginCallback(true);
			GameData.Instance.serviceProperties = HSPCore.GetInstance().GetServiceProperties();
			GameData.Instance.OnAfterHspLogin();
		}
	}
	public class CallbackApplicationPauseLogin : HSPLoginCB {
		
		/// <summary>
		/// A successful login turns auto-login off; a failed one starts GameData's AutoLogin
		/// instead.
		/// </summary>
		public void OnLogin(HSPResult result, bool isPlayable) {
			using(result){
				if(result.IsSuccess()){
					GameData.Instance.SetIsAutoLogin(false);				
				}else{
					GameData.Instance.AutoLogin();
				}
			}
		}
	}

	public class CallbackLogin : HSPLoginCB {

		/// <summary>
		/// On success only the network session is started; the login event with false is raised
		/// here only on failure.
		/// </summary>
		public void OnLogin(HSPResult result, bool isPlayable){
			using(result){
				if(result.IsSuccess()){
					Session.Instance.StartNetwork();
				}else{
					GameEvent.hspLoginCallback(result.IsSuccess());
				}
			}
		}
	}

	public class CallbackToastTerms : HSPAlertViewWithToastTermsCB {
		public void onCheckResult(bool isAgree){
			GameEvent.toastTermsAgreeCallback(isAgree);
		}
	}
	
	public class CallbackLogout:HSPLogoutCB {
	
		/// <summary>
		/// Either constructor writes the login state into GameData immediately, before any logout
		/// has happened.
		/// </summary>
		public CallbackLogout(){
			GameData.Instance.isLogin = false;
			GameData.Instance.type = string.Empty;
		}
		
		public CallbackLogout(bool _isLogin, string _type){
			GameData.Instance.isLogin = _isLogin;
			GameData.Instance.type = _type;	
		}
		
		/// <summary>
		/// The logout event always fires first; on success outside the Entry scene, the saved
		/// LoginType is deleted and a gauge loading screen covers the return to Entry.
		/// </summary>
		public void OnLogout(HSPResult result){
			using(result){
				GameEvent.hspLogoutCallback(result.IsSuccess());				
				
				if(result.IsSuccess()){
					if (Application.loadedLevelName.Equals("Entry") == false)
                    {
                        LoadingDialog.Instance.EndLoad();
                        PlayerPrefs.DeleteKey("LoginType");

                        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0.0f, () =>
                        {
                        });

                        SceneLoader.Instance.LoadDummyScene("Entry");

                    }


				}else{					
				}
			}
		}
	}

	public class HSPUiCallback : HSPUiLauncher.HSPUiEventListener {
		public void OnShow () {

		}
		
		public void OnHide () {

		}
		
		public void OnClose () {

		}
	}

	public class ReqReMappingCallback : HSPReMappingAndMemberNoCB {

		/// <summary>
		/// providerType is set only by the two-argument constructor: Remapping gives FACEBOOK,
		/// Signup gives GOOGLE, and any other type leaves it null.
		/// </summary>
		HSPMappingType type = HSPMappingType.HSPMappingTypeRemapping;
		bool useRemapping;
		string providerType;
		Popup mappingPopup;

		public ReqReMappingCallback(){}

		public ReqReMappingCallback(HSPMappingType _type, bool _useRemapping){
			type = _type;
			useRemapping = _useRemapping;

			switch(type){
			case HSPMappingType.HSPMappingTypeRemapping:
				providerType = "FACEBOOK";
				break;
			case HSPMappingType.HSPMappingTypeSignup:
				providerType = "GOOGLE";
				break;
			}
		}

		
		/// <summary>
		/// Success saves the login type, closes the option popup and restarts login, using an empty
		/// id for guests or the member's queried IdP id otherwise. Result code 1310829 fetches
		/// previous login info for preMemberNo before showing a mapping popup, code 16389 offers to
		/// quit, and any other code shows the login failure popup.
		/// </summary>
		public void OnIdpIDMap(HSPResult result, long preMemberNo) {
			LoadingDialog loadingDialog = LoadingDialog.Instance;
			if (loadingDialog != null) {
				loadingDialog.EndLoad();
			}

			using (result) {

				if (result.IsSuccess()) {
					LoadingDialog.Instance.EndLoad();
					PlayerPrefs.SetString("LoginType", HSPCore.GetInstance().GetLoginType().ToString());

					OptionPopup optionPopup = PopupManager.GetInstance().GetPopup<OptionPopup>();
					
					if(optionPopup != null){
						optionPopup.SetPopup(false);
					}

					if(HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.HSPLoginTypeGuest){
						GameData.Instance.ReloginStart(string.Empty);
					}else{
						List<long> memberNos = new List<long>();
						memberNos.Add(HSPCore.GetInstance().GetMemberNo());
						
						HSPSocial.QueryIdpIds(memberNos, new QueryIdpIdsCallback((Dictionary<long, string> idDictionary)=>{						
							GameData.Instance.ReloginStart(idDictionary[HSPCore.GetInstance().GetMemberNo()]);
						}));
					}

					if (mappingPopup != null) {
						mappingPopup.Close(true);
					}
				} else if (result.GetCode() == 1310829) {
					// When the server reply arrives, this opens the mapping popup from the
					// returned character name and level, then restores GameEvent._PrevLoginInfo as
					// the handler.
					GameEvent.PrevLoginInfo resPrevLoginAction = (msg) => {
						string nickname = msg.UserInfo.Charname;
						string level = msg.UserInfo.Charlevel.ToString();
						string playTime = type.ToString();
						
						mappingPopup = PopupManager.GetInstance().AddMappingPopup(level, nickname, playTime, type, providerType);
						GameEvent.prevLoginInfo = GameEvent._PrevLoginInfo;
					};
					
					// The event is cleared and given this handler before the request is sent, so
					// only this handler receives the reply.
					GameEvent.prevLoginInfo = null;
					GameEvent.prevLoginInfo += resPrevLoginAction;
					
					Session.Instance._.Send(MsgPrevLoginInfoReq.CreateBuilder().SetHspLogin(HspLogin.CreateBuilder().SetMemberNo(preMemberNo.ToString())).Build());
					// If no reply arrives within the 10-second loading wait,
					// GameData.NetworkTimeout(false) runs.
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
						GameData.Instance.NetworkTimeout(false);
					});
				} else if (result.GetCode() == 16389) {
					if (mappingPopup != null) {
						mappingPopup.Close(true);
					}

					// Closing the mapping popup first leaves only the exit prompt; choosing exit
					// quits the application.
					PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("gamecenter_cancel"), GameData.Instance.GetGameText("gamecenter_exit"), GameData.Instance.GetGameText("popup_common_ok"), (isExit) => {

						if (isExit) {
							Application.Quit();
						}
					});

				} else {
					// The mapping popup, if any, is closed only after the user confirms the
					// failure message.
					PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("login_fail_message"), GameData.Instance.GetGameText("popup_common_ok"), () => {
						if (mappingPopup != null) {
							mappingPopup.Close(true);
						}
					}); 
				}
			}
		}
	}

	/// <summary>
	/// The callback is invoked only on success; on failure the sign-in failure popup is shown
	/// instead and the caller's continuation does not run.
	/// </summary>
	public class QueryIdpIdsCallback : HSPSocial.HSPQueryIdpIdsCB {
		Action<Dictionary<long, string>> callback;

		public QueryIdpIdsCallback(Action<Dictionary<long, string>> _callback){
			callback = _callback;
		}

		public void onOauthIDsReceive(Dictionary<long, string> oauthIDMap, HSPResult result){
			
			if(result.IsSuccess()){
				callback(oauthIDMap);
			}else{
				PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("login_fail_message"), GameData.Instance.GetGameText("popup_common_ok"), () => {
				});
			}
		}
	}

	public class LoadFriendCallback : HSPSocial.HSPLoadFriendsCB {
		
		Action<List<SocialFriendProfile>> callback;
		
		public LoadFriendCallback(Action<List<SocialFriendProfile>> _callback){
			callback = _callback;
		}
		
		/// <summary>
		/// On failure nothing happens and the callback is never called.
		/// </summary>
		public void onCompletion(List<SocialFriendProfile> friendList, HSPResult result){
			if(result.IsSuccess()){
				callback(friendList);
			}else{
			}
		}
		
		
	}

	public class PurchaseCallback : HSPPayment.HSPPurchaseCB {

		string productId;
		int count;
		float cost;

		public PurchaseCallback(string _productId, int _count, float _cost){
			productId = _productId;
			count = _count;
			cost = _cost;
		}
		
		public void OnPurchase(HSPResult result){
			// A null result returns without calling either purchase handler on GameData.
			if(result == null){
				return;
			}
			
			if (result.IsSuccess()) {
				// The product id, count and cost captured at construction are passed through
				// unchanged.
				GameData.Instance.PurchaseSuccess(productId, count, cost);
			} else {
				GameData.Instance.PurchaseFailed();
			}
		}
	}

	public class ItemDeliveryCallback : HSPItemDelivery.HSPRequestItemDeliveryCB {
	
		public void OnRequestItemDelivery(HSPResult hspResult, long transactionId, List<HSPItemDelivery.HSPItemInfo> itemInfoList, string receipt){
			// The transaction id and item list go to GameData only on success; a failure calls
			// ItemDeliveryFailed with no details.
			if (hspResult.IsSuccess()) {
				GameData.Instance.ItemDeliverySuccess(transactionId, itemInfoList);
			} else {
				GameData.Instance.ItemDeliveryFailed();
			}
		}
	}
	
	public class HSPSetPushNotificationCallback : HSPMessage.HSPSetPushNotificationCB {
		
		bool toggleOn;
		Action<bool, bool> callback;
		
		public HSPSetPushNotificationCallback(bool _toggleOn, Action<bool, bool> _callback){
			toggleOn =_toggleOn;
			callback = _callback;
		}
		
		/// <summary>
		/// The callback receives the success flag together with the toggle value given at
		/// construction.
		/// </summary>
		public void OnPushNotificationSet(HSPResult result){
			if(callback != null)
				callback(result.IsSuccess(), toggleOn);
		}
	}
	
}
