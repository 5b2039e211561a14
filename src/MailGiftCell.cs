/*
 * Shows one mail entry in the mail list and claims its attachment. MailPopup creates the cell and
 * calls SetData. SetData fills the title, text and icon, and an optional car or part detail panel
 * chosen by the item type range and Itemparam2. It also starts a once-per-second countdown when
 * the mail has an expire time. OnClickGet checks that the matching inventory has room and offers
 * to jump to that screen if not; otherwise it sends a claim request for this mail id under a
 * network loading dialog. The countdown stops on expiry or when the cell is destroyed.
 */
using UnityEngine;

public class MailGiftCell : MonoBehaviour
{
	[SerializeField] UITexture item;
	[SerializeField] UILabel itemCountLable;
	[SerializeField] UILabel timeLable;
	[SerializeField] UILabel titleLable;
	[SerializeField] UILabel contextLable;
	[SerializeField] UILabel buttonLable;
	/// <summary>
	/// Folder prefix for car icons loaded through Resources.Load.
	/// </summary>
	string carIconPath = "Image/CarIcons/";
	MailInfo mailInfo;
	MailPopup mailPopup;
	/// <summary>
	/// Child holding the name, performance and grade widgets. It is looked up in SetData, so
	/// SetCarInfo, SetPartsInfo and SetItemInfo work only after that lookup.
	/// </summary>
	GameObject CarInfoObject;

	public MailInfo GetMailInfo()
	{
		return mailInfo; 
	}
	void Start () 
	{
		buttonLable.text = GameData.Instance.GetGameText("message_get");
	}
	
	/// <summary>
	/// When isLocalData is true, the mail's own Subject and Content are shown; when false, the text
	/// is built from game text keys. MailPopup passes true for the mail tab and false for the
	/// social tab.
	/// </summary>
	public void SetData(MailInfo _mailInfo,MailPopup _mailPopup, bool isLocalData = false)
	{
		mailPopup = _mailPopup;
		mailInfo = _mailInfo;
		// The item's content name is resolved up front. For an unknown item type, contentsString
		// stays empty and the description is formatted with an empty name.
		S_Item sItem = GameData.Instance.GetItemType(mailInfo.Itemtype);
		string contentsString = "";
		if(null != sItem) 
		{
			contentsString = GameData.Instance.GetContentText(sItem.Name);
		}

        if (isLocalData)
        {
            titleLable.text = _mailInfo.Subject;
            contextLable.text = _mailInfo.Content;
        }
        else
        {
            titleLable.text = GameData.Instance.GetGameText("message_name" + mailInfo.MailType);


            // Types up to 4 format the description with the item name, and higher types with the
            // sender name; both take the count second. For example, MailType 2 reads key
            // message_desc2 with the item name and Itemnum.
            if (mailInfo.MailType <= 4)
            {
                contextLable.text = string.Format(GameData.Instance.GetGameText("message_desc" + mailInfo.MailType), contentsString, mailInfo.Itemnum.ToString());
            }
            else
            {
                contextLable.text = string.Format(GameData.Instance.GetGameText("message_desc" + mailInfo.MailType), mailInfo.SenderName, mailInfo.Itemnum.ToString());
            }
        }

        // Every type below 20000 gets the one icon at carIconPath plus 10000, not a per-car icon.
        // Other types get their texture from GameData through a built ItemInfo.
        if (mailInfo.Itemtype < 20000)
        { 
            //자동차
            item.mainTexture = Resources.Load(carIconPath + 10000) as Texture;
        }
        else {
            //부품,아이템
            item.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(mailInfo.Itemtype).Build());
        }

        // With Itemparam2 1, the detail panel is filled for cars (below 20000) and parts (below
        // 40000), and items hide it. With 2, the panel is filled the same way, then hidden, and
        // the text is replaced by the raw mail Content. Any other value just hides the panel.
        CarInfoObject = transform.FindChild("CarInfoObject").gameObject;
        if (mailInfo.Itemparam2 == 1)
        {
            //자동차,부품
            if (mailInfo.Itemtype < 20000)
            {
                //차량
                SetCarInfo();
            }
            else if (mailInfo.Itemtype < 40000)
            {
                //부품
                SetPartsInfo();
            }
            else
            {
                SetItemInfo();
            }
        }
        else if (mailInfo.Itemparam2 == 2)
        {
            //컨텐츠 스트링
            if (mailInfo.Itemtype < 20000)
            {
                //차량
                SetCarInfo();
            }
            else if (mailInfo.Itemtype < 40000)
            {
                //부품
                SetPartsInfo();
            }
            else
            {
                SetItemInfo();
            }
            
            CarInfoObject.SetActive(false);
            contextLable.text = _mailInfo.Content;
        }
        else
        {
            //아이템
            CarInfoObject.SetActive(false);
        }
		
		// Itemnum 3 shows as X3.
		itemCountLable.text = "X" + mailInfo.Itemnum.ToString();
		
		// The first check runs at once (delay 0) and then every second. Without an expire time the
		// label is cleared.
		if (mailInfo.HasExpireTime)
		{
			this.InvokeRepeating("ExpireTimeCheck", 0f, 1f);
		}
		else {
			timeLable.text = string.Empty;
		}
	}

	/// <summary>
	/// Fills the panel from the car table with the name, the performance computed from its
	/// attributes, and the star grade. It clears the description so only the panel shows.
	/// </summary>
	private void SetCarInfo()
	{
		UILabel carNameLabel = CarInfoObject.transform.FindChild("carNameLabel").GetComponent<UILabel>();
		UILabel perfLabel = CarInfoObject.transform.FindChild("perfLabel").GetComponent<UILabel>();
        StarBar carGradeBar = CarInfoObject.transform.FindChild("CarGrade").GetComponent<StarBar>();
		
		S_Car carInfo = GameData.Instance.GetCarType(mailInfo.Itemtype);
		
		carNameLabel.text = GameData.Instance.GetCarName(carInfo.Name) + "  /";
		perfLabel.text = "  /  " + GameData.Instance.GetGameText("CarPerformanceLarge_PerformanceTagLabel") + ":" + CommonFunction.CalculatePerformance(carInfo.Attributes);
		carGradeBar.SetNumStar(carInfo.Grade);
		contextLable.text = string.Empty;
	}

	/// <summary>
	/// Items have no detail panel, so the panel is hidden and the description becomes the item's
	/// content name.
	/// </summary>
	private void SetItemInfo()
	{
		CarInfoObject.SetActive(false);
		S_Item itemInfo = GameData.Instance.GetItemType(mailInfo.Itemtype);
		contextLable.text = GameData.Instance.GetContentText(itemInfo.Name);
	}

	/// <summary>
	/// Same layout as SetCarInfo, but reads the parts table.
	/// </summary>
	private void SetPartsInfo()
	{
		UILabel name = CarInfoObject.transform.FindChild("carNameLabel").GetComponent<UILabel>();
		UILabel perfLabel = CarInfoObject.transform.FindChild("perfLabel").GetComponent<UILabel>();
        StarBar carGradeBar = CarInfoObject.transform.FindChild("CarGrade").GetComponent<StarBar>();
		
		S_Part partInfo = GameData.Instance.GetParts(mailInfo.Itemtype);

        name.text = GameData.Instance.GetContentText(partInfo.Name) + " /";
        // The length includes the " /" suffix, so an 11-character name becomes 13 and drops to
        // font size 22.
        if (name.text.Length > 12)
        {
            name.fontSize = 22;
        }
        perfLabel.text = "/  " + GameData.Instance.GetGameText("CarPerformanceLarge_PerformanceTagLabel") + ":" + CommonFunction.CalculatePerformance(partInfo.Attributes);
		carGradeBar.SetNumStar(partInfo.Grade);
		contextLable.text = string.Empty;
	}

	/// <summary>
	/// An empty branch means there is room, and the method falls through to the claim request. When
	/// there is no room, an alert is shown and the method returns without claiming. Confirming the
	/// alert closes the whole mail popup and moves to the garage, parts or inventory scene.
	/// </summary>
	public void OnClickGet()
	{
		if (mailInfo.Itemtype < 20000)
		{
			//차량
			UserInfo userInfo = GameData.Instance.user.UserInfo;
			// Room for a car means GarageSize is greater than the owned car count. For example,
			// size 10 with 10 cars triggers the alert.
			if (userInfo.GarageSize > GameData.Instance.user.Cars.CarInfoCount)
			{
				
			}
			else
			{
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_car_slot_popup_context"), GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
					if (bRet)
					{
						mailPopup.Close();

						MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
					}
				});
				return;
			}
		}
		else if (mailInfo.Itemtype < 40000)
		{
			//부품
			if (GameData.Instance.GetNumPartsInventoryEmptySlot() > 0)
			{
				
			}else{
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_part_slot_popup_context"), GameData.Instance.GetGameText("popup_0003_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
					if (bRet)
					{
						mailPopup.Close();
						// The parts scene opens for the current car, so carIDInPartsSubScene is
						// set before the transition.
						GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
						MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
					}
				});
				return;
			}
			
		}
		else if (mailInfo.Itemtype < 70000 && mailInfo.Itemtype != 61001 && mailInfo.Itemtype != 61002 && mailInfo.Itemtype != 61003 && mailInfo.Itemtype != 61004)
		{
			// Item types 40000 to 69999 need a free item slot, except the four ids excluded above.
			// Types 70000 and up, and those four, skip every slot check.
			if (GameData.Instance.GetNumItemInventoryEmptySlot() > 0)
			{
				
			}else{
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_item_slot_popup_context"), GameData.Instance.GetGameText("popup_0004_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
					if (bRet)
					{
						mailPopup.Close();
						MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
					}
				});
				return;
			}
			
		}
		
		// The request carries only this mail's id. StartLoad gets a 10-second limit and a delegate
		// that calls NetworkTimeout.
		Session.Instance._.Send(MsgGetMailItemReq.CreateBuilder().SetMail(MailInfo.CreateBuilder().SetMailId(mailInfo.MailId)).Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
			GameData.Instance.NetworkTimeout();
		});
	}
	
	#region Time Operator
	
	//서버 시간 체크
	void ExpireTimeCheck()
	{
		// Times are in seconds, as the 86400 and 3600 divisors below show.
		double remainTime = mailInfo.ExpireTime - Session.Instance.GetServerTime();
		// On expiry the repeat stops and the label shows zero minutes and seconds. The mailbox is
		// then re-requested from the server under a loading dialog.
		if (remainTime <= 0f)
		{
			this.CancelInvoke("ExpireTimeCheck");
			timeLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), "00", "00");
			Session.Instance._.Send(MsgCheckMailBoxReq.CreateBuilder().Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
				GameData.Instance.NetworkTimeout();
			});
		}
		else {
			// Splits the remaining seconds into parts. For example, 90061 gives 1 day, 1 hour, 1
			// minute and 1 second, and the day format shows 1 and 1. A value of 3725 gives 0 days,
			// 1 hour and 2 minutes, so the hour format is used.
			int day = (int)(remainTime / 86400f);
			int hour = (int)((remainTime - (day * 86400)) / 3600f);
			int min = (int)((remainTime - (day * 86400) - (hour * 3600)) / 60f);
			int sec = (int)(remainTime - (day * 86400) - (hour * 3600) - (min * 60));
			
			if (day != 0)
			{
				timeLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_day"), day.ToString(), hour.ToString());
				
			}
			else if (hour != 0)
			{
				timeLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_hour"), hour.ToString(), min.ToString());
				
			}
			else {
				timeLable.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), min.ToString(), sec.ToString());
			}
		}
	}
	
	/// <summary>
	/// Cancels the repeating expiry check started in SetData.
	/// </summary>
	void OnDestroy()
	{
		this.CancelInvoke("ExpireTimeCheck");
	}
	
	#endregion
}
