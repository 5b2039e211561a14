/*
 * Shows the player's world tour season result. Start fills the fixed tag texts, and SetPopup fills
 * the title, tier badge, rank points, sponsor bonus, win and loss counts and win rate from the
 * stored result. OnClickGet sends the reward claim request.
 */
using UnityEngine;

public class WorldTourRewardPopup : Popup {
	[SerializeField]
	private UISprite gradeSprite;
	
	[SerializeField]
	private UILabel rankTagLabel;

	[SerializeField]
	private UILabel rankPointTagLabel;

	[SerializeField]
	private UILabel bonusTagLabel;

	[SerializeField]
	private UILabel raceTagLabel;

	[SerializeField]
	private UILabel winTagLabel;

	[SerializeField]
	private UILabel getButtonLabel;
	
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel rankLabel;
	
	[SerializeField]
	private UILabel rankPointLabel;
	
	[SerializeField]
	private UILabel bonusLabel;
	
	[SerializeField]
	private UILabel raceWinLabel;

	[SerializeField]
	private UILabel raceLoseLabel;
	
	[SerializeField]
	private UILabel winLabel;

	private void Start()
	{
		rankTagLabel.text = GameData.Instance.GetGameText("world_tour_reward_rank");
		
		rankPointTagLabel.text = GameData.Instance.GetGameText("world_tour_reward_rank_point") + " : ";
		bonusTagLabel.text = GameData.Instance.GetGameText("world_tour_spawn") + " : ";
		raceTagLabel.text = GameData.Instance.GetGameText("world_tour_reward_race") + " : ";
		winTagLabel.text = GameData.Instance.GetGameText("matching_win") + " : ";
		getButtonLabel.text = GameData.Instance.GetGameText("world_tour_reward_get");

	}

	/// <summary>
	/// Raises every child panel by the base depth. The loop also raises this object's own panel, so
	/// the last line sets it back.
	/// </summary>
	public void SetDepth() {
		int baseDepth = GetGameObject().GetComponent<UIPanel>().depth;
		
		UIPanel[] panelList = this.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in panelList) {
			panel.depth += baseDepth;
		}
		
		GetComponent<UIPanel>().depth = baseDepth;
	}

	public void SetPopup()
	{
		WorldTourRecord worldTourRecord = GameData.Instance.user.MyWorldTourResult;
		// Sprite names count tiers from zero while RankTier counts from one, so RankTier 3 uses
		// tier_2.
		gradeSprite.spriteName = "tier_" + (worldTourRecord.RankTier-1);

		// The title comes from WorldTourResult, while the figures below come from
		// MyWorldTourResult.
		if( GameData.Instance.user.WorldTourResult.HasIsPreSeason && GameData.Instance.user.WorldTourResult.IsPreSeason ) {
			titleLabel.text = GameData.Instance.GetGameText( "world_tour_pretitle" );
		}
		else {
			string monthText = GameData.Instance.GetGameText("month_" + GameData.Instance.user.WorldTourResult.Month) + " " + GameData.Instance.user.WorldTourResult.Year;
			titleLabel.text = string.Format( GameData.Instance.GetGameText("world_tour_title"), monthText ) + " " +
				GameData.Instance.GetGameText("world_tour_season _" + GameData.Instance.user.WorldTourResult.Season);
		}

		rankLabel.text = GameData.Instance.GetGameText("world_tour_tier_" + worldTourRecord.RankTier) + worldTourRecord.RankTierGrade.ToString();
		// The rank points shown are the sum of the PvP, charm and car points.
		int rankpoint = worldTourRecord.PvpPoint + worldTourRecord.CharmPoint + worldTourRecord.CarPoint;
		rankPointLabel.text = rankpoint.ToString("N0");
		bonusLabel.text = worldTourRecord.SponsorBonus.ToString("N0");
		raceWinLabel.text = worldTourRecord.WinCount + GameData.Instance.GetGameText("world_tour_win");
		raceLoseLabel.text = worldTourRecord.LoseCount + GameData.Instance.GetGameText("world_tour_lose");
		// The win rate is cut down to a whole percent: 7 wins and 3 losses give 70, and 2 wins and
		// 1 loss give 66. With no races the division is 0/0, so the value is replaced with 0.
		int winLabelValue = (int)(((float)worldTourRecord.WinCount / ((float)worldTourRecord.WinCount + (float)worldTourRecord.LoseCount)) * 100.0f);
		if (worldTourRecord.WinCount == 0 && worldTourRecord.LoseCount == 0) {
			winLabelValue = 0;
		}
		winLabel.text = winLabelValue.ToString() + "%";
	}
	
	public void OnClickGet() {
		// The request is built with no fields set and is sent through the session.
		Session.Instance._.Send(MsgWorldTourRewardReq.CreateBuilder().Build());
	}
}
