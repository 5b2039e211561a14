/*
 * Fills one ranking row from a WRank and lets the player visit that user's showroom through the
 * rank stored by SetData.
 */
using UnityEngine;

public class WeeklyRaceRankingCell : MonoBehaviour
{
	[SerializeField]
	private UILabel rankingLabel;
	
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UILabel bestTimeRecordLabel;
	
	[SerializeField]
	private GameObject visitButton;
	
	[SerializeField]
	private UILabel rankGradeLabel;
	
	private WRank wRank;
	
	public void SetData(WRank _wRank)
	{
		wRank = _wRank;
		
		rankingLabel.text = wRank.Rank.ToString();
		
		string rankGradeKeyString = "rank_place";
		
		// Only ranks 1 to 3 get their own key, e.g. rank 2 reads "rank_place2"; any other rank
		// uses the plain "rank_place" text.
		if (0 < _wRank.Rank && _wRank.Rank < 4)
		{
			rankGradeKeyString += _wRank.Rank;
		}
		
		rankGradeLabel.text = GameData.Instance.GetGameText(rankGradeKeyString);
		
		nameLabel.text = wRank.HasTimeRecord ? wRank.UserName : string.Empty;
		// Name and time appear only when a time record exists; the formatted time plus a trailing
		// space fills the "time_sec" template.
		bestTimeRecordLabel.text = wRank.HasTimeRecord ? string.Format(GameData.Instance.GetGameText("time_sec"), CommonFunction.MakeTimeString((float)wRank.TimeRecord, false) + " ") : string.Empty;
		
		visitButton.SetActive(wRank.HasUserName == true);
	}
	
	void OnClickVisit()
	{
		UXAudio.OnTouchSelect();
		
		MainsceneUIManager.GetInstance().GoToFriendShowRoom(wRank.Visit);
	}
}
