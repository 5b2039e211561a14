/*
 * Builds the weekly race ranking reward popup. For each reward row it resets the coin and cash
 * labels to zero and looks up that row's reward range for the current week, race and row. It then
 * writes coin and cash amounts into those labels, and adds an InvenItem icon for each other
 * reward, placed left to right. Every icon is kept in itemList so DestroyDynamicObject can remove
 * them before a refill and on close. Update opens a tooltip link popup when a new touch lands on
 * an icon, and the flag allows only one tooltip at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyRaceRewardPopup : Popup
{
	#region attribute
	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private GameObject[] rewardObjectArray = null;

	// item info
	[SerializeField]
	private GameObject itemInfoObject = null;
	[SerializeField]
	private UILabel itemNameLabel = null;
	[SerializeField]
	private UISprite itemBGSprite = null;

	// sending item info message
	private bool bOpenTooltipLinkPopup = false;
	/// <summary>
	/// Last frame's touch count, so Update reacts only on the frame a touch begins and not on every
	/// frame it is held.
	/// </summary>
	private int prevTouchCount = 0;
	#endregion

	#region local variable
	/// <summary>
	/// Owns every icon created by SetPopup. Entries live until DestroyDynamicObject destroys their
	/// GameObjects and clears the list.
	/// </summary>
	List<InvenItem> itemList = new List<InvenItem>();
	#endregion
	#region member method
	public void SetPopup(WRace wRace)
	{
		// The race enum name, minus its first five characters and lowercased, forms the race-name
		// text key; a name shorter than five characters makes Substring throw.
		titleLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_ranking_reward"), GameData.Instance.GetGameText("weeklyrace_" + ((WRace.Types.EnumWRaceType)wRace.WRaceId).ToString().Substring(5).ToLower()));

		// Removes icons from a previous call so repeated SetPopup calls do not stack icons on the
		// rows.
		DestroyDynamicObject();

		transform.localPosition = new Vector3(0, 0, 0);
		// The week cycles through 1..max: with a max of 4 and season 9, 9 % 4 + 1 gives week 2.
		int nWeek = (wRace.WSeasonId % GameData.Instance.GetMaxWeeklyRaceRewardWeek()) + 1;
		for (int i = 0; i < rewardObjectArray.Length; i++)
		{
			// Reset to "0" so a row with no coin reward does not keep a previous amount.
			Transform Child = rewardObjectArray[i].transform.FindChild("coin");
			if (Child != null)
				Child.GetComponentInChildren<UILabel>().text = "0";

			Child = rewardObjectArray[i].transform.FindChild("cash");
			if (Child != null)
				Child.GetComponentInChildren<UILabel>().text = "0";

			int nStartIndex;
			int nEndIndex;
			// The row index is passed 1-based; the loop below reads rewards at indices
			// start..end-1, so end is exclusive.
			GameData.Instance.FindWeeklyRaceReward(nWeek, wRace.WRaceId, i + 1, out nStartIndex, out nEndIndex);

			int nRewardCount = nEndIndex - nStartIndex;
			int nLimitCount = (i < 4 ? 4 : 2);
			int nDispRewardCount = Mathf.Min(nLimitCount, nRewardCount);

			// Icons start at x = 290 in the row, and nDrawPosX accumulates each icon's span.
			int nStartDrawPosX = 290;
			int nDrawPosX = 0;
			int nWidth = 70;
			int nHeight = 70;
			for (int j = 0; j < nRewardCount; j++)
			{
				S_WeeklyRaceReward weeklyRaceReward = GameData.Instance.GetWeeklyRaceReward(nStartIndex + j);
				S_Item itemType = GameData.Instance.GetItemType(weeklyRaceReward.Reward);

				ItemInfo item = ItemInfo.CreateBuilder()
					.SetCategory(itemType.Category)
					.SetItemtype(weeklyRaceReward.Reward)
					.SetStackNum(weeklyRaceReward.Amount)
					.Build();

				// These two item types get no icon; their amount goes into the coin or cash label
				// with digit grouping (15000 becomes "15,000"), and a later match in the same row
				// overwrites it.
				if (item.Itemtype == 61001)
				{
					Child = rewardObjectArray[i].transform.FindChild("coin");
					if (Child != null)
						Child.GetComponentInChildren<UILabel>().text = String.Format("{0:#,0}", item.StackNum);
				}
				else if (item.Itemtype == 61002)
				{
					Child = rewardObjectArray[i].transform.FindChild("cash");
					if (Child != null)
						Child.GetComponentInChildren<UILabel>().text = String.Format("{0:#,0}", item.StackNum);
				}
				else
				{
					Texture texture = GameData.Instance.GetItemTexture(item);
					// Width keeps the texture's aspect at height 70: a 140×70 texture gives ratio
					// 2 and width 140.
					float fRatio = (float)texture.width / (float)texture.height;

					nWidth = (int)(fRatio * nHeight);

					GameObject goInvenItem = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/InvenItem")) as GameObject;
					goInvenItem.transform.parent = rewardObjectArray[i].transform;
					goInvenItem.transform.localScale = Vector3.one;
					// The (width − 70)/2 term shifts wide icons right. With width 140, the first
					// icon sits at 290 + 0 + 35 = 325 and nDrawPosX grows by 140 + 15 + 35 = 190.
					goInvenItem.transform.localPosition = new Vector3(nStartDrawPosX + nDrawPosX + (nWidth - 70) * 0.5f, 0f, 0f);
					nDrawPosX += (nWidth + 15 + (int)((nWidth - 70) * 0.5f));

					InvenItem invenItem = goInvenItem.GetComponent<InvenItem>();
					invenItem.SetData(null, item);
					invenItem.SetSize(nWidth, nHeight);
					invenItem.SetDragEnable(false);
					invenItem.SetPerformanceLabel(string.Empty);

					itemList.Add(invenItem);
				}
			}
		}

		itemInfoObject.SetActive(false);
	}

	/// <summary>
	/// Destroys the GameObjects of all tracked icons and empties the list, so the list never holds
	/// destroyed entries.
	/// </summary>
	void DestroyDynamicObject()
	{
		foreach (InvenItem goItem in itemList)
			Destroy(goItem.gameObject);
		itemList.Clear();
	}

	/// <summary>
	/// Opens a tooltip for the touched icon's item only when none is open. The callback clears the
	/// flag when that tooltip closes.
	/// </summary>
	void SetItemInfoObject(InvenItem invenItem)
	{
		if (invenItem != null)
		{
			ItemInfo itemInfo = invenItem.GetItemInfo();

			if (bOpenTooltipLinkPopup == false)
			{
				PopupManager.GetInstance().AddTooltipLinkPopup(itemInfo,
					delegate()
					{
						bOpenTooltipLinkPopup = false;
					});
				bOpenTooltipLinkPopup = true;
			}
		}
	}
	#endregion




	#region callback
	/// <summary>
	/// Icons are destroyed before Close so none outlive the popup.
	/// </summary>
	void OnClickClose()
	{
		DestroyDynamicObject();
		Close(true);
	}
	#endregion

	#region MonoBehavior callback
	void Update()
	{
		// check tooltip item info message
		InvenItem invenItem = null;

		// Only the first frame of a touch counts (previous count 0). The hovered object must carry
		// an InvenItem to trigger a tooltip.
		if (UICamera.touchCount > 0 && prevTouchCount == 0 && UICamera.hoveredObject != null)
		{
			invenItem = UICamera.hoveredObject.GetComponent<InvenItem>();
		}
		prevTouchCount = UICamera.touchCount;

		if (invenItem != null)
		{
			SetItemInfoObject(invenItem);
		}
		else
		{
			// On any frame without a new icon touch, the item info object is hidden.
			if (itemInfoObject.activeSelf == true)
				itemInfoObject.SetActive(false);
		}
	}
	#endregion
}
