/*
 * Drives the options popup. SetPopup fills every control from the user's server flags,
 * VolumeManager, the login type and Locale. It runs again on each user-data change between Open
 * and Close. Text and voice language picks are held in textCC and voiceCC and are applied only by
 * OnClickOk, which may end the session so the new locale takes effect. Option toggles, coupons and
 * the reset command go out as protobuf requests through the session, each behind a loading dialog
 * with a ten-second timeout, and the coupon answer comes back through OnUseCouponAns.
 */
using UnityEngine;
using System.Text;
using System;
using Google.ProtocolBuffers;

public class OptionPopup : Popup {
	[SerializeField] private UILabel nickNameLabel;
	[SerializeField] private UILabel memberNumberLabel;
	[SerializeField] private GameObject logOutButton;
	[SerializeField] private GameObject changeNickButton;
	
	[SerializeField] private UISlider musicSlider;
	[SerializeField] private UISlider soundSlider;
	[SerializeField] private UISlider voiceSlider;
	[SerializeField] private UISlider raceVoiceSlider;

	[SerializeField] private GameObject facebookButton;
	[SerializeField] private UISprite facebookBGSprite;
	[SerializeField] private UILabel facebookStateLabel;

	[SerializeField] private GameObject googleButton;
	[SerializeField] private UISprite googleBGSprite;
	[SerializeField] private UILabel googleStateLabel;

	[SerializeField] private GameObject gameCenterButton;
	[SerializeField] private UISprite gameCenterBGSprite;
	[SerializeField] private UILabel gameCenterStateLabel;

	[SerializeField] private UISprite flagSprite;
	[SerializeField] private UILabel languageLabel;
	[SerializeField] private Collider languageButtonCollider;
	[SerializeField] private UISprite languageButtonSprite;

	[SerializeField] private UISprite voiceFlagSprite;
	[SerializeField] private UILabel voiceLanguageLabel;
	[SerializeField] private Collider voiceLanguageButtonCollider;
	[SerializeField] private UISprite voiceLanguageButtonSprite;

	[SerializeField] private GameObject pushOnObject;
	[SerializeField] private GameObject pushOffObject;

	[SerializeField] private GameObject heroinOnObject;
	[SerializeField] private GameObject heroinOffObject;

	[SerializeField] private GameObject couponObject;
	[SerializeField] private GameObject logoutObject;

	[SerializeField] private UILabel versionLabel;
	[SerializeField] private GameObject updateButton;
	[SerializeField] private GameObject resetButton;

	[SerializeField] private GameObject couponWindow;
	[SerializeField] private UIInput textField;

	[SerializeField] private GameObject languageWindow;
	[SerializeField] private GameObject voiceWindow;
	/// <summary>
	/// Pending text and voice language choices. SetPopup seeds them from Locale at its end, the
	/// language windows change them, and they are compared with Locale to pick the OK label and to
	/// decide in OnClickOk what to apply.
	/// </summary>
	private CountryCode textCC;
	private CountryCode voiceCC;

	[SerializeField] private GameObject battleButtonPlacementWindow;
	[SerializeField] private UILabel currentBattleButtonPlacementLabel;
	[SerializeField] private UISprite battleButtonPlacementSprite;
	[SerializeField] private GameObject battleButtonPlacementPreview;

	[SerializeField] private UILabel changeButtonLabel;
	[SerializeField] private UILabel okButtonLabel;

	/// <summary>
	/// Both arrays are indexed by the integer value of a CountryCode, so entry n in each must
	/// belong to the same code. The language loops in SetPopup walk codes 4 down to 0, so each
	/// array needs these five entries.
	/// </summary>
	private string[] ccFlagName = new string[] { "flag_South Korea", "flag_United States", "flag_China", "flag_Japan", "flag_Taiwan" };
	private string[] ccName = new string[] { "Language_KR", "Language_EN", "Language_CN", "Language_JP", "Language_TW" }; 

	/// <summary>
	/// SetPopup(true) sets this before Start runs. Start hides the coupon window only while it is
	/// false, so a popup opened straight into coupon entry keeps the window showing.
	/// </summary>
	private bool isCoupon = false;

	private HSPCore.HSPOAuthProviderType providerType = HSPCore.HSPOAuthProviderType.AUTH_CLIENT_TYPE_GAMECENTER;

	public OptionPopup()
	{
	}

	void Start () {
		if (!isCoupon)
		{
			couponWindow.SetActive(false);
		}
		// The label key is built from the enum's integer, so a placement whose value is 2 reads
		// battle_button_placement_2.
		currentBattleButtonPlacementLabel.text = GameData.Instance.GetGameText("battle_button_placement_" + (int)BattleHelper.GetBattleButtonPlacement());
	}

	/// <summary>
	/// Can run many times, because OnUserdataChange calls it again. Each step therefore sets state
	/// outright instead of toggling it. Passing true also opens the coupon window at the end.
	/// </summary>
	public void SetPopup(bool _isCoupon = false) 
	{
		gameCenterButton.SetActive(false);

		nickNameLabel.text = GameData.Instance.user.UserInfo.Charname;
		memberNumberLabel.text = HSPCore.GetInstance().GetMemberNo().ToString();
		// Nickname change is offered only while bit 0x2 of Completion is clear.
		if ((GameData.Instance.user.UserInfo.Completion & 0x2) == 0)
		{
			changeNickButton.SetActive(true);
		}
		else
			changeNickButton.SetActive(false);

		musicSlider.value = VolumeManager.volMusic;
		soundSlider.value = VolumeManager.volEffect;
		voiceSlider.value = VolumeManager.volVoice;
		raceVoiceSlider.value = VolumeManager.volRaceVoice;

		// All three account buttons are first drawn as unlinked, then only the one matching the
		// current login type is redrawn as linked. Game Center is never marked linked here, and
		// its button stays hidden.
		SetFacebookConnect(false);
		SetGoogleConnect(false);
		SetGameCenterConnect(false);

		switch (HSPCore.GetInstance().GetLoginType())
		{
			case HSPCore.HSPLoginType.TYPE_FACEBOOK:	SetFacebookConnect(true); break;
			case HSPCore.HSPLoginType.TYPE_GOOGLE: 		SetGoogleConnect(true); break;
		}

		// The flags and labels show the applied Locale rather than textCC or voiceCC; those two
		// are reset to match at the end of this method.
		flagSprite.spriteName = ccFlagName[(int)Locale.GetCountryCode()];
		languageLabel.text = GameData.Instance.GetGameText(ccName[(int)Locale.GetCountryCode()]);
		languageButtonSprite.flip = UIBasicSprite.Flip.Nothing;

		voiceFlagSprite.spriteName = ccFlagName[(int)Locale.GetVoiceCountryCode()];
		voiceLanguageLabel.text = GameData.Instance.GetGameText(ccName[(int)Locale.GetVoiceCountryCode()]);
		voiceLanguageButtonSprite.flip = UIBasicSprite.Flip.Nothing;

		// Push follows bit 0x2 and the heroin toggle follows bit 0x1 of OptionFlag. SetPushToggle
		// may replace the push argument with a saved PushFlag preference.
		SetPushToggle((GameData.Instance.user.UserInfo.OptionFlag & 0x0002) != 0);
		SetHeroinToggle((GameData.Instance.user.UserInfo.OptionFlag & 0x0001) != 0);

		couponObject.SetActive((GameData.Instance.user.UserInfo.SystemOpenFlag & 0x100) != 0);

		versionLabel.text = "Client Ver " + GameData.GetVersionString();
		updateButton.SetActive((GameData.Instance.user.UserInfo.OptionFlag & 0x04) != 0);

		resetButton.SetActive((GameData.Instance.user.UserInfo.OptionFlag & 0x10) != 0);


		// When SystemOpenFlag bit 0x800 is set, both language buttons stop taking clicks, while
		// their labels still show the current choice.
		if ((GameData.Instance.user.UserInfo.SystemOpenFlag & 0x800) != 0)
		{
			languageButtonCollider.enabled = false;
			voiceLanguageButtonCollider.enabled = false;
		}

		// Stacks the text-language buttons from the bottom up. A text_ constant above 0 lists the
		// language, and above 1 also makes it selectable; a listed but unselectable button is
		// greyed and its collider disabled. Each counted slot raises y by 57 from -99, so with
		// every language listed the code 4 button sits at -99 and code 0 at 129.
		int index = 0;
		for(int i = 4; i >= 0; --i)
		{
			string s = ((CountryCode)i).ToString();
			bool textAudio = GameData.Instance.GetVConstNumber("text_" + s) > 1;
			bool hasLanguage = GameData.Instance.GetVConstNumber("text_" + s) > 0;
			// If the named button is not found, neither branch runs and index still advances, so a
			// missing button leaves an empty slot.
			Transform child = languageWindow.transform.Find("Container").Find("LanguageBtn_" + s);
			if (child)
			{
				if (hasLanguage) {
					child.transform.localPosition = new Vector3(-165f, (float)(-99 + 57 * index), 0f);
					Utility.GetComponentInChildrenIncludeInactive<Collider>(child.gameObject).enabled = textAudio;
					Utility.GetComponentInChildrenIncludeInactive<UILabel>(child.gameObject).color = textAudio ? Color.white : new Color(0.3f, 0.3f, 0.3f);
					// Each slot after the first turns on a separator counted down from BarH4: the
					// second slot uses BarH4, the third BarH3.
					if (index > 0){
						Transform barH = languageWindow.transform.Find("Container").Find("BarH" + (5 - index).ToString() + "Sprite");
						if (barH){
							barH.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					child.gameObject.SetActive(false);
					continue;
				}
			}
			++index;
		}
		// The background is 58 high per counted slot, so three listed languages give 174.
		Transform backgoundSpriteTransform = languageWindow.transform.Find("Container").Find("BackgroundSprite");
		if (backgoundSpriteTransform) {
			backgoundSpriteTransform.GetComponent<UISprite>().height = index * 58;
		}

		// Same layout for the voice window, driven by the voc_ constants.
		index = 0;
		for(int i = 4; i >= 0; --i)
		{
			string s = ((CountryCode)i).ToString();
			bool voiceAudio = GameData.Instance.GetVConstNumber("voc_" + s) > 1;
			bool hasLanguage = GameData.Instance.GetVConstNumber("voc_" + s) > 0;
			Transform child = voiceWindow.transform.Find("Container").Find("LanguageBtn_" + s);
			if (child)
			{
				if (hasLanguage) {
					child.transform.localPosition = new Vector3(-165f, (float)(-99 + 57 * index), 0f);
					Utility.GetComponentInChildrenIncludeInactive<Collider>(child.gameObject).enabled = voiceAudio;
					Utility.GetComponentInChildrenIncludeInactive<UILabel>(child.gameObject).color = voiceAudio ? Color.white : new Color(0.3f, 0.3f, 0.3f);
					if (index > 0 && hasLanguage){
						Transform barH = voiceWindow.transform.Find("Container").Find("BarH" + (5 - index).ToString() + "Sprite");
						if (barH){
							barH.gameObject.SetActive(true);
						}
					}
				}
				else
				{
					// An unlisted voice language also hides the separator numbered index + 1,
					// counting upward; the text loop never hides separators.
					child.gameObject.SetActive(false);
					
					Transform barH = voiceWindow.transform.Find("Container").Find("BarH" + (index + 1).ToString() + "Sprite");
					if (barH){
						barH.gameObject.SetActive(false);
					}
					continue;
				}
			}
			++index;
		}
		backgoundSpriteTransform = voiceWindow.transform.Find("Container").Find("BackgroundSprite");
		if (backgoundSpriteTransform) {
			backgoundSpriteTransform.GetComponent<UISprite>().height = index * 58;
		}

		// Discards any unapplied pick, so a data refresh while the popup is open resets both
		// language choices to Locale.
		textCC = Locale.GetCountryCode();
		voiceCC = Locale.GetVoiceCountryCode();

		// isCoupon is only ever set to true here; a later SetPopup() from a data change leaves it
		// unchanged.
		if (_isCoupon) {
			isCoupon = _isCoupon;
			OnClickCoupon ();
		}
	}

	/// <summary>
	/// The subscription here is removed in Close, so SetPopup reruns on data changes only while the
	/// popup is open. An Open without a matching Close leaves the handler attached to the GameEvent
	/// singleton.
	/// </summary>
	public override void Open()
	{
		base.Open();
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
	}

	public override void Close(bool byScript = true)
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		base.Close(byScript);
	}

	private void OnUserdataChange()
	{
		SetPopup();
	}

	/// <summary>
	/// Gate against overlapping push updates: while it is false, SetPushToggle returns at once.
	/// </summary>
	private bool isFinishPushToggle = true;
	private void SetPushToggle(bool toggleOn)
	{
		// The PlayerPrefs branch below sets this flag back to true right away; the platform path
		// reopens the gate from its callback.
		if (isFinishPushToggle)
			isFinishPushToggle = false;
		else
			return;

		// A saved PushFlag string overrides toggleOn. Only the exact text "true" turns bit 0x2 on,
		// anything else clears it, and the merged flag is drawn straight away.
		if (PlayerPrefs.HasKey("PushFlag"))
		{
			long optionFlag = GameData.Instance.user.UserInfo.OptionFlag;

			if (PlayerPrefs.GetString("PushFlag").Equals("true"))
				optionFlag |= 0x0002;
			else
				optionFlag &= ~0x0002;

			bool pushOn = (optionFlag & 0x0002) != 0;
			pushOnObject.SetActive(pushOn);
			pushOffObject.SetActive(!pushOn);
			isFinishPushToggle = true;

			// The server already holds this choice, so the key is done with, as after the answer.
			if (optionFlag == GameData.Instance.user.UserInfo.OptionFlag)
			{
				PlayerPrefs.DeleteKey("PushFlag");
				return;
			}

			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);

			// The request carries only the new OptionFlag. The timed loading dialog calls
			// NetworkTimeout if ten seconds pass without an answer.
			UserInfo changeUserInfo = UserInfo.CreateBuilder().SetOptionFlag(optionFlag).Build();
			Session.Instance._.Send(MsgSetOptionReq.CreateBuilder().SetUserInfo(changeUserInfo).Build());
			
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false);});
		}
		else
		{
			// Without a saved preference, the platform push setting is changed and the switch is
			// drawn at once. The gate reopens and the loading dialog ends only when the callback
			// fires, whatever isSuccess reports.
			HSPMessage.SetPushNotification(toggleOn,
			                               new HSPCallback.HSPSetPushNotificationCallback(toggleOn, ((bool isSuccess, bool toggle) => {
				isFinishPushToggle = true;
				LoadingDialog.Instance.EndLoad();
			})));
			
			pushOnObject.SetActive(toggleOn);
			pushOffObject.SetActive(!toggleOn);
		}
	}

	/// <summary>
	/// Redraws the push switch without touching the gate, the preference or any server state.
	/// </summary>
	public void SetPushButton(bool toggleOn)
	{
		pushOnObject.SetActive(toggleOn);
		pushOffObject.SetActive(!toggleOn);
	}

	private void SetHeroinToggle(bool toggleOn)
	{
		heroinOnObject.SetActive(toggleOn);
		heroinOffObject.SetActive(!toggleOn);
	}

	/// <summary>
	/// Both getters report what the switches show. SetPopup took those values from OptionFlag, and
	/// SetPushToggle may have replaced the push value.
	/// </summary>
	private bool GetPushToggle()
	{
		return pushOnObject.activeSelf;
	}

	private bool GetHeroinToggle()
	{
		return heroinOnObject.activeSelf;
	}

	/// <summary>
	/// Linked state is shown by swapping in the _btnon sprite and the connected label; the Google
	/// and Game Center methods below follow the same pattern.
	/// </summary>
	private void SetFacebookConnect(bool connect)
	{
		if (connect)
		{
			facebookBGSprite.spriteName = "facebook_btnon";
			facebookStateLabel.text = GameData.Instance.GetGameText("account_connected");
		}
		else
		{
			facebookBGSprite.spriteName = "facebook_btn";
			facebookStateLabel.text = GameData.Instance.GetGameText("try_account_connect");
		}
	}
	
	private void SetGoogleConnect(bool connect)
	{
		if (connect)
		{
			googleBGSprite.spriteName = "google_btnon";
			googleStateLabel.text = GameData.Instance.GetGameText("account_connected");
		}
		else
		{
			googleBGSprite.spriteName = "google_btn";
			googleStateLabel.text = GameData.Instance.GetGameText("try_account_connect");
		}
	}

	private void SetGameCenterConnect(bool connect)
	{
		if (connect)
		{
			gameCenterBGSprite.spriteName = "gamecenter_btnon";
			gameCenterStateLabel.text = GameData.Instance.GetGameText("account_connected");
		}
		else
		{
			gameCenterBGSprite.spriteName = "gamecenter_btn";
			gameCenterStateLabel.text = GameData.Instance.GetGameText("try_account_connect");
		}
	}

	/// <summary>
	/// Applies the pending picks. A changed voice goes through the voice download popup: on success
	/// the session is disconnected, marked Exit and the popup closed. On refusal, voiceCC is rolled
	/// back to Locale's voice through OnClickVoiceLanguage, which also redraws the button, and the
	/// popup stays open.
	/// </summary>
	void OnClickOk() {
		bool voiceSetting = Locale.GetVoiceCountryCode() != voiceCC;

		if (voiceSetting) {
			PopupManager.GetInstance().AddChangeVoicePopup((isDownloadOK) => {
				if (isDownloadOK) {
					Session.Instance.Disconnect();
					Session.Instance.curState = Session.SN_State.Exit;
					Close(false);
				}
				else {
					OnClickVoiceLanguage(Locale.GetVoiceCountryCode());
				}
			}, textCC, voiceCC);
		}
		else {
			// With no voice change, both codes are handed to Locale. Only a reported change ends
			// the session, and the popup closes either way.
			bool changed = Locale.SetBothCountryCode(textCC, voiceCC);
			if (changed) {
				Session.Instance.Disconnect();
				Session.Instance.curState = Session.SN_State.Exit;
			}
			Close(false);
		}
	}

	/// <summary>
	/// The confirm text embeds the login type's enum name, and only the left button starts the
	/// logout.
	/// </summary>
	public void OnClickLogOut() {
		PopupManager.GetInstance().AddTwoButtonCommonMPopup(
			TwoButtonCommonPopup.TITLE_TYPE.ICON,
			string.Empty,
			string.Format(GameData.Instance.GetGameText("notice_popup_savedata_clear"), HSPCore.GetInstance().GetLoginType().ToString()),
			GameData.Instance.GetGameText("notice_popup_savedata_logout"), 
			GameData.Instance.GetGameText("popup_common_cancel"),
			(leftBtn) => {
				if (leftBtn) {
					LogOutStart();
				}
			});
	}

	/// <summary>
	/// Clears the session's authUser, then leaves the rest of the logout to HSPCore and
	/// CallbackLogout.
	/// </summary>
	public void LogOutStart()
	{
		Session.Instance.authUser = null;

		UXAudio.OnTouchSelect();
		HSPCore.GetInstance().Logout(new HSPCallback.CallbackLogout());
	}

	/// <summary>
	/// Music is the one volume pushed to a live player: the BGMMain under the
	/// InstanceOf_SingletonAudio object is told to reapply it. If either object is absent, only the
	/// stored value changes. The other three sliders only store their values in VolumeManager.
	/// </summary>
	public void OnChangeMusicVolume()
	{
		VolumeManager.volMusic = musicSlider.value;

		GameObject singleton = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != singleton)
		{
			BGMMain component = singleton.GetComponentInChildren<BGMMain>();
			if (null != component)
			{
				component.ChangeMusicVolume();
			}
		}
	}
	public void OnChangeSoundVolume()
	{
		VolumeManager.volEffect = soundSlider.value;
	}
	public void OnChangeVoiceVolume()
	{
		VolumeManager.volVoice = voiceSlider.value;
	}
	public void OnChangeRaceVoiceVolume()
	{
		VolumeManager.volRaceVoice = raceVoiceSlider.value;
	}

    #region System Option Function

	/// <summary>
	/// Does nothing when already signed in with Facebook. From a Google login the user must confirm
	/// the switch first; from any other login the mapping request goes out directly. Either path
	/// then shows a network loading dialog.
	/// </summary>
	private void OnClickFacebook()
	{
		UXAudio.OnTouchSelect();

		if (HSPCore.GetInstance().GetLoginType() != HSPCore.HSPLoginType.TYPE_FACEBOOK)
		{
			if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.TYPE_GOOGLE) {
				PopupManager.GetInstance().AddTwoButtonCommonMPopup(
					TwoButtonCommonPopup.TITLE_TYPE.TEXT,
					GameData.Instance.GetGameText("log_in"),
					GameData.Instance.GetGameText("login_google_to_facebook"),
					GameData.Instance.GetGameText("popup_common_ok"),
					GameData.Instance.GetGameText("popup_common_cancel"), 
					(leftBtn) => {
						if (leftBtn) {
							HSPCore.GetInstance().RequestMappingToAccount(
								HSPCore.HSPMappingType.MAPPING_TYPE_FACEBOOK,
								false,
								new HSPCallback.ReqReMappingCallback(HSPCore.HSPMappingType.MAPPING_TYPE_FACEBOOK, true));
							LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
						}
					});
				return;
			}

			HSPCore.GetInstance().RequestMappingToAccount(
				HSPCore.HSPMappingType.MAPPING_TYPE_FACEBOOK,
				false,
				new HSPCallback.ReqReMappingCallback(HSPCore.HSPMappingType.MAPPING_TYPE_FACEBOOK, true));
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
		}
	}

	/// <summary>
	/// Google counterpart of OnClickFacebook, with the confirm step only when coming from a
	/// Facebook login.
	/// </summary>
	private void OnClickGoogle()
	{
		UXAudio.OnTouchSelect();

		if (HSPCore.GetInstance().GetLoginType() != HSPCore.HSPLoginType.TYPE_GOOGLE)
		{
			if (HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.TYPE_FACEBOOK) {
				PopupManager.GetInstance().AddTwoButtonCommonMPopup(
					TwoButtonCommonPopup.TITLE_TYPE.TEXT,
					GameData.Instance.GetGameText("log_in"),
					GameData.Instance.GetGameText("login_facebook_to_google"),
					GameData.Instance.GetGameText("popup_common_ok"),
					GameData.Instance.GetGameText("popup_common_cancel"), 
					(leftBtn) => {
						if (leftBtn) {
							HSPCore.GetInstance().RequestMappingToAccount(
								HSPCore.HSPMappingType.MAPPING_TYPE_GOOGLE,
								false,
								new HSPCallback.ReqReMappingCallback(HSPCore.HSPMappingType.MAPPING_TYPE_GOOGLE, true));
							LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
						}
					});
			} else {
				HSPCore.GetInstance().RequestMappingToAccount(
					HSPCore.HSPMappingType.MAPPING_TYPE_GOOGLE,
					false,
					new HSPCallback.ReqReMappingCallback(HSPCore.HSPMappingType.MAPPING_TYPE_GOOGLE, true));
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
			}
		}
	}

	/// <summary>
	/// Only plays the touch sound; SetPopup keeps the Game Center button hidden.
	/// </summary>
	private void OnClickGameCenter()
	{
		UXAudio.OnTouchSelect();
	}
	#endregion

	#region Language Function

	private void OnClickLanguage()
	{
		languageWindow.SetActive(true);
		languageButtonSprite.flip = UIBasicSprite.Flip.Horizontally;
	}
	private void OnClickLanguageKr()
	{
		OnChangeLanguage(CountryCode.KR);
	}
	
	private void OnClickLanguageEn()
	{
		OnChangeLanguage(CountryCode.EN);
	}

	private void OnClickLanguageJp()
	{
		OnChangeLanguage(CountryCode.JP);
	}

	private void OnClickLanguageCn()
	{
		OnChangeLanguage(CountryCode.CN);
	}

	private void OnClickLanguageTw()
	{
		OnChangeLanguage(CountryCode.TW);
	}
	 
	/// <summary>
	/// Records the pick without applying it. The OK label reads popup_common_ok only when both
	/// picks equal Locale, and otherwise shows the apply-settings text, so choosing the current
	/// language again restores the plain OK label. The nickname button label is also reloaded here.
	/// </summary>
	private void OnChangeLanguage(CountryCode cc)
	{
		textCC = cc;

		languageWindow.SetActive(false);
		flagSprite.spriteName = ccFlagName[(int)textCC];
		languageLabel.text = GameData.Instance.GetGameText(ccName[(int)textCC]);
		languageButtonSprite.flip = UIBasicSprite.Flip.Nothing;

		changeButtonLabel.text = GameData.Instance.GetGameText("OptionPopup_ChangeNick");
		okButtonLabel.text = (Locale.GetCountryCode() == textCC && Locale.GetVoiceCountryCode() == voiceCC) ? GameData.Instance.GetGameText("popup_common_ok") :
																												GameData.Instance.GetGameText("LocalizationSettingPopup_button00");
	}

	/// <summary>
	/// Opens or closes the window and flips the arrow sprite to match, whereas OnClickLanguage only
	/// opens it.
	/// </summary>
	public void OnClickLanguageToggle()
	{
		if (!languageWindow.activeSelf)
		{
			languageWindow.SetActive(true);
			languageButtonSprite.flip = UIBasicSprite.Flip.Horizontally;
		}
		else
		{
			languageWindow.SetActive(false);
			languageButtonSprite.flip = UIBasicSprite.Flip.Nothing;
		}
	}

	#endregion

	#region Voice Function
	
	private void OnClickVoice()
	{
		voiceWindow.SetActive(true);
		voiceLanguageButtonSprite.flip = UIBasicSprite.Flip.Horizontally;
	}
	private void OnClickVoiceKr()
	{
		OnClickVoiceLanguage(CountryCode.KR);
	}
	
	private void OnClickVoiceEn()
	{
		OnClickVoiceLanguage(CountryCode.EN);
	}

	private void OnClickVoiceJp()
	{
		OnClickVoiceLanguage(CountryCode.JP);
	}

	private void OnClickVoiceCn()
	{
		OnClickVoiceLanguage(CountryCode.CN);
	}

	private void OnClickVoiceTw()
	{
		OnClickVoiceLanguage(CountryCode.TW);
	}
	 
	/// <summary>
	/// Voice counterpart of OnChangeLanguage. OnClickOk also calls it to roll back a refused voice
	/// change.
	/// </summary>
	private void OnClickVoiceLanguage(CountryCode cc)
	{
		voiceCC = cc;

		voiceWindow.SetActive(false);
		voiceFlagSprite.spriteName = ccFlagName[(int)voiceCC];
		voiceLanguageLabel.text = GameData.Instance.GetGameText(ccName[(int)voiceCC]);
		voiceLanguageButtonSprite.flip = UIBasicSprite.Flip.Nothing;

		okButtonLabel.text = (Locale.GetCountryCode() == textCC && Locale.GetVoiceCountryCode() == voiceCC) ? GameData.Instance.GetGameText("popup_common_ok") :
			GameData.Instance.GetGameText("LocalizationSettingPopup_button00");
	}

	public void OnClickVoiceToggle()
	{
		if (!voiceWindow.activeSelf)
		{
			voiceWindow.SetActive(true);
			voiceLanguageButtonSprite.flip = UIBasicSprite.Flip.Horizontally;
		}
		else
		{
			voiceWindow.SetActive(false);
			voiceLanguageButtonSprite.flip = UIBasicSprite.Flip.Nothing;
		}
	}

	#endregion

	/// <summary>
	/// Flips bit 0x2 and sends the new flag. This path bypasses the push gate and the saved
	/// preference and does not redraw the switch; SetPopup redraws it when user data changes.
	/// </summary>
	private void OnClickPushToggle()
	{
		long optionFlag = GameData.Instance.user.UserInfo.OptionFlag;
		if (0 != (GameData.Instance.user.UserInfo.OptionFlag & 0x0002))
		{
			optionFlag &= ~0x0002;
		}
		else
		{
			optionFlag |= 0x0002;
		}
		
		UserInfo changeUserInfo = UserInfo.CreateBuilder().SetOptionFlag(optionFlag).Build();
		Session.Instance._.Send(MsgSetOptionReq.CreateBuilder().SetUserInfo(changeUserInfo).Build());
		
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false);});
	}

	/// <summary>
	/// Flips bit 0x1 by arithmetic. The branch subtracts 1 only when the bit is set and adds 1 only
	/// when it is clear, so no borrow or carry reaches other bits; for example, 0x13 becomes 0x12
	/// and 0x12 becomes 0x13. A notice states the new mode before the server answers.
	/// </summary>
	private void OnClickHeroinToggle()
	{
		long optionFlag = GameData.Instance.user.UserInfo.OptionFlag;
		if (0 != (GameData.Instance.user.UserInfo.OptionFlag & 0x0001))
		{
			optionFlag -= 1;
			
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("heroin_option_auto_title"), 
			                                                    GameData.Instance.GetGameText("heroin_option_auto_off_text"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		else
		{
			optionFlag += 1;
			
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("heroin_option_auto_title"), 
			                                                    GameData.Instance.GetGameText("heroin_option_auto_on_text"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		UserInfo changeUserInfo = UserInfo.CreateBuilder().SetOptionFlag(optionFlag).Build();
		Session.Instance._.Send(MsgSetOptionReq.CreateBuilder().SetUserInfo(changeUserInfo).Build());

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false);});
	}

	/// <summary>
	/// Clears only the placeholder; any text already typed stays in the field.
	/// </summary>
	private void OnClickCoupon()
	{
		couponWindow.SetActive(true);
		textField.defaultText = string.Empty;
	}

	private void OnClickCouponExit()
	{
		couponWindow.SetActive(false);
	}

	/// <summary>
	/// Navigation UI is disabled before validation, even for empty input. An empty or null entry
	/// shows an error and sends nothing.
	/// </summary>
	private void OnClickCouponOk()
	{
		GameData.Instance.DisableNavUI();
		
		string couponText = textField.value;
		if (string.IsNullOrEmpty(couponText))
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_error_empty"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		else
		{
			Session.Instance._.Send(MsgUseCouponReq.CreateBuilder().SetCouponString(couponText).Build());
			
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false);});
		}
	}

	/// <summary>
	/// Code 0 applies any reward and mailbox data, raises the mailbox event, closes the coupon
	/// window and confirms. Codes 84 and 82 and Result 72 get their own notices, and everything
	/// else falls back to the invalid-coupon text. On any failure the window stays open for another
	/// try.
	/// </summary>
	public void OnUseCouponAns(MsgUseCouponAns msg)
	{
		if (msg.Code == 0)
		{
			if (msg.HasRewardInfo)
				GameData.Instance.ApplyReward(msg.RewardInfo);
			
			// Either box may be absent; a missing one is passed as null.
			if (msg.HasMailBox || msg.HasSocialBox)
			{
				GameData.Instance.ApplyMailBox(msg.HasMailBox?msg.MailBox:null, msg.HasSocialBox?msg.SocialBox:null);
				GameEvent.onMailBoxChange ();
			}
			
			couponWindow.SetActive(false);
			
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_success"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		else if (msg.Code == 84)
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_error_invalid"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		
		else if (msg.Code == 82)
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_error_expired"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		
		else if (msg.Result == 72)
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_error_used"), 
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
		else
		{
			PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.TEXT, 
			                                                    GameData.Instance.GetGameText("notice"),
			                                                    GameData.Instance.GetGameText("coupon_error_invalid"),  
			                                                    GameData.Instance.GetGameText("popup_common_ok"), 
			                                                    null);
		}
	}

	private void OnClickUpdate()
	{
		UXAudio.OnTouchSelect();
		// The address comes from the server constant aosUpdateUrl. The button is shown only when
		// OptionFlag bit 0x04 is set.
		Application.OpenURL(GameData.Instance.GetVConstStr("aosUpdateUrl"));
	}

	private void OnClickHelp()
	{
		UXAudio.OnTouchSelect();
		HSPUiUri help = HSPUiFactory.GetUiUri("supports.faq");
		HSPUiLauncher.GetInstance().Launch(help);
	}

	private void OnClickChangeNick()
	{
		UXAudio.OnTouchSelect();
		
		PopupManager.GetInstance().AddNickPopup();
	}

	private void OnClickCustomerCenter()
	{
		UXAudio.OnTouchSelect();
		
		HSPUiUri help = HSPUiFactory.GetUiUri("supports.cscenter");
		HSPUiLauncher.GetInstance().Launch(help);
	}

	/// <summary>
	/// Picks the guide address from a per-language constant, each with the same fallback. CN has no
	/// case and keeps the initial default address.
	/// </summary>
	private void OnClickGuideBook()
	{
		UXAudio.OnTouchSelect();
		
		CountryCode cc = Locale.GetCountryCode();
		string url = "http://m.naver.com";
		switch (cc)
		{
			case CountryCode.KR:
				url = GameData.Instance.GetVConstStr("guideUrlKR", "http://guide.example/community");
				break;
			case CountryCode.EN:
				url = GameData.Instance.GetVConstStr("guideUrlEN", "http://guide.example/community");
				break;
			case CountryCode.TW:
				url = GameData.Instance.GetVConstStr("guideUrlTW", "http://guide.example/community");
				break;
			case CountryCode.JP:
				url = GameData.Instance.GetVConstStr("guideUrlJP", "http://guide.example/community");
				break;
		}
		GameData.Instance.OpenWebview("webview", url);
	}

	/// <summary>
	/// Drops local new-mark data, then sends INITDB as a MsgCheatReq. The popup closes at once
	/// while the loading dialog waits for the answer. The button shows only when OptionFlag bit
	/// 0x10 is set.
	/// </summary>
	public void OnClickReset()
	{
		GameData.Instance.DeleteAllNewMarkInfo();
		Session.Instance._.Send(MsgCheatReq.CreateBuilder().SetCmd("INITDB").Build());

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false); });
		Close();
	}

	/// <summary>
	/// Opens the placement picker and flips its arrow; OnCloseBattleButtonTypeWindow reverses both.
	/// </summary>
	private void OnClickBattleButtonPlacement()
	{
		battleButtonPlacementWindow.SetActive(true);
		battleButtonPlacementSprite.flip = UIBasicSprite.Flip.Horizontally;
	}

	private void OnCloseBattleButtonTypeWindow()
	{
		battleButtonPlacementWindow.SetActive(false);
		battleButtonPlacementSprite.flip = UIBasicSprite.Flip.Nothing;
	}

	private void OnClickButtonType00()
	{
		OnClickButtonType(BATTLE_BUTTON_PLACEMENT.DEFAULT);
	}
	private void OnClickButtonType01()
	{
		OnClickButtonType(BATTLE_BUTTON_PLACEMENT.SEPARATE);
	}
	private void OnClickButtonType02()
	{
		OnClickButtonType(BATTLE_BUTTON_PLACEMENT.RIGHT_HAND);
	}
	private void OnClickButtonType03()
	{
		OnClickButtonType(BATTLE_BUTTON_PLACEMENT.LEFT_HAND);
	}

	/// <summary>
	/// Saves the placement through BattleHelper, relabels it and closes the picker. Only the
	/// preview texture named preview plus the enum value stays enabled, so placement values must
	/// stay within 0 to 3. The preview is made fully visible and its tween replayed from the start.
	/// </summary>
	private void OnClickButtonType(BATTLE_BUTTON_PLACEMENT bbp)
	{
		BattleHelper.SetBattleButtonPlacement(bbp);

		currentBattleButtonPlacementLabel.text = GameData.Instance.GetGameText("battle_button_placement_" + (int)bbp);
		OnCloseBattleButtonTypeWindow();

		for (int i = 0; i < 4; ++i)
		{
			battleButtonPlacementPreview.transform.FindChild("preview" + i).GetComponent<UITexture>().enabled = (i == (int)bbp);

			battleButtonPlacementPreview.GetComponent<UIWidget>().alpha = 1f;
			battleButtonPlacementPreview.GetComponent<UITweener>().ResetToBeginning();
			battleButtonPlacementPreview.GetComponent<UITweener>().PlayForward ();
		}
	}
}
