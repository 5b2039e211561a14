/*
 * Shows the free world tour reward list. Start fills the month/year title, the six tier labels and
 * the reward tag. It then passes the cash and coin amounts read from VConst (defaults 50 and
 * 15000) to SetReward, which shows each amount tag only when the amount is positive. SetDepth
 * raises child panel depths by this popup's panel depth, and SetUnrankerComment can replace the
 * sixth tier text.
 */
using UnityEngine;

public class WorldTourFreeRewardListPopup : Popup
{
	#region attribute
	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private UILabel[] tierLabel = null;

	[SerializeField]
	private UILabel rewardTagLabel = null;
	[SerializeField]
	private UISprite cashTagSprite = null;
	[SerializeField]
	private UILabel cashTagLabel = null;
	[SerializeField]
	private UISprite coinTagSprite = null;
	[SerializeField]
	private UILabel coinTagLabel = null;
	#endregion

	#region member method
	void Start()
	{
		WorldTourInfo wti = GameData.Instance.user.WorldTour;
		// The month key is "month_" plus the month number, followed by a space and the year
		// number.
		string monthText = GameData.Instance.GetGameText("month_" + wti.Month) + " " + wti.Year;
		titleLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_free_title"), monthText);

		rewardTagLabel.text = GameData.Instance.GetGameText("world_tour_free_reward");
		// tierLabel must hold at least six labels; indices 0–5 are written here.
		tierLabel[0].text = GameData.Instance.GetGameText("world_tour_tier_1");
		tierLabel[1].text = GameData.Instance.GetGameText("world_tour_tier_2");
		tierLabel[2].text = GameData.Instance.GetGameText("world_tour_tier_3");
		tierLabel[3].text = GameData.Instance.GetGameText("world_tour_tier_4");
		tierLabel[4].text = GameData.Instance.GetGameText("world_tour_tier_5");
		// Start runs before the first frame, after code that calls SetUnrankerComment right after
		// creation, so such an earlier call is overwritten here.
		tierLabel[5].text = GameData.Instance.GetGameText("world_tour_free_tier_6_context");

		// 보상의 양을 Vconst에서 받아옴
		SetReward(
			(float)GameData.Instance.GetVConstNumber("FreeWorldTourRewardCash", 50.0)
			, (float)GameData.Instance.GetVConstNumber("FreeWorldTourRewardCoin", 15000.0)
			);
	}

	/// <summary>
	/// The base depth comes from GetGameObject()'s panel. With base 10, a child panel at depth 2
	/// ends at 12; inactive children are skipped.
	/// </summary>
	public void SetDepth()
	{
		int EventListDepth = GetGameObject().GetComponent<UIPanel>().depth;

		// 각 object layer 조정
		UIPanel[] uiPanels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel uiPanel in uiPanels)
		{
			uiPanel.depth += EventListDepth;
		}

		// The loop also shifted this object's own panel, so it is set back to exactly the base
		// depth.
		GetComponent<UIPanel>().depth = EventListDepth;
	}
	#endregion

	#region callback
	void OnClickClose()
	{
		Close(true);
	}
	#endregion

	#region MonoBehavior callback

	/// <summary>
	/// tier 6 레이블 설정
	/// </summary>
	/// <param name="info"></param>
	public void SetUnrankerComment(string info)
	{
		if(tierLabel[5] != null)
		{
			tierLabel[5].text = info;
		}
	}

	/// <summary>
	/// 무료 보상 리스트 보여줄때 보상 버튼에 있는 보상 양을 표시함. 값이 있는 것만 보여줌
	/// $!FreeWorldTourRewardCash! 말고 숫자 타입으로 전달
	/// </summary>
	/// <param name="cash">cash.VConst에 있는 숫자</param>
	/// <param name="coin">coin.VConst에 있는 숫자</param>
	public void SetReward(float cash, float coin)
	{
		// cash 숫자 부분
		if (cash > 0.0F)
		{
			// The float prints without grouping: 50 shows as "50", and a fractional VConst value
			// keeps its decimals.
			cashTagSprite.enabled = true;
			cashTagLabel.enabled = true;
			cashTagLabel.text = cash.ToString();
		}
		else
		{
			cashTagSprite.enabled = false;
			cashTagLabel.enabled = false;
		}

		// coin 숫자 부분
		if (coin > 0.0F)
		{
			coinTagSprite.enabled = true;
			coinTagLabel.enabled = true;
			// Coin is truncated, then grouped: 15000.7 shows as "15,000".
			int coinAmount = (int)coin;
			coinTagLabel.text = coinAmount.ToString("#,##0");
		}
		else
		{
			coinTagSprite.enabled = false;
			coinTagLabel.enabled = false;
		}
	}
	#endregion
}
