/*
 * Shows a two-choice dialog that compares a previously saved game (level and name) with the
 * current character. Each choice becomes either a caller callback or a follow-up confirmation
 * popup. SetData or SetUILabel fills the labels and stores the saved level and name. SetDataNewVer
 * supplies a callback that, when present, replaces the built-in confirmation flow. OnClickOk leads
 * to an account-mapping request and OnClickCancel to a logout, each only after the user confirms
 * the second popup.
 */
using UnityEngine;
using System;

public class MappingPopup : Popup {

	[SerializeField] private UILabel context;
	[SerializeField] private UILabel beforeTitle;
	[SerializeField] private UILabel beforeContext;
	[SerializeField] private UILabel nowTitle;
	[SerializeField] private UILabel nowContext;

	/// <summary>
	/// Mapping type passed to RequestMappingToAccount when OK is confirmed; SetData overwrites this
	/// default.
	/// </summary>
	private HSPCore.HSPMappingType type = HSPCore.HSPMappingType.HSPMappingType_MappingToNexon;
	private String level;
	private String name;
	private String mappingType;
	/// <summary>
	/// When non-null, both buttons report through it (true for OK, false for Cancel) and skip the
	/// follow-up popups.
	/// </summary>
	private Action<bool> callBackFunc;

	private String providerType;

	void Start () {
	}

	/// <summary>
	/// Shifts every child panel, inactive ones included, by the root panel's depth, then sets this
	/// object's own panel, which the loop also shifted, to the root depth. Example: with root depth
	/// 10, a child panel at 2 becomes 12, and this object's panel ends at 10.
	/// </summary>
	public void SetDepth()
	{
		int rootWinIDDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] arrPanels = this.transform.GetComponentsInChildren<UIPanel>(true);
		foreach(UIPanel panel in arrPanels)
		{
			panel.depth = panel.depth + rootWinIDDepth;
		}
		base.GetComponent<UIPanel>().depth = rootWinIDDepth;
	}

	public void SetData(String _level, String _name, String _mappingType, HSPCore.HSPMappingType _type, String _providerType)
	{
		level = _level;
		name = _name;
		mappingType = _mappingType;
		type = _type;
		providerType = _providerType;


		this.beforeTitle.text = GameData.Instance.GetGameText("mapping_main_button_before");
		this.nowTitle.text = GameData.Instance.GetGameText("mapping_main_button_now");

		// The saved level and name fill the format arguments of both the headline and the "before"
		// text, while the "now" text uses the current character's level and name.
		this.context.text = String.Format(GameData.Instance.GetGameText("login_already_saved_game"), level, name);
		this.beforeContext.text = String.Format(GameData.Instance.GetGameText("mapping_main_button_context"), level, name);
		this.nowContext.text = String.Format(GameData.Instance.GetGameText("mapping_main_button_context"), GameData.Instance.user.UserInfo.Charlevel.ToString(),  GameData.Instance.user.UserInfo.Charname);
	}

	public void SetDataNewVer(Action<bool> _callBackFunc)
	{
		this.callBackFunc = _callBackFunc;
	}


	/// <summary>
	/// Reuses the popup as a generic two-button dialog: both context lines are blanked and both
	/// titles are moved to y = 2, keeping their x and z.
	/// </summary>
	public void SetUILabel(string titleLabel, string leftBtnLabel, string rightBtnLabel, String _level, String _name)
	{
		level = _level;
		name = _name;

		this.beforeContext.text = String.Empty;
		this.nowContext.text = String.Empty;

		this.context.text = String.Format(GameData.Instance.GetGameText(titleLabel), level, name);

		this.beforeTitle.text = GameData.Instance.GetGameText(leftBtnLabel);
		this.nowTitle.text = GameData.Instance.GetGameText(rightBtnLabel);
		Vector3 leftPos = this.beforeTitle.transform.localPosition;
		Vector3 rightPos = this.nowTitle.transform.localPosition;

		leftPos.y = 2.0f;
		rightPos.y = 2.0f;

		this.beforeTitle.transform.localPosition = leftPos; 
		this.nowTitle.transform.localPosition = rightPos; 

	}

	public void OnClickCancel()
	{
		if(this.callBackFunc != null)
		{
			this.callBackFunc(false);
		}
		else
		{
			string nowName = GameData.Instance.user.UserInfo.Charname;
			string nowLevel = GameData.Instance.user.UserInfo.Charlevel.ToString();

			// Guest logins get a message comparing the current and saved characters; other logins
			// instead name the platform, using the login-type enum's text.
			if(HSPCore.GetInstance().GetLoginType() == HSPCore.HSPLoginType.HSPLoginType_Guest)
			{

				PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
				                                                    String.Format(GameData.Instance.GetGameText("mapping_sub_context_now_guest"), 
				               								   nowLevel,
				                					               nowName,
				                					               level,
				                					               name),
					GameData.Instance.GetGameText("popup_common_ok"), 
					GameData.Instance.GetGameText("popup_common_cancel"),
					(bool useRemapping) => 
					{ 
						if(useRemapping == true)
						{
							// providerType is read when the user confirms, so it holds whatever
							// the latest SetData call stored.
							HSPCallback.CallbackLogout callback = new HSPCallback.CallbackLogout(true, providerType);
							HSPCore.GetInstance().Logout(callback);
						}
						else
						{
						}
					}, 
					Vector3.zero);
			}
			else
			{
				String platform = HSPCore.GetInstance().GetLoginType().ToString();

				PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
				                                                    String.Format(GameData.Instance.GetGameText("mapping_sub_context_now_other"), 
				               								   platform,
				                					               level,
				                					               name),
					GameData.Instance.GetGameText("popup_common_ok"), 
					GameData.Instance.GetGameText("popup_common_cancel"),
					(bool useRemapping) => 
					{ 
						if(useRemapping == true)
						{
							HSPCallback.CallbackLogout callback = new HSPCallback.CallbackLogout(true, providerType);
							HSPCore.GetInstance().Logout(callback);
						}
						else
						{
						}
					}, 
					Vector3.zero);
			}
		}

		// Reached in every branch, right after the callback has run or the follow-up popup has
		// been requested.
		Close(true);
	}

	public void OnClickOk()
	{
		if(this.callBackFunc != null)
		{
			this.callBackFunc(true);
		}
		else
		{
			PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
			                                                    String.Format(GameData.Instance.GetGameText("mapping_sub_context_before"), 
			               								   level,
			                					               name,
			                					               mappingType),
				GameData.Instance.GetGameText("popup_common_ok"), 
				GameData.Instance.GetGameText("popup_common_cancel"),
				(bool useRemapping) => 
				{ 
					if(useRemapping == true)
					{
						// The same mapping type goes to both the request and its callback,
						// together with the confirmed choice, which is true on this path.
						HSPCore.GetInstance().RequestMappingToAccount(this.type, true, new HSPCallback.ReqReMappingCallback(this.type, useRemapping));
					}
					else
					{
					}
				}, 
				Vector3.zero);
		}

		Close(true);
	}
}
