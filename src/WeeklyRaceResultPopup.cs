/*
 * Weekly race result summary. SetPopup keeps the result set, shows its end date, and fills four
 * cells in the fixed order B, BP, P, PA. The buttons close the popup, open a tier detail popup
 * chosen by the button's object name, or send a reward request for the set's season id behind a
 * network loading dialog. OnWRaceRewardAns plays the reward effect when a reward is present and
 * then closes.
 */
using UnityEngine;

public class WeeklyRaceResultPopup : Popup {
	
	// Top

	[SerializeField]
	private UILabel expiredTimeLabel;
	
	// Middle
	
	[SerializeField]
	private WeeklyRaceResultCell[] weeklyRaceResultCellArray;
	
	private WRaceSet wRaceSet;
	
	public void SetPopup(WRaceSet _wRaceSet)
	{
		// Kept so OnClickGetReward can read WSeasonId later, which means SetPopup with a non-null
		// set must come first.
		wRaceSet = _wRaceSet;
		
		if(wRaceSet != null)
		{
			// Set Expire Date
			System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			dateTime = dateTime.AddSeconds(wRaceSet.EndDate).ToLocalTime();
			expiredTimeLabel.text = string.Format(GameData.Instance.GetGameText("time_yy_mm_dd"), dateTime.Year.ToString(), dateTime.Month.ToString(), dateTime.Day.ToString());
			
			// Set Race Result Cell
			weeklyRaceResultCellArray[0].SetData(GameData.Instance.GetResultWRace(WRace.Types.EnumWRaceType.WRACE_B), GameData.Instance.GetResultMyWRank(WRace.Types.EnumWRaceType.WRACE_B));
			weeklyRaceResultCellArray[1].SetData(GameData.Instance.GetResultWRace(WRace.Types.EnumWRaceType.WRACE_BP), GameData.Instance.GetResultMyWRank(WRace.Types.EnumWRaceType.WRACE_BP));
			weeklyRaceResultCellArray[2].SetData(GameData.Instance.GetResultWRace(WRace.Types.EnumWRaceType.WRACE_P), GameData.Instance.GetResultMyWRank(WRace.Types.EnumWRaceType.WRACE_P));
			weeklyRaceResultCellArray[3].SetData(GameData.Instance.GetResultWRace(WRace.Types.EnumWRaceType.WRACE_PA), GameData.Instance.GetResultMyWRank(WRace.Types.EnumWRaceType.WRACE_PA));
		}
	}
	
	private void OnClickClose()
	{
		Close();
	}
	
	private void OnClickGetReward()
	{
		UXAudio.OnTouchSelect();
		
		MsgWRaceRewardReq message = MsgWRaceRewardReq.CreateBuilder().SetWSeasonId(wRaceSet.WSeasonId).Build();
		Session.Instance.client.Send(message);
		// The callback given with the 10-second load reports a network timeout through GameData.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}
	
	private void OnClickRaceDetail(GameObject gameObject)
	{
		UXAudio.OnTab();
		
		// Button names Race1 to Race4 map to B, BP, P and PA, the same order as the cells; any
		// other name does nothing.
		if(gameObject.name.Equals("Race1Button")) PopupManager.GetInstance().AddWeeklyRaceResultDetailPopup(WRace.Types.EnumWRaceType.WRACE_B);
		else if(gameObject.name.Equals("Race2Button")) PopupManager.GetInstance().AddWeeklyRaceResultDetailPopup(WRace.Types.EnumWRaceType.WRACE_BP);
		else if(gameObject.name.Equals("Race3Button")) PopupManager.GetInstance().AddWeeklyRaceResultDetailPopup(WRace.Types.EnumWRaceType.WRACE_P);
		else if(gameObject.name.Equals("Race4Button")) PopupManager.GetInstance().AddWeeklyRaceResultDetailPopup(WRace.Types.EnumWRaceType.WRACE_PA);
	}

	public void OnWRaceRewardAns(MsgWRaceRewardAns msg)
	{
		if(msg.HasRewardInfo)
		{
			// The completion callback is empty. The popup closes whether or not a reward was
			// included.
			GameData.Instance.EffectReward(msg.RewardInfo, (bool isSkip) => {
			}, false, false, msg.RewardInfo.ContainerGrade);
		}

		Close();
	}
}
