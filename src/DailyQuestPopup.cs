/*
 * Shows the three daily quests with their progress, the reward, the time until the quests reset
 * and a button to claim the reward. SetData reads the counters from user properties and the
 * targets and reward amounts from constant values. It then styles each row and greys the button
 * unless the DQUEST property equals 2. The callback it stores is called when the popup is exited,
 * so SetData must run before OnClickExit. Claiming sends a reward request behind a network loading
 * dialog.
 */
using System;
using UnityEngine;

public class DailyQuestPopup : Popup
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel timeLabel;

	[SerializeField]
	private UILabel quest1NameLabel;

	[SerializeField]
	private UILabel quest2NameLabel;

	[SerializeField]
	private UILabel quest3NameLabel;

	[SerializeField]
	private UILabel quest1CountLabel;

	[SerializeField]
	private UILabel quest2CountLabel;

	[SerializeField]
	private UILabel quest3CountLabel;

	[SerializeField]
	private UILabel questRewardTitleLabel;

	[SerializeField]
	private UILabel questRewardCashLabel;

	[SerializeField]
	private UILabel questRewardCoinLabel;

	[SerializeField]
	private UISprite quest1BGSprite;

	[SerializeField]
	private UISprite quest2BGSprite;

	[SerializeField]
	private UISprite quest3BGSprite;

	[SerializeField]
	private UISprite quest1CheckSprite;

	[SerializeField]
	private UISprite quest2CheckSprite;

	[SerializeField]
	private UISprite quest3CheckSprite;

	[SerializeField]
	private UISprite getRewardSprite;

	[SerializeField]
	private UILabel getRewardLabel;

	private Action callback;

	private bool quest1Cleared;

	private bool quest2Cleared;

	private bool quest3Cleared;

	private float leftTime;

	public void SetDepth()
	{
		int depth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] childPanels = transform.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel childPanel in childPanels)
		{
			childPanel.depth += depth;
		}
		GetComponent<UIPanel>().depth = depth;
	}

	public void SetData(Action _callback)
	{
		callback = _callback;
		titleLabel.text = GameData.Instance.GetGameText("daily_quest");
		quest1NameLabel.text = GameData.Instance.GetGameText("daily_quest_01");
		quest2NameLabel.text = GameData.Instance.GetGameText("daily_quest_02");
		quest3NameLabel.text = GameData.Instance.GetGameText("daily_quest_03");
		questRewardTitleLabel.text = GameData.Instance.GetGameText("quest_reward");
		getRewardLabel.text = GameData.Instance.GetGameText("world_tour_reward_get");
		// The DQUEST property time minus the server time gives the seconds until reset, split into
		// whole hours and remaining minutes. For example, 9000 seconds give 2 hours and (9000 -
		// 7200) / 60 = 30 minutes.
		double resetTime = GameData.Instance.GetPropertyTime("DQUEST");
		double secondsLeft = resetTime - Session.Instance.GetServerTime();
		int hoursLeft = (int)(secondsLeft / 60.0 / 60.0);
		int minutesLeft = (int)((secondsLeft - hoursLeft * 3600) / 60.0);
		timeLabel.text = string.Format(GameData.Instance.GetGameText("daily_quest_time"), hoursLeft, minutesLeft);
		questRewardCashLabel.text = "X" + (int)GameData.Instance.GetVConstNumber("DQUEST_REWARD_CASH", 4.0);
		questRewardCoinLabel.text = "X" + (int)GameData.Instance.GetVConstNumber("DQUEST_REWARD_COIN", 1000.0);
		// The three counters feed the rows in order: race, date and parts upgrade.
		int raceCount = GameData.Instance.GetPropertyInt("DQUEST_RACE");
		int dateCount = GameData.Instance.GetPropertyInt("DQUEST_DATE");
		int partsUpCount = GameData.Instance.GetPropertyInt("DQUEST_PARTSUP");
		int raceMax = (int)GameData.Instance.GetVConstNumber("DQUEST_RACE_MAX", 3.0);
		int dateMax = (int)GameData.Instance.GetVConstNumber("DQUEST_DATE_MAX", 3.0);
		int partsUpMax = (int)GameData.Instance.GetVConstNumber("DQUEST_PARTSUP_MAX", 1.0);
		// Counts are capped at the target, so a race count of 5 against a target of 3 shows 3/3. A
		// quest counts as cleared once its capped count reaches the target, so a target of 0 is
		// cleared at once.
		int raceProgress = Mathf.Min(raceCount, raceMax);
		int dateProgress = Mathf.Min(dateCount, dateMax);
		int partsUpProgress = Mathf.Min(partsUpCount, partsUpMax);
		quest1Cleared = raceProgress >= raceMax;
		quest2Cleared = dateProgress >= dateMax;
		quest3Cleared = partsUpProgress >= partsUpMax;
		quest1CountLabel.text = raceProgress + "/" + raceMax;
		quest2CountLabel.text = dateProgress + "/" + dateMax;
		quest3CountLabel.text = partsUpProgress + "/" + partsUpMax;
		// A cleared row turns its count orange, shows its check and swaps the background to
		// quest_list2 with sliced parts. An uncleared row hides the check and uses tiled parts,
		// but keeps its sprite name and label colour.
		if (quest1Cleared)
		{
			quest1CountLabel.color = new Color(0.9843137f, 0.627451f, 0.03529412f);
			quest1CheckSprite.enabled = true;
			quest1BGSprite.spriteName = "quest_list2";
			quest1BGSprite.topType = UIBasicSprite.AdvancedType.Sliced;
			quest1BGSprite.bottomType = UIBasicSprite.AdvancedType.Sliced;
			quest1BGSprite.centerType = UIBasicSprite.AdvancedType.Sliced;
		}
		else
		{
			quest1CheckSprite.enabled = false;
			quest1BGSprite.topType = UIBasicSprite.AdvancedType.Tiled;
			quest1BGSprite.bottomType = UIBasicSprite.AdvancedType.Tiled;
			quest1BGSprite.centerType = UIBasicSprite.AdvancedType.Tiled;
		}
		if (quest2Cleared)
		{
			quest2CountLabel.color = new Color(0.9843137f, 0.627451f, 0.03529412f);
			quest2CheckSprite.enabled = true;
			quest2BGSprite.spriteName = "quest_list2";
			quest2BGSprite.topType = UIBasicSprite.AdvancedType.Sliced;
			quest2BGSprite.bottomType = UIBasicSprite.AdvancedType.Sliced;
			quest2BGSprite.centerType = UIBasicSprite.AdvancedType.Sliced;
		}
		else
		{
			quest2CheckSprite.enabled = false;
			quest2BGSprite.topType = UIBasicSprite.AdvancedType.Tiled;
			quest2BGSprite.bottomType = UIBasicSprite.AdvancedType.Tiled;
			quest2BGSprite.centerType = UIBasicSprite.AdvancedType.Tiled;
		}
		if (quest3Cleared)
		{
			quest3CountLabel.color = new Color(0.9843137f, 0.627451f, 0.03529412f);
			quest3CheckSprite.enabled = true;
			quest3BGSprite.spriteName = "quest_list2";
			quest3BGSprite.topType = UIBasicSprite.AdvancedType.Sliced;
			quest3BGSprite.bottomType = UIBasicSprite.AdvancedType.Sliced;
			quest3BGSprite.centerType = UIBasicSprite.AdvancedType.Sliced;
		}
		else
		{
			quest3CheckSprite.enabled = false;
			quest3BGSprite.topType = UIBasicSprite.AdvancedType.Tiled;
			quest3BGSprite.bottomType = UIBasicSprite.AdvancedType.Tiled;
			quest3BGSprite.centerType = UIBasicSprite.AdvancedType.Tiled;
		}
		// Any DQUEST value other than 2 greys the button and turns off its parent's collider.
		if (GameData.Instance.GetPropertyInt("DQUEST") != 2)
		{
			getRewardLabel.color = new Color(0.47058824f, 0.47058824f, 0.47058824f);
			getRewardSprite.spriteName = "btn1_gray";
			getRewardSprite.transform.parent.gameObject.collider.enabled = false;
		}
	}

	private void Update()
	{
		leftTime -= Time.deltaTime;
	}

	private void OnClickExit()
	{
		callback();
		Close();
	}

	private void OnClickGetReward()
	{
		// All three quests must be cleared before the request goes out. A 10-second loading dialog
		// calls NetworkTimeout(false) if it runs out, and the button is greyed so the request
		// cannot be sent twice.
		if (quest1Cleared && quest2Cleared && quest3Cleared)
		{
			Session.Instance._.Send(MsgGetDailyQuestRewardReq.CreateBuilder().Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
			{
				GameData.Instance.NetworkTimeout(false);
			});
			getRewardLabel.color = new Color(0.47058824f, 0.47058824f, 0.47058824f);
			getRewardSprite.spriteName = "btn1_gray";
			getRewardSprite.transform.parent.gameObject.collider.enabled = false;
		}
	}
}
