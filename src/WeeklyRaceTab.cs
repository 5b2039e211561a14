/*
 * Drives one weekly race tab: Initialize sets its title and a limit value from the race type,
 * SetData fills the player's rank, percentile and record or a round-progress line, and OnClick and
 * NoClick switch between the selected and unselected looks. GameData supplies every text and race
 * lookup.
 */
using UnityEngine;

public class WeeklyRaceTab : MonoBehaviour
{
	public WRace.Types.EnumWRaceType raceType;
	
	public UILabel titleLabel;
	public UILabel rankingLabel;
	public UILabel rankingRatioLabel;
	public UILabel recordLabel;
	
	[SerializeField]
	private UILabel perfLabel;
	
	[SerializeField]
	private UISprite infiniteSprite;
	
	[SerializeField]
	private GameObject barObject;

	[SerializeField]
	private UISprite belowSprite;
	
	public UISprite backgroundOn;
	public UISprite backgroundOff;
	
	public UITexture mask;
	
	public GameObject showButton;

	public GameObject rankingObject;
	public GameObject noRankingObject;
	
	private int limitedPerf;
	
	/// <summary>
	/// Components are divided by 255 into the 0 to 1 range; index 0 is the selected perf label
	/// colour, index 1 the grey used when unselected.
	/// </summary>
	private Color[] labelColor = {
		new Color(212, 224, 5, 255) / 255,
		new Color(180, 180, 180, 255) / 255,
	};
	
	public void Initialize()
	{
		// Drops the first five characters of the enum name, e.g. WRACE_INFINITE gives the key
		// "weeklyrace_infinite".
		titleLabel.text = GameData.Instance.GetGameText("weeklyrace_" + raceType.ToString().Substring(5).ToLower());
        // Value from GetVConst for the index one less than the race type's number, truncated to
        // int.
        limitedPerf = (int)GameData.Instance.GetVConst("weeklyRace", (int)raceType - 1, 0d);
    }

    public void SetData(MyWRank myWRank)
    {
		perfLabel.text = string.Empty;

        if (raceType != WRace.Types.EnumWRaceType.WRACE_INFINITE)
        {
            perfLabel.text = limitedPerf + GameData.Instance.GetGameText("weekly_below");
        }

		WRace wRace = GameData.Instance.GetWRace(raceType);
		int raceCount = GameData.Instance.GetWRaceRoundInfo(raceType);
		
		// Without a rank or race, only the perf label has been updated and the other labels keep
		// what they showed before.
		if (myWRank == null || wRace == null)
		{
			return;
		}
		
		if (raceCount == wRace.Cnt)
		{
			rankingObject.SetActive(true);
			noRankingObject.SetActive(false);
			
			string rankGradeKeyString = "weeklyrace_rank";
			
			// Ranks 1 to 3 use their own text key, e.g. "weeklyrace_rank1"; every other rank uses
			// the plain key.
			if (0 < myWRank.Rank && myWRank.Rank < 4)
			{
				rankGradeKeyString += myWRank.Rank;
			}

            rankingLabel.text = string.Format(GameData.Instance.GetGameText(rankGradeKeyString), myWRank.Rank.ToString());

            // The percentile only shows past rank 50: RankPercent 0.123 becomes (int)12.3, shown
            // as "12".
            rankingRatioLabel.text = (myWRank.Rank > 50) ? string.Format(GameData.Instance.GetGameText("weeklyrace_rank_percent"), ((int)(myWRank.RankPercent * 100)).ToString()) : string.Empty;
			recordLabel.text = string.Format(GameData.Instance.GetGameText("time_sec"), CommonFunction.MakeTimeString((float)myWRank.TimeRecord, false));
		}
		else if (raceCount == 0)
		{
			rankingObject.SetActive(false);
			noRankingObject.SetActive(true);
		}
		else
		{
			rankingObject.SetActive(true);
			noRankingObject.SetActive(false);
			
			recordLabel.text = rankingRatioLabel.text = string.Empty;
			
			// Mid-progress shows the round value against the race's count, e.g. 2 and 3 filled
			// into the "im_racing" text.
			rankingLabel.text = string.Format(GameData.Instance.GetGameText("im_racing"), raceCount.ToString(), wRace.Cnt.ToString());
		}
	}

    MyWRank GetMyWRank(WRace.Types.EnumWRaceType raceType)
    {
        MyWRaceRec wRaceRec = GameData.Instance.user.MyWRaceRec;

        for (int i = 0; i < GameData.Instance.user.MyWRaceRec.MyRankCount; ++i)
        {
            MyWRank myWRank = GameData.Instance.user.MyWRaceRec.GetMyRank(i);
            if (myWRank.WRaceId == (int)raceType)
            {
                return myWRank;
            }
        }
        
        return null;
    }
	
	public void OnClick()
	{
		backgroundOn.enabled = true;
		mask.enabled = backgroundOff.enabled = false;
		
		perfLabel.color = labelColor[0];
		perfLabel.enabled = true;
		
		if (this.belowSprite != null)
		{
			this.belowSprite.enabled = true;		
		}
		
		if (this.infiniteSprite != null)
		{
			this.infiniteSprite.enabled = true;		
		}
	}
	
	public void NoClick()
	{
		backgroundOn.enabled = false;
		mask.enabled = backgroundOff.enabled = true;
		
		perfLabel.color = labelColor[1];
		perfLabel.enabled = false;
		
		if (this.belowSprite != null)
		{
			this.belowSprite.enabled = false;		
		}
		
		if (this.infiniteSprite != null)
		{
			this.infiniteSprite.enabled = false;		
		}
	}
}
