/*
 * Detail popup for a single race tier. SetPopup uses the user's cached result set for the end date
 * and the summary cell, and builds the title from a template plus the tier name. From the race
 * result it then fills ten ranking rows and the times for ranks 11 to 13.
 */
using UnityEngine;

public class WeeklyRaceResultDetailPopup : Popup {
	
	// Top

	[SerializeField]
	private UILabel expiredTimeLabel;
	
	// Middle

	[SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private WeeklyRaceResultCell raceResultCell;
	
	[SerializeField]
	private WeeklyRaceResultDetailCell[] weeklyRaceResultDetailCellArray;

	// Bottom

	[SerializeField]
	private UILabel[] extraRecordLabelArray;

	public void SetPopup(WRace.Types.EnumWRaceType type)
	{
		WRaceSet cache = GameData.Instance.user.WraceResult;
		if(null != cache)
		{
			System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			// EndDate is read as seconds since 1970. The constructed DateTime has unspecified
			// kind, so ToLocalTime treats it as UTC; 86400 would be 2 January 1970 UTC.
			dateTime = dateTime.AddSeconds(cache.EndDate).ToLocalTime();
			
			expiredTimeLabel.text = string.Format(GameData.Instance.GetGameText("time_yy_mm_dd"), dateTime.Year.ToString(), dateTime.Month.ToString(), dateTime.Day.ToString());
			
			// Set Race Result Cell
			raceResultCell.SetData(GameData.Instance.GetResultWRace(type), GameData.Instance.GetResultMyWRank(type));
		}
		
		// Set New Texts
		switch(type)
		{
		case WRace.Types.EnumWRaceType.WRACE_B:
			titleLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_result"), GameData.Instance.GetGameText("weeklyrace_beginner"));
			break;
		case WRace.Types.EnumWRaceType.WRACE_BP:
			titleLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_result"), GameData.Instance.GetGameText("weeklyrace_expert"));
			break;
		case WRace.Types.EnumWRaceType.WRACE_P:
			titleLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_result"), GameData.Instance.GetGameText("weeklyrace_master"));
			break;
		case WRace.Types.EnumWRaceType.WRACE_PA:
			titleLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_result"), GameData.Instance.GetGameText("weeklyrace_champion"));
			break;
		}
		
		// Rows are filled whether or not the cached set exists, since the race is fetched again
		// here.
		WRace wRace = GameData.Instance.GetResultWRace(type);
		if(wRace != null)
		{
			// Set Record Cell
			for(int i = 0; i < 10; ++i)
			{
				WRank wRank = null;
				
				// Rows past RankCount receive null and show their placeholder. With RankCount 7,
				// rows 7 to 9 are empty.
				if(i < wRace.RankCount)
				{
					wRank = wRace.GetRank(i);
				}
				
				weeklyRaceResultDetailCellArray[i].SetData(wRank);
			}
			
			// Set Pre-Next Record
			for(int i = 0; i < 3; ++i)
			{
				// Indices 10 to 12 are the 11th to 13th places and are shown as times only; a
				// missing place shows "-".
				int index = 10 + i;
				if(index < wRace.RankCount)
				{
					WRank wRank = wRace.GetRank(index);
					extraRecordLabelArray[i].text = wRank.TimeRecord.ToString("F3");
				}
				else
				{
					extraRecordLabelArray[i].text = "-";
				}
			}
		}
	}
	
	private void OnClickClose()
	{
		Close();
	}
}
