/*
 * Offers two ways to end a girl's date cooldown early: paying cash for the time left, or spending
 * one item of type 60001. SetPopup must run first, as it stores the girl ID and the item looked up
 * there. Both paths put the girl ID and a date proposal request carrying the chosen cost into
 * GameData, then move to the date map scene and close.
 */
using UnityEngine;

public class DateCooltimePopup : Popup
{
	[SerializeField]
	private UILabel cashLabel;

	[SerializeField]
	private UILabel itemNeedNumLabel;

	[SerializeField]
	private UILabel itemHaveNumLabel;

	[SerializeField]
	private UITexture itemTexture;

	[SerializeField]
	private GameObject itemButton;

	private int itemTotalNum;

	private ItemInfo itemInfo;

	private int girlID = -1;

	public void SetPopup(int _girlID)
	{
		girlID = _girlID;
		itemTexture.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(60001).Build());
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		double coolTimeLeft = myGirlInfo.DateCoolTime - Session.Instance.GetServerTime();
		// The cost is the per-step reset cost times each started 900-second block left. For
		// example, 1000 seconds at a cost of 5 give ceil(1.11) = 2 blocks, so 10.
		int resetCost = myGirlInfo.DateCoolTimeResetCost * Mathf.CeilToInt((float)coolTimeLeft / 900f);
		cashLabel.text = resetCost.ToString("N0");
		int itemNeedNum = 1;
		itemNeedNumLabel.text = "/" + itemNeedNum;
		itemInfo = GameData.Instance.GetItemInfoByType(60001);
		// With no item of that type, itemTotalNum stays 0 and the item button is disabled, as one
		// item is needed.
		if (itemInfo != null)
		{
			itemTotalNum = itemInfo.StackNum;
		}
		itemHaveNumLabel.text = itemTotalNum.ToString();
		CommonFunction.SetButtonEnabled(itemButton, itemTotalNum >= itemNeedNum);
	}

	private void OnClickClose()
	{
		Close();
	}

	private void OnClickCash()
	{
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		// The cost is worked out again from the current server time rather than reused from
		// SetPopup, since the time left has dropped since then.
		double coolTimeLeft = myGirlInfo.DateCoolTime - Session.Instance.GetServerTime();
		int resetCost = myGirlInfo.DateCoolTimeResetCost * Mathf.CeilToInt((float)coolTimeLeft / 900f);
		// Without enough cash, a common popup offers the store; accepting opens it, and the date
		// is not started either way.
		if (GameData.Instance.user.UserInfo.Cash < resetCost)
		{
			PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bMoveToStore)
			{
				if (bMoveToStore)
				{
					PopupManager.GetInstance().AddStorePopup(6);
				}
			});
			return;
		}
		UXAudio.OnCashDown();
		GameData.Instance.dateGirlID = girlID;
		GameData.Instance.dateProposeReq = MsgDateProposeReq.CreateBuilder().SetGirlInfo(GameData.Instance.GetMyGirlInfo(girlID)).SetCost(Cost.CreateBuilder().SetCash(resetCost))
			.Build();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.DATE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		Close();
	}

	private void OnClickItem()
	{
		GameData.Instance.dateGirlID = girlID;
		// The item cost uses the itemInfo cached by SetPopup.
		GameData.Instance.dateProposeReq = MsgDateProposeReq.CreateBuilder().SetGirlInfo(GameData.Instance.GetMyGirlInfo(girlID)).SetCost(Cost.CreateBuilder().SetItem(itemInfo))
			.Build();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.DATE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
		Close();
	}
}
