/*
 * Shows a finished weekly race season: its end date, the top ten ranks in detail cells and three
 * further times, and requests that season's reward on demand.
 */
using UnityEngine;
using System;

public class WeeklyRaceResultDetailWindow : MonoBehaviour
{
	[SerializeField]
	private SSWeeklyRace ssWeeklyRace;
	
	[SerializeField]
	private UILabel expiredTimeLabel;
	
	[SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private WeeklyRaceResultCell raceResultCell;
	
	[SerializeField]
	private WeeklyRaceResultDetailCell[] weeklyRaceResultDetailCellArray;
	
	[SerializeField]
	private UILabel[] extraRecordLabelArray;
	
	private WRaceSet wRaceSet;
	
	public void SetData(WRace.Types.EnumWRaceType type, WRaceSet _wRaceSet)
	{
		wRaceSet = _wRaceSet;
		
		if (wRaceSet != null)
		{
			// EndDate counts seconds after the Unix epoch; ToLocalTime treats this
			// unspecified-kind DateTime as UTC, giving the player's local date.
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			dateTime = dateTime.AddSeconds(wRaceSet.EndDate).ToLocalTime();
			
			expiredTimeLabel.text = string.Format(GameData.Instance.GetGameText("time_yy_mm_dd"), dateTime.Year.ToString(), dateTime.Month.ToString(), dateTime.Day.ToString());
		}
		
		WRace wRace = GameData.Instance.GetResultWRace(type);
		
		if (wRace != null)
		{
			for (int i = 0; i < 10; ++i)
			{
				WRank wRank = null;
				if (i < wRace.RankCount)
				{
					wRank = wRace.GetRank(i);
				}
				weeklyRaceResultDetailCellArray[i].SetData(wRank);
			}
			
			for (int i = 0; i < 3; ++i)
			{
				int rank = 10 + i;
				// Indices 10 to 12 show only a time: with RankCount 11, the first label gets index
				// 10 to three decimals and the other two show "-".
				if (rank < wRace.RankCount)
				{
					WRank wRank = wRace.GetRank(rank);
					extraRecordLabelArray[i].text = wRank.TimeRecord.ToString("F3");
				}
				else
				{
					extraRecordLabelArray[i].text = "-";
				}
			}
		}
	}
	
	void OnClickGetReward()
	{
		UXAudio.OnTouchSelect();
		
		MsgWRaceRewardReq.Builder msg = MsgWRaceRewardReq.CreateBuilder();
		// Needs the non-null WRaceSet kept by SetData; the loading dialog reports a network
		// timeout after 10 seconds.
		msg.SetWSeasonId(wRaceSet.WSeasonId);
		
		Session.Instance._.Send(msg.Build());

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() { GameData.Instance.NetworkTimeout(false); });		
		
		ssWeeklyRace.ShowWeeklyRaceDetail();
	}
}
