/*
 * Shows one round of a weekly race: Awake finds its child widgets by name, SetRoundData resolves
 * which race id and round number the cell stands for and fills its name, rank and record, and
 * OnCell and OffCell recolour it for selection. The race type and round id are kept so RefreshRank
 * can rebuild the cell from fresh GameData.
 */
using UnityEngine;

public class WeeklyRoundCell : MonoBehaviour
{
	private int roundNum;	// 라운드 n번째
	private MyWRank myWRank;
	private WRace wRoundRace;
	
	// UI
    UISprite onSprite;
    UILabel nameLabel;
    UILabel rankingLabel;
    UILabel recordLabel;
    UISprite barSprite;
    UITexture maskSprite;

    UIController uiController = new UIController(true);
    
    // 라운드 갱신을 위한 변수
    private int wRaceType = -1;
    private int wRaceRoundID = -1;
    
    /// <summary>
    /// Child widgets must exist under these names; SetRoundData and the colour methods rely on them
    /// being found here.
    /// </summary>
    void Awake()
    {
        string[] uiNames = { "OnSprite", "NameLabel", "RankingLabel", "RecordLabel", "BarSprite", "MaskSprite" };
        uiController.LoadUI(gameObject, uiNames);

        onSprite = uiController.GetUI<UISprite>("OnSprite");
        nameLabel = uiController.GetUI<UILabel>("NameLabel");
        rankingLabel = uiController.GetUI<UILabel>("RankingLabel");
        recordLabel = uiController.GetUI<UILabel>("RecordLabel");
        barSprite = uiController.GetUI<UISprite>("BarSprite");
        maskSprite = uiController.GetUI<UITexture>("MaskSprite");
    }

	void Start ()
	{

	}


    public void SetRoundData(WRace wRace, int roundID)
	{
        // A null wRace keeps the earlier type, so RefreshRank still rebuilds the cell when no
        // round race was found.
        wRaceType = wRace != null ? wRace.WRaceId : wRaceType;
        wRaceRoundID = roundID;

        int newWRaceType = -1;
        
        // Ids above 10 carry the round in the last digit: 23 means race id 23 and round 3; ids of
        // 10 or less are the round itself under the stored race type.
        if (roundID > 10)
        {
            roundNum = roundID % 10;
            newWRaceType = wRaceRoundID;
        }
        else
        {
            roundNum = roundID;   
            newWRaceType = wRaceType;       
        }

        myWRank = GameData.Instance.GetMyWRank((WRace.Types.EnumWRaceType)newWRaceType);
        wRoundRace = GameData.Instance.GetWRace((WRace.Types.EnumWRaceType)newWRaceType);
        
        if (myWRank == null || wRoundRace == null)
        {
            return;
        }
        
        string rankGradeKeyString = "weeklyrace_rank";
        
        // Any rank below 4 appends its number, e.g. rank 2 gives "weeklyrace_rank2"; larger ranks
        // use the plain key.
        if (myWRank.Rank < 4)
        {
            rankGradeKeyString += myWRank.Rank;
        }

        nameLabel.text = GameData.Instance.GetGameText("weeklyrace_round") + roundNum;

        // 기록/순위 정보
        string rankingText = null;
        string recordText = null;

        // 순위가 있으면
        if (myWRank.HasRank == true)
        {
            barSprite.enabled = true;

            rankingText = string.Format(GameData.Instance.GetGameText(rankGradeKeyString), myWRank.Rank.ToString());
            recordText = CommonFunction.MakeTimeString((float)myWRank.TimeRecord, false);   // 초 단위
        }
        // 순위가 없으면
        else
        {
            barSprite.enabled = false;

            rankingText = string.Empty;
            recordText = GameData.Instance.GetGameText("no_weekly_record");
            // This grey stays on the record label until OnCell or OffCell recolours it.
            recordLabel.color = new Color(180 / 255f, 180 / 255f, 180 / 255f);
        }
        
        rankingLabel.text = rankingText;
        recordLabel.text = recordText;
    }

    public int GetRound()
    {
        return roundNum;
    }

    public void OnCell()
    {
        onSprite.enabled = true;
        // Dividing by 255 gives about (0.99, 0.79, 0, 1).
        rankingLabel.color = new Color(253, 202, 0, 255) / 255;
        recordLabel.color = Color.white;
        nameLabel.color = Color.white;
    }

    public void OffCell()
    {
        onSprite.enabled = false;
        recordLabel.color = new Color(180 / 255f, 180 / 255f, 180 / 255f);
        rankingLabel.color = new Color(152 / 255f, 121 / 255f, 0);
        nameLabel.color = new Color(180 / 255f, 180 / 255f, 180 / 255f);
    }

    public WRace GetWRoundRace()
    {
        return wRoundRace;
    }

    // 해당 라운드가 끝났을 때 불림, 새로운 순위 데이터를 다시 받아 셋팅해줌.
    public void RefreshRank()
    {
        SetRoundData(wRoundRace, wRaceRoundID);
    }

    public bool HasRoundRecord()
    {
        // Needs SetRoundData to have found a rank; otherwise myWRank is still null here.
        return myWRank.HasTimeRecord;
    }
}
