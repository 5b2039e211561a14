/*
 * Shows a girl's current rarity next to the next one, checks whether she can be expanded, and
 * sends the expansion request. SetPopup stores the girl id, fills the view at once from cached
 * GameData through SetData, then asks the server for expansion info behind a loading dialog. The
 * info answer and the criteria-clear answer each rebuild the whole view by calling SetData again.
 * SetData writes the condition flags and expansionCoin that OnClickExpansion reads later, so a
 * click acts on whatever the last SetData computed. A successful rarity-expand answer moves to the
 * fitting room scene if needed, passes it the result and closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GirlExpansionPopup : Popup 
{
	/// <summary>
	/// Set by SetPopup and -1 until then; SetData, OnClickExpansion and OnGirlRarityExpandAns use
	/// it for lookups and requests.
	/// </summary>
	private int girlID = -1;

	[SerializeField]
	private GameObject beforeObject;

	[SerializeField]
	private UITexture beforeGirlTexture;

	[SerializeField]
	private GirlRarityBar beforeGirlRarityBar;

	[SerializeField]
	private UILabel beforeGirlNameLabel;

	/// <summary>
	/// Before-side bonus rows: this array and the two label arrays below are indexed together, one
	/// slot for each level with a positive bonus, so all three need at least that many entries.
	/// </summary>
	[SerializeField]
	private GameObject[] beforeBonusObjectArray;

	[SerializeField]
	private UILabel[] beforeBonusLevelLabelArray;

	[SerializeField]
	private UILabel[] beforeBonusLabelArray;


	/// <summary>
	/// The after panel has two layouts: Up with the long background height when the
	/// additional-bonus row is shown, and Down with the short height when it is hidden.
	/// </summary>
	[SerializeField]
	private Vector3 afterObjectUpPos;

	[SerializeField]
	private Vector3 afterObjectDownPos;

	[SerializeField]
	private int afterObjectBGShortHeight;

	[SerializeField]
	private int afterObjectBGLongHeight;

	[SerializeField]
	private GameObject afterObject;

	[SerializeField]
	private UISprite afterBG1Sprite;

	[SerializeField]
	private UISprite afterBG2Sprite;

	[SerializeField]
	private UITexture afterGirlTexture;

	[SerializeField]
	private GirlRarityBar afterGirlRarityBar;

	[SerializeField]
	private UILabel afterGirlNameLabel;

	[SerializeField]
	private GameObject[] afterBonusObjectArray;

	[SerializeField]
	private UILabel[] afterBonusLevelLabelArray;

	[SerializeField]
	private UILabel[] afterBonusLabelArray;

	[SerializeField]
	private GameObject afterAdditionalBonusObject;

	[SerializeField]
	private UILabel afterAdditionalBonus2DescLabel;


	[SerializeField]
	private GameObject CommonConditionObject;

	[SerializeField]
	private UILabel CommonCondition1TagLabel;

	[SerializeField]
	private UILabel CommonCondition2TagLabel;

	[SerializeField]
	private UILabel CommonCondition3TagLabel;

	[SerializeField]
	private UISprite commonCondition1Sprite;

	[SerializeField]
	private UISprite commonCondition1CompleteSprite;

	[SerializeField]
	private UISprite commonCondition2Sprite;

	[SerializeField]
	private UISprite commonCondition2CompleteSprite;

	[SerializeField]
	private UISprite commonCondition3Sprite;

	[SerializeField]
	private UISprite commonCondition3CompleteSprite;

	[SerializeField]
	private GameObject SpecificConditionObject;

	/// <summary>
	/// Parent transform for the criterion cells that SetData instantiates.
	/// </summary>
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private GameObject expansionEnabledButton;

	[SerializeField]
	private UILabel expansionEnabledCoinLabel;

	[SerializeField]
	private GameObject expansionDisabledButton;

	[SerializeField]
	private UILabel expansionDisabledCoinLabel;

	/// <summary>
	/// Criterion cells built by SetData; they are destroyed and rebuilt whenever a criteria set for
	/// the next rarity is found.
	/// </summary>
	private List<GirlExpansionCell> cellList = new List<GirlExpansionCell>();
	/// <summary>
	/// Cost taken from the matching criteria set; if no set has matched, it keeps its earlier
	/// value, which starts at 0.
	/// </summary>
	private int expansionCoin;

	private Color valueColor = new Color(1f, 0.4f, 1f, 1f);

	/// <summary>
	/// Written by SetData and read by OnClickExpansion to decide between the alert, the coin offer
	/// and the request.
	/// </summary>
	private bool commonCondition1Clear = false;
	private bool commonCondition2Clear = false;
	private bool commonCondition3Clear = false;
	private bool commonConditionClear = false;
	private bool specificConditionClear = false;

	/// <summary>
	/// Shifts every panel under this transform by this popup's base depth, so the nested panels
	/// keep their relative order above it. Example: base 50 and a child at 3 gives the child 53;
	/// the last line writes 50 back to this object's own panel, which the loop may have raised.
	/// </summary>
	public void SetDepth()
	{
		int setDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel panel in panels)
			panel.depth += setDepth;
		GetComponent<UIPanel>().depth = setDepth;
	}

	public void SetPopup(int _girlID)
	{
		this.girlID = _girlID;
		// The view is filled from cached data before the request is sent; OnGirlExpansionInfoAns
		// refills it when the answer arrives.
		SetData();
		Session.Instance._.Send(MsgGirlExpansionInfoReq.CreateBuilder().SetGirlInfo(MyGirlInfo.CreateBuilder().SetGirlid(_girlID)).Build());
		// Blocks input for up to 10 seconds and calls NetworkTimeout(false) if no answer comes in
		// that time.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate { GameData.Instance.NetworkTimeout(false); }, null);
	}

	private void SetData()
	{
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		// With no owned-girl record it returns without touching the UI, so earlier contents stay.
		if(myGirlInfo==null) return;

		S_GirlInfo basicGirlInfo = GameData.Instance.GetBasicSGirlInfo(girlID);
		S_GirlInfo beforeGirlInfo = GameData.Instance.GetSGirlInfo(girlID, myGirlInfo.Rarity);
		S_GirlInfo afterGirlInfo = GameData.Instance.GetSGirlInfo(girlID, myGirlInfo.Rarity + 1);
		// Closes when the base, current-rarity or next-rarity record is missing, for example when
		// no data exists for Rarity + 1.
		if(basicGirlInfo == null || beforeGirlInfo == null || afterGirlInfo == null)
		{
			Close();
			return;
		}

		// The image arrives asynchronously, so this callback may run after the rest of SetData;
		// one texture is used for both portraits.
		StartCoroutine(GirlImageManager.Instance.GetGirlImage(myGirlInfo, GirlImageManager.IMAGE_TYPE.GIRLMAIN_CELL, delegate(Texture2D tex, bool isReloaded) {
			if (tex != null)
			{
				tex.wrapMode = TextureWrapMode.Clamp;
				beforeGirlTexture.mainTexture = tex;
				afterGirlTexture.mainTexture = tex;
			}
		}));
		
		// before girl info
		beforeGirlRarityBar.SetNumStar(myGirlInfo.Rarity);
		// The number of stars follows the current rarity, while their color always comes from the
		// base-rarity record.
		beforeGirlRarityBar.SetStarColor(basicGirlInfo.Rarity);
		beforeGirlNameLabel.text = GameData.Instance.GetContentText(beforeGirlInfo.Name);

		string beforeBonusString = string.Empty;
	    // The template stays empty for any attribute type other than OIL or COIN, and
	    // string.Format then makes every bonus row text empty.
	    switch (beforeGirlInfo.AttrType)
		{ 
			case (int)InsideEnums.GirlAttribute.OIL:
				beforeBonusString = GameData.Instance.GetGameText("battlemap_passenger_attr_type1");
				break;
			case (int)InsideEnums.GirlAttribute.COIN:
				beforeBonusString = GameData.Instance.GetGameText("battlemap_passenger_attr_type2");
				break;
		}
		
		// Hides all rows first so that rows from an earlier SetData call don't stay visible.
		foreach(GameObject obj in beforeBonusObjectArray)
			obj.SetActive(false);
		
		// Positive bonuses are packed into consecutive rows. Example: if only levels 1 and 3 give
		// a bonus, row 0 shows "1" and row 1 shows "3".
		int currentIndex = 0;
		// i is passed as the second argument of GetPassengerBonus and shown as the row's level
		// label, running from 1 up to the EVENT_AUTOMATIC value.
		for(int i=1 ; i<=(int)InsideEnums.GirlPassengerBonus.EVENT_AUTOMATIC ; ++i)
		{
			int curBonus = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, i, 1, myGirlInfo.Rarity));
			if(curBonus > 0)
			{
				beforeBonusObjectArray[currentIndex].SetActive(true);
				beforeBonusLevelLabelArray[currentIndex].text = i.ToString();
				beforeBonusLabelArray[currentIndex].text = string.Format(beforeBonusString, CommonFunction.MakeNGUIColorString(curBonus.ToString(), valueColor));
				++currentIndex;
			}
		}

		// after girl info
		afterGirlRarityBar.SetNumStar(myGirlInfo.Rarity+1);
		afterGirlRarityBar.SetStarColor(basicGirlInfo.Rarity);
		afterGirlNameLabel.text = GameData.Instance.GetContentText(afterGirlInfo.Name);

		string afterBonusString = string.Empty;
	    switch (afterGirlInfo.AttrType)
		{ 
			case (int)InsideEnums.GirlAttribute.OIL:
				afterBonusString = GameData.Instance.GetGameText("battlemap_passenger_attr_type1");
				break;
			case (int)InsideEnums.GirlAttribute.COIN:
				afterBonusString = GameData.Instance.GetGameText("battlemap_passenger_attr_type2");
				break;
		}
		
		foreach(GameObject obj in afterBonusObjectArray)
			obj.SetActive(false);
		
		int afterIndex = 0;		
		for(int i=1 ; i<=(int)InsideEnums.GirlPassengerBonus.EVENT_AUTOMATIC ; ++i)
		{
			// Same walk as on the before side, but it reads the bonuses at Rarity + 1.
			int curBonus = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, i, 1, myGirlInfo.Rarity+1));
			if(curBonus > 0)
			{
				afterBonusObjectArray[afterIndex].SetActive(true);
				afterBonusLevelLabelArray[afterIndex].text = i.ToString();
				afterBonusLabelArray[afterIndex].text = string.Format(afterBonusString, CommonFunction.MakeNGUIColorString(curBonus.ToString(), valueColor));
				++afterIndex;
			}
		}

		// 추가보너스
		if(!GameData.Instance.GetIsGirlLimitExpanded(girlID))
		{
			// Not yet limit-expanded: the long layout, with the additional-bonus row shown.
			afterObject.transform.localPosition = afterObjectUpPos;
			afterBG1Sprite.height = afterObjectBGLongHeight;
			afterBG2Sprite.height = afterObjectBGLongHeight;
			
			afterAdditionalBonusObject.SetActive(true);

			string event2bonusString = string.Empty;
			// event2bonusString stays empty for any other SpecialDate value.
			if(basicGirlInfo.SpecialDate == 40015)
				event2bonusString = GameData.Instance.GetContentText("name_40016");
			else if(basicGirlInfo.SpecialDate == 40016)
				event2bonusString = GameData.Instance.GetGameText("camping");

			afterAdditionalBonus2DescLabel.text = 
				string.Format(GameData.Instance.GetGameText("girlAdditionalExpansionBonus2"), event2bonusString);
		}
		else
		{
			// Already limit-expanded: the short layout, with the additional-bonus row hidden.
			afterObject.transform.localPosition = afterObjectDownPos;
			afterBG1Sprite.height = afterObjectBGShortHeight;
			afterBG2Sprite.height = afterObjectBGShortHeight;

			afterAdditionalBonusObject.SetActive(false);
		}

		// condition check
		commonCondition1Clear = GameData.Instance.GetFamiliarityLevel(girlID) >= 4;
		// Condition 2 holds only when the emotion equals GOOD exactly.
		commonCondition2Clear = (myGirlInfo.Emotion == (int)InsideEnums.GirlEmotion.GOOD);

		// Reset before the search; an empty item list leaves it false.
		commonCondition3Clear = false;
		// Condition 3 holds when any owned item's type equals the girl's bikini dress type id.
		int bikiniDressType = CommonFunction.GetGirlBikiniDressTypeID(girlID);
		List<GirlItemInfo> girlItemInfoList = GameData.Instance.GetGirlItemInfoList(girlID);
		foreach(GirlItemInfo itemInfo in girlItemInfoList)
		{
			if(itemInfo.ItemType == bikiniDressType)
			{
				commonCondition3Clear = true;
				break;
			}
		}

        Color labelEnabledColor = new Color(0.50980392F, 0.84705883F, 0.90196079F, 1.00F);
        Color labelDisabledColor = new Color(0.47058824F, 0.47058824F, 0.47058824F, 1.00F);

		// set condition 1
		commonConditionClear = commonCondition1Clear && commonCondition2Clear && commonCondition3Clear;
		if(commonCondition1Clear)
		{
			commonCondition1CompleteSprite.enabled = true;
			commonCondition1Sprite.spriteName = "ico_closeness4_on";
			CommonCondition1TagLabel.color = labelEnabledColor;
		}
		else
		{
			commonCondition1CompleteSprite.enabled = false;
			commonCondition1Sprite.spriteName = "ico_closeness4_off";
			CommonCondition1TagLabel.color = labelDisabledColor;
		}

		// set condition 2
		if(commonCondition2Clear)
		{
			commonCondition2CompleteSprite.enabled = true;
			commonCondition2Sprite.spriteName = "ico_good_on";
			CommonCondition2TagLabel.color = labelEnabledColor;
		}
		else
		{
			commonCondition2CompleteSprite.enabled = false;
			commonCondition2Sprite.spriteName = "ico_good_off";
			CommonCondition2TagLabel.color = labelDisabledColor;
		}

		// set condition 3
		if(commonCondition3Clear)
		{
			commonCondition3CompleteSprite.enabled = true;
			commonCondition3Sprite.spriteName = "ico_swimwear_on";
			CommonCondition3TagLabel.color = labelEnabledColor;
		}
		else
		{
			commonCondition3CompleteSprite.enabled = false;
			commonCondition3Sprite.spriteName = "ico_swimwear_off";
			CommonCondition3TagLabel.color = labelDisabledColor;
		}		

		S_GirlExpansionCritSet limitSet = null;

		// Starts true, so it stays true when no criteria set targets the next rarity or when the
		// matching set has no criteria.
		specificConditionClear = true;
		for(int i=0; i<basicGirlInfo.SGirlExpansionCritSetCount ; ++i)
		{
			S_GirlExpansionCritSet set = basicGirlInfo.GetSGirlExpansionCritSet(i);
			// Only the first set whose TargetRarity is one above the current rarity is used; later
			// matches are ignored.
			if(set.TargetRarity == myGirlInfo.Rarity+1)
			{
				limitSet = set;
				break;
			}
		}

		// Without a match, the old cells and the old expansionCoin are left as they were.
		if(limitSet != null)
		{
			// Old cells are destroyed first so that repeated SetData calls don't stack duplicate
			// cells.
			foreach(GirlExpansionCell cell in cellList)
				Destroy(cell.gameObject);
			cellList.Clear();

			for(int i=0 ; i<limitSet.SGirlExpansionCritCount ; ++i)
			{
				S_GirlExpansionCrit crit = limitSet.GetSGirlExpansionCrit(i);
				GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/GirlExpansionCell")) as GameObject;
				obj.transform.parent = scrollView.transform;
				obj.transform.localScale = Vector3.one;
				// Cells step down 78 units from y 216: cell 0 at 216, cell 1 at 138, cell 2 at 60.
				obj.transform.localPosition = new Vector3(0, 216 - 78 * i, 0);
				GirlExpansionCell cell = obj.GetComponent<GirlExpansionCell>();
				cell.SetData(myGirlInfo, crit);

				// One uncleared criterion is enough to block the expansion.
				if(cell.GetIsCleared() == false)
					specificConditionClear = false;

				cellList.Add(cell);
			}

			expansionCoin = limitSet.ExpansionCoin;
			// N0 adds group separators for the current culture, e.g. 12500 becomes "12,500"; both
			// buttons show the same cost.
			expansionEnabledCoinLabel.text = expansionCoin.ToString("N0");
			expansionDisabledCoinLabel.text = expansionCoin.ToString("N0");
		}

		// The enabled button is always shown, whatever the conditions; the blocking happens in
		// OnClickExpansion.
		expansionEnabledButton.SetActive(true);
		expansionDisabledButton.SetActive(false);
	}

	private void OnClickExpansion()
	{
		// Checked in order: unmet conditions first, then the coin balance, and only then the
		// request is sent.
		if(!commonConditionClear || !specificConditionClear)
		{
			// Each unmet condition adds its own "\n-" line. Example: if only condition 2 and the
			// specific criteria fail, the alert lists two lines.
			string descString = GameData.Instance.GetGameText("popup_unavailable_girl_expansion") + "\n";
			string detailDescString = string.Empty;
			if(!commonCondition1Clear)
				detailDescString += "\n-" + GameData.Instance.GetGameText("GirlExpansionPopup_ConditionLabel");
			if(!commonCondition2Clear)
				detailDescString += "\n-" + GameData.Instance.GetGameText("GirlExpansionPopup_ConditionLabel_0");
			if(!commonCondition3Clear)
				detailDescString += "\n-" + GameData.Instance.GetGameText("GirlExpansionPopup_ConditionLabel_1");
			if(!specificConditionClear)
				detailDescString += "\n-" + GameData.Instance.GetGameText("additional_condition");

			detailDescString = CommonFunction.MakeNGUIColorString(detailDescString, new Color(0.9921569F, 0.9176471F, 0.8549020F, 1.0F));

			PopupManager.GetInstance().AddOneButtonCommonMPopup(
			                                                            OneButtonCommonPopup.TITLE_TYPE.ICON, 
			                                                            "ico_alert", 
			                                                            descString + detailDescString,
			                                                            GameData.Instance.GetGameText("popup_common_ok"),
			                                                            null,
			                                                            Vector3.zero);
		}
		else if(GameData.Instance.user.UserInfo.Coin < expansionCoin)
		{
			// Reached only when every condition holds but the coin balance is below the cost from
			// the last SetData.
			PopupManager.GetInstance().AddCommonPopup("", CommonPopup.ICONTYPE.NONE,
			                                          GameData.Instance.GetGameText("buy_coin"),
			                                          GameData.Instance.GetGameText("popup_common_move"),
			                                          GameData.Instance.GetGameText("popup_common_cancel"),
			                                          delegate(bool goToStore)
			{
				// Move opens the store on the CASH tab, or refocuses it if a store popup already
				// exists; Cancel calls SendSpotSaleType(1).
				if(goToStore)
				{
					if(PopupManager.GetInstance().storePopup == null)
					{
						PopupManager.GetInstance().AddStorePopup((int)InsideEnums.ITEM_CATEGORY.CASH, false);
					}
					else
						PopupManager.GetInstance().storePopup.SetTapFocus((int)InsideEnums.ITEM_CATEGORY.CASH, 0f);
				}
				else
					GameData.Instance.SendSpotSaleType(1);
			});
		}
		else
		{
			// The answer comes back through OnGirlRarityExpandAns.
			Session.Instance._.Send(MsgGirlRarityExpandReq.CreateBuilder().SetGirlInfo(MyGirlInfo.CreateBuilder().SetGirlid(girlID)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate { GameData.Instance.NetworkTimeout(false); }, null);
		}
	}

	private void OnClickClose()
	{
		Close();
	}

	public void OnGirlExpansionInfoAns(MsgGirlExpansionInfoAns msg)
	{
		// Recomputes the whole view from GameData.
		SetData();
	}

	public void OnGirlExpansionCritClearAns(MsgGirlExpansionCritClearAns msg)
	{
		// A cleared criterion can change the cells and flags, so the view is rebuilt.
		SetData();
	}

	public void OnGirlRarityExpandAns(MsgGirlRarityExpandAns msg)
	{
		// Switches scenes only when the fitting room isn't already the current one;
		// fittingRoomGirlID is set before GoToNextScene is called.
		if(MainsceneUIManager.GetInstance().GetCurrentSubSceneType() != SUB_SCENES.FITTING_ROOM)
		{
			GameData.Instance.fittingRoomGirlID = girlID;
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.FITTING_ROOM);
		}

		SSFittingRoom subScene = (SSFittingRoom) MainsceneUIManager.GetInstance().GetSubScene((int)SUB_SCENES.FITTING_ROOM);
		// The result is shown only if the fitting room sub-scene can be found; the popup closes
		// either way.
		if(subScene != null)
			subScene.ShowGirlExpansionResult(msg);

		Close();
	}
}
