/*
 * Mail window with two tabs, mail and social, each listing one box of the user's data as scrolling
 * MailGiftCell rows. TabActive switches the tab visuals, rebuilds the rows through InitScrollMail
 * or InitScrollSocial, and enables the claim-all button only when rows exist. Start subscribes
 * Reflash to mailbox change events so the current tab is rebuilt when the data changes, and
 * OnDestroy unsubscribes it. OnClickGet claims every mail in the current box after checking item,
 * garage and parts room in that order. Update opens an item tooltip on touch and hides rows
 * outside a vertical window around the scroll view.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailPopup : Popup
{
	/// <summary>
	/// Tab arrays are indexed 0 for mail and 1 for social; TabActive loops over exactly these two
	/// entries.
	/// </summary>
	[SerializeField] UISprite[] tabSpriteObjectOn;
	[SerializeField] UISprite[] tabSpriteObjectOff;
	[SerializeField] UILabel[] tabLable;
	[SerializeField] GameObject[] tabLableObject;
	
	[SerializeField] UILabel tabTagLable;
	[SerializeField] UILabel tabContextLable;
	
	[SerializeField] UILabel getButtonMainLabel;
	
	[SerializeField] GameObject getButtonMain;
	[SerializeField] GameObject getButtonMainDimmed;
	[SerializeField] BoxCollider getButtonMainCollider;
	
	[SerializeField] UIScrollView scrollView;
	
	[SerializeField] UILabel[] bubbleLabel;
	[SerializeField] GameObject[] bubble;
	
	enum MailTabType
	{
		MailType = 0,
		SocialType
	}
	/// <summary>
	/// Current tab, read by Reflash and OnClickGet to choose the box and the request.
	/// </summary>
	private MailTabType tabType;
	/// <summary>
	/// Rows currently built; every rebuild destroys them and clears the list.
	/// </summary>
	List<MailGiftCell> cellList = new List<MailGiftCell>();
    /// <summary>
    /// False while a rebuild runs; Update skips its visibility pass until it is true again.
    /// </summary>
    bool isInitScrollFinished = true;
	
	/// <summary>
	/// Set while a tooltip link popup is open so a held touch does not open one per frame. The
	/// popup's close callback clears it.
	/// </summary>
	bool bOpenTooltipLinkPopup = false;

	void Start () 
	{
		tabLable[0].text = GameData.Instance.GetGameText("message_mail");
		tabLable[1].text = GameData.Instance.GetGameText("message_social");
		
		tabTagLable.text = GameData.Instance.GetGameText("message_mail");
		tabContextLable.text = GameData.Instance.GetGameText("message_keep");
		
		// Paired with the removal in OnDestroy, so the event stops calling into this popup once it
		// is gone.
		GameEvent.onMailBoxChange += Reflash;
    }
    /// <summary>
    /// Shifts every child UIPanel up by this popup's depth so they stay above it. The loop also
    /// reaches this object's own panel, so the last line puts it back to nDepth. For example, with
    /// nDepth 50, a child at 2 moves to 52 and this panel stays at 50.
    /// </summary>
    public void SetDepth()
    {
        int nDepth = GetGameObject().GetComponent<UIPanel>().depth;
        UIPanel[] comps = transform.GetComponentsInChildren<UIPanel>(true);
        foreach(UIPanel comp in comps)
        {
            comp.depth += nDepth;
        }
        GetComponent<UIPanel>().depth = nDepth;
    }
	/// <summary>
	/// The popup opens on the mail tab.
	/// </summary>
	public void SetData() 
	{
		TabActive (0);
	}
	
	public void TabActive(int type)
	{
		tabType = (MailTabType)type;
		
		// The active tab shows its on sprite, with the label at y -6 and the bubble at 272. The
		// other tab shows its off sprite, with the label at -12 and the bubble at 255.
		for (int i=0; i<2; i++) 
		{
			if(tabType == (MailTabType)i)
			{
				tabSpriteObjectOn[i].gameObject.SetActive(true);
				tabSpriteObjectOff[i].gameObject.SetActive(false);
				tabLableObject[i].transform.localPosition = new Vector3(-0.5f, -6f, 0f);
				Vector3 pos = bubble[i].transform.localPosition;
				bubble[i].transform.localPosition = new Vector3(pos.x , 272f, 0f);
				
			}
			else {
				tabSpriteObjectOn[i].gameObject.SetActive(false);
				tabSpriteObjectOff[i].gameObject.SetActive(true);
				tabLableObject[i].transform.localPosition = new Vector3(-0.5f, -12f, 0f);
				Vector3 pos = bubble[i].transform.localPosition;
				bubble[i].transform.localPosition = new Vector3(pos.x , 255f, 0f);
			}
		}
		
		switch (tabType) {
		case MailTabType.MailType:
			tabTagLable.text = GameData.Instance.GetGameText("message_mail");
			InitScrollMail();
			break;
		case MailTabType.SocialType:
			tabTagLable.text = GameData.Instance.GetGameText("message_social");
			InitScrollSocial();
			break;
		}

		// The button state follows the rows just built, so an empty box dims the button and
		// disables its collider. The bracketed hex prefix is an NGUI color tag, white when active
		// and gray when dimmed.
		if (cellList.Count > 0)
		{
			getButtonMain.SetActive(true);
			getButtonMainDimmed.SetActive(false);
			getButtonMainCollider.enabled = true;
			getButtonMainLabel.text = "[FFFFFF]" + GameData.Instance.GetGameText("memory_get_button");
			
		}
		else {
			getButtonMain.SetActive(false);
			getButtonMainDimmed.SetActive(true);
			getButtonMainCollider.enabled = false;
			getButtonMainLabel.text = "[969696]" + GameData.Instance.GetGameText("memory_get_button");
			
		}
	}

	public void OnPress1()
	{
		UXAudio.OnTab();
		
		if(tabType != MailTabType.MailType)
			TabActive((int)MailTabType.MailType);
	}
	
	public void OnPress2()
	{
		UXAudio.OnTab();
		
		if(tabType != MailTabType.SocialType )
			TabActive((int)MailTabType.SocialType);
	}

	/// <summary>
	/// Mail tab rows use isLocalData true, so they show each mail's Subject and Content.
	/// </summary>
	void InitScrollMail()
	{
        isInitScrollFinished = false;
		// Old rows are destroyed before the new ones are added.
		if (cellList.Count > 0)
		{
			foreach (MailGiftCell cell in cellList)
			{
				Destroy(cell.gameObject);
			}
			cellList.Clear();
		}
		
		List<MailInfo> mailList = SortList(GameData.Instance.user.MailBox);
		if (mailList.Count > 0)
		{

			foreach(MailInfo info in mailList )
			{
				GameObject mailCell = (GameObject)Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/MailGiftCell"));
				mailCell.transform.parent = scrollView.transform;
				mailCell.transform.localScale = Vector3.one;
                // Rows sit 110 units apart starting at y 160; the third row (count 2) sits at -60.
                mailCell.transform.localPosition = new Vector3(0, (160 - 110 * cellList.Count), 0);
			
				MailGiftCell cell = mailCell.GetComponent<MailGiftCell>();
				cell.SetData(info, this, true);
				
				cellList.Add(cell);
			}
			
			// Returns the scroll view to its start after the rows are added.
			scrollView.ResetPosition();
		}
		
		SetBubble();
        isInitScrollFinished = true;
	}
	
	/// <summary>
	/// Same build as InitScrollMail but for the social box. It uses game-text descriptions and
	/// skips mails whose expire time has already passed.
	/// </summary>
	void InitScrollSocial()
	{
        isInitScrollFinished = false;
		if (cellList.Count > 0)
		{
			foreach (MailGiftCell cell in cellList)
			{
				Destroy(cell.gameObject);
			}
			cellList.Clear();
		}
		
		List<MailInfo> mailList = SortList(GameData.Instance.user.SocialBox);
		if (mailList.Count > 0)
		{
			foreach(MailInfo info in mailList )
			{
				
				// A skipped mail adds no row, and positions use cellList.Count, so the remaining
				// rows stay evenly spaced without gaps.
				if (info.HasExpireTime && info.ExpireTime < Session.Instance.GetServerTime())
				{
					continue;
				}
				
				GameObject mailCell = (GameObject)Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/MailGiftCell"));
				mailCell.transform.parent = scrollView.transform;
				mailCell.transform.localScale = Vector3.one;
                mailCell.transform.localPosition = new Vector3(0, (160 - 110 * cellList.Count), 0);
				
				MailGiftCell cell = mailCell.GetComponent<MailGiftCell>();
				cell.SetData(info, this);
				
				cellList.Add(cell);
			}
			
			scrollView.ResetPosition();
		}

		SetBubble();
        isInitScrollFinished = true;
	}

	/// <summary>
	/// Badges count every mail in each box, not the rows shown, so expired social mails still
	/// count. Counts above 99 show "+99", and zero hides the badge.
	/// </summary>
	void SetBubble()
	{
		int mailBoxCount = GameData.Instance.user.MailBox.MailCount;
		if (mailBoxCount > 0)
		{
			bubble[0].SetActive(true);
			bubbleLabel[0].text = mailBoxCount.ToString();
			if (mailBoxCount > 99)
			{
				bubbleLabel[0].text = "+99";
			}
		}
		else {
			bubble[0].SetActive(false);
		}
		
		
		int socialBoxCount = GameData.Instance.user.SocialBox.MailCount;
		if (socialBoxCount > 0)
		{
			bubble[1].SetActive(true);
			bubbleLabel[1].text = socialBoxCount.ToString();
			if (socialBoxCount > 99)
			{
				bubbleLabel[1].text = "+99";
			}
		}
		else {
			bubble[1].SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Copies the box's mails into a new list and sorts that list by ascending MailId, so rows are
	/// built in id order.
	/// </summary>
	public List<MailInfo> SortList(MailBox mailBox)
	{
		List<MailInfo> l = new List<MailInfo>();
		for(int i = 0; i < mailBox.MailCount; ++i)
		{
			MailInfo mail = mailBox.GetMail(i);
			l.Add(mail);
		}
		
		l.Sort((a,b) =>{
			int result = a.MailId.CompareTo(b.MailId);
			return result;
		});
		
		return l;
	}
	
	/// <summary>
	/// Rebuilds only the current tab's rows, from the latest box data.
	/// </summary>
	public void Reflash()
	{
		switch (tabType) {
		case MailTabType.MailType:
			InitScrollMail();
			break;
		case MailTabType.SocialType:
			InitScrollSocial();
			break;
		}
	}
	
	void OnDestroy()
	{
		GameEvent.onMailBoxChange -= Reflash;
	}

	
	#region button event
	public void OnClickCancel()
	{
        Close();
	}
	
	/// <summary>
	/// Compares free item, garage and parts slots with GameData's mailbox counts, in that order,
	/// and the first shortage shows an alert and returns. With room everywhere, it asks the server
	/// to claim the whole box: box type 0 for mail, 1 for social.
	/// </summary>
	public void OnClickGet()
	{
		UXAudio.OnTouchSelect();
		
		//아이템 슬롯 카운트 체크
		if (GameData.Instance.GetNumItemInventoryEmptySlot() < GameData.Instance.GetMailBoxItemCount())
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_item_slot_popup_context"), GameData.Instance.GetGameText("popup_0004_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
				if (bRet)
				{
                    Close();
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
			return;
		}
		
		//차고 슬롯 카운트 체크
		if (GameData.Instance.GetNumGarageEmptySlot() < GameData.Instance.GetMailBoxCarCount())
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_car_slot_popup_context"), GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
				if (bRet)
				{
                    Close();
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
			return;
		}
		
		//파츠 슬롯 카운트 체크
		if (GameData.Instance.GetNumPartsInventoryEmptySlot() < GameData.Instance.GetMailBoxPartsCount())
		{
			PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("mail_gift_part_slot_popup_context"), GameData.Instance.GetGameText("popup_0003_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet) {
				if (bRet)
				{
                    Close();
					MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
				}
			});
			return;
		}
		
		switch (tabType)
		{
		case MailTabType.MailType:
			Session.Instance._.Send(MsgGetMailItemReq.CreateBuilder().SetMail(MailInfo.CreateBuilder().SetBoxType(0)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
				GameData.Instance.NetworkTimeout();
			});
			break;
		case MailTabType.SocialType:
			Session.Instance._.Send(MsgGetMailItemReq.CreateBuilder().SetMail(MailInfo.CreateBuilder().SetBoxType(1)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
				GameData.Instance.NetworkTimeout();
			});
			break;
		}
	}
	#endregion
	
	void Update()
	{
		UITexture item = null;
		
		// Runs only while touching over an object with no tooltip popup open.
		if(UICamera.touchCount > 0 && UICamera.hoveredObject != null && !bOpenTooltipLinkPopup)
		{
			item = UICamera.hoveredObject.GetComponent<UITexture>();
			
			// Only a UITexture named ItemIcon inside a MailGiftCell counts.
			// UITooltipInfo.CheckNeedPopup decides whether its item type gets a popup.
			if (item && item.name.Equals("ItemIcon"))
			{
				GameObject go = item.gameObject;
				MailGiftCell cell = go.GetComponentInParent<MailGiftCell>();
				if(cell != null)
				{
					MailInfo info = cell.GetMailInfo();
					if(info != null)
					{
						int nItemType = info.Itemtype;
						
						if(UITooltipInfo.CheckNeedPopup(nItemType))
						{
							ItemInfo itemInfo = ItemInfo.CreateBuilder().SetItemtype(nItemType).Build();
							
							PopupManager.GetInstance().AddTooltipLinkPopup(itemInfo, new System.Action(() => {
								bOpenTooltipLinkPopup = false;
							}));
							bOpenTooltipLinkPopup = true;
						}
					}
				}
			}
		}

        // Skips the visibility pass while rows are being rebuilt.
        if (!isInitScrollFinished)
        {
            return;
        }

        // A row is active only while its y plus the scroll view's y lies strictly between -600 and
        // 500. With the scroll at 0, row 6 at -500 is shown and row 7 at -610 is hidden.
        float scrollY = scrollView.transform.localPosition.y;
        foreach (MailGiftCell mailCell in cellList)
        {
            float cellY = mailCell.gameObject.transform.localPosition.y;
            if (cellY + scrollY > -600f && cellY + scrollY < 500f)
            {
                if (!mailCell.gameObject.activeSelf)
                    mailCell.gameObject.SetActive(true);
            }
            else if (mailCell.gameObject.activeSelf)
            {
                mailCell.gameObject.SetActive(false);
            }
        }
    }
}
