/*
 * One summary cell for a weekly race tier. SetData uses the race type to pick the background,
 * localized title, gradient colour and star count. It fills three top-rank slots, each with a row
 * or a placeholder, then shows the player's own rank, percentage and time, or a no-record
 * placeholder. The two halves are independent: a null race leaves the tier widgets untouched while
 * the player section still updates.
 */
using UnityEngine;

public class WeeklyRaceResultCell : MonoBehaviour {

	[SerializeField]
	private Color beginnerColor;
	
	[SerializeField]
	private Color expertColor;
	
	[SerializeField]
	private Color masterColor;
	
	[SerializeField]
	private Color championColor;
	
	[SerializeField]
	private Vector3 gradeCenterPos;
	
	[SerializeField]
	private Vector3 gradeLeftPos;
	
	[SerializeField]
	private UISprite backgroundSprite;
	
	[SerializeField]
	private StarBar gradeBar;
	
	[SerializeField]
	private UILabel belowLabel;
	
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private GameObject[] rankingObjectArray;

	[SerializeField]
	private GameObject[] noRankingObjectArray;
	
	[SerializeField]
	private UILabel[] rankingNameLabelArray;
	
	[SerializeField]
	private UILabel[] rankingRecordLabelArray;
	
	[SerializeField]
	private GameObject myRankingObject;
	
	[SerializeField]
	private GameObject myNoRankingObject;
	
	[SerializeField]
	private CenterAlign myRankObject;
	
	[SerializeField]
	private CenterAlign myRecordObject;
	
	[SerializeField]
	private UILabel myRankingLabel;
	
	[SerializeField]
	private UILabel myRankingPercentLabel;
	
	[SerializeField]
	private UILabel myRecordTimeLabel;
	
	public void SetData(WRace wRace, MyWRank myWRank)
	{
		if(wRace != null && wRace.HasWRaceId)
		{
			// B shows 3 stars at the left position with belowLabel visible; BP, P and PA show 4, 5
			// and 6 stars centred. Any other id leaves the previous visuals in place.
			switch((WRace.Types.EnumWRaceType)wRace.WRaceId)
			{
			case WRace.Types.EnumWRaceType.WRACE_B:
				backgroundSprite.spriteName = "raceresult1";
				titleLabel.text = GameData.Instance.GetGameText("weeklyrace_beginner");
				titleLabel.gradientBottom = beginnerColor;
				gradeBar.SetNumStar(3);
				gradeBar.transform.localPosition = gradeLeftPos;
				belowLabel.enabled = true;
				break;
			case WRace.Types.EnumWRaceType.WRACE_BP:
				backgroundSprite.spriteName = "raceresult2";
				titleLabel.text = GameData.Instance.GetGameText("weeklyrace_expert");
				titleLabel.gradientBottom = expertColor;
				gradeBar.SetNumStar(4);
				gradeBar.transform.localPosition = gradeCenterPos;
				belowLabel.enabled = false;
				break;
			case WRace.Types.EnumWRaceType.WRACE_P:
				backgroundSprite.spriteName = "raceresult3";
				titleLabel.text = GameData.Instance.GetGameText("weeklyrace_master");
				titleLabel.gradientBottom = masterColor;
				gradeBar.SetNumStar(5);
				gradeBar.transform.localPosition = gradeCenterPos;
				belowLabel.enabled = false;
				break;
			case WRace.Types.EnumWRaceType.WRACE_PA:
				backgroundSprite.spriteName = "raceresult4";
				titleLabel.text = GameData.Instance.GetGameText("weeklyrace_champion");
				titleLabel.gradientBottom = championColor;
				gradeBar.SetNumStar(6);
				gradeBar.transform.localPosition = gradeCenterPos;
				belowLabel.enabled = false;
				break;
			}
			
			// There are exactly three slots, so each array needs at least three entries. With
			// RankCount 2, slots 0 and 1 are filled and slot 2 shows the placeholder.
			for(int i = 0; i < 3; i++)
			{
				if(i < wRace.RankCount)
				{
					WRank wRank = wRace.GetRank(i);
					rankingObjectArray[i].SetActive(true);
					noRankingObjectArray[i].SetActive(false);
					rankingNameLabelArray[i].text = wRank.UserName;
					// "F3" prints three decimals, so 62.5 becomes "62.500".
					rankingRecordLabelArray[i].text = wRank.TimeRecord.ToString("F3");
				}
				else
				{
					rankingObjectArray[i].SetActive(false);
					noRankingObjectArray[i].SetActive(true);
				}
			}
		}

		if(myWRank != null && myWRank.HasTimeRecord)
		{
			myRankingObject.SetActive(true);
			myNoRankingObject.SetActive(false);
			myRankingLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_rank"), myWRank.Rank.ToString());
			// The percentage appears only for ranks worse than 50. RankPercent is treated as a
			// fraction and truncated after multiplying by 100, so 0.1234 gives "12"; ranks 1 to 50
			// get an empty string.
			myRankingPercentLabel.text = (myWRank.Rank > 50) ? string.Format(GameData.Instance.GetGameText("weeklyrace_rank_percent"), ((int)(myWRank.RankPercent*100)).ToString()) : string.Empty;
			myRecordTimeLabel.text = myWRank.TimeRecord.ToString("F3");
			// Called after the rank and time labels receive their new text.
			myRankObject.ResetPosition();
			myRecordObject.ResetPosition();
		}
		else
		{
			myRankingObject.SetActive(false);
			myNoRankingObject.SetActive(true);
		}
	}
}
