/*
 * Shows one row of world tour race history. SetData stores the TourResult and the owning popup. It
 * then styles the row for a win or loss, shows sprites for the opponent type, writes the point
 * deltas and opponent details, and starts a once-per-second ExpireTimeCheck that prints the time
 * elapsed since the race. OnDestroy cancels that repeat. The perf button forwards this cell to the
 * owner through SendMessage and flips its arrow sprite.
 */
using UnityEngine;

public class WorldTourRaceListCell : MonoBehaviour
{
    #region attribute
    [SerializeField]
    private UILabel sponsorTagLabel = null;
    [SerializeField]
    private UILabel raceTagLabel = null;
    [SerializeField]
    private UILabel visitButtonLabel = null;
    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel timeLabel = null;
    [SerializeField]
    private UILabel sponsorLabel = null;
    [SerializeField]
    private UILabel raceLabel = null;
    [SerializeField]
    private UILabel nameLabel = null;
    [SerializeField]
    private UILabel gradeLabel = null;
    [SerializeField]
    private UILabel carLabel = null;
    [SerializeField]
    private UISprite bg = null;
    [SerializeField]
    private UISprite gradeSprite = null;
    [SerializeField]
    private UISprite liveCarSprite = null;
    [SerializeField]
    private UISprite botSprite = null;
    [SerializeField]
    private UISprite onSprite = null;
    [SerializeField]
    private UISprite offSprite = null;
    [SerializeField]
    private UISprite buttonSprite = null;
    [SerializeField]
    private GameObject perfButton = null;
    #endregion attribute

    #region local variable
    /// <summary>
    /// Receives OnClickPerfViewer messages; set by SetData, so the perf button needs SetData to
    /// have run.
    /// </summary>
    private GameObject parent;
    private TourResult tourResult;
    #endregion local variable

    #region member Method

    /// <summary>
    /// Lets the owning popup read this row's result when the perf button is pressed.
    /// </summary>
    public TourResult cellTourResult { get { return tourResult; } }

    void Start()
    {
        sponsorTagLabel.text = GameData.Instance.GetGameText("world_tour_race_list_sponsor") + " : ";
        raceTagLabel.text = GameData.Instance.GetGameText("matching_point") + " : ";
        visitButtonLabel.text = GameData.Instance.GetGameText("friend_visit");
    }

    public void SetData(TourResult _tourResult, GameObject target)
    {
        tourResult = _tourResult;
        parent = target;

        // Only a loss changes the background and title gradient; any other Result value leaves the
        // prefab's title text as is.
        switch (tourResult.Result)
        {
            //승
            case 1:
                titleLabel.text = GameData.Instance.GetGameText("world_tour_race_win");
                break;

            //패
            case 2:
                titleLabel.text = GameData.Instance.GetGameText("world_tour_race_lose");
                bg.spriteName = "worldlist2";
                // 0xff/255 is 1 and 98/255 is about 0.384, which gives a red-tinted gradient
                // bottom.
                titleLabel.gradientBottom = new Color((float)0xff / 255, (float)98 / 255, (float)98 / 255);
                break;
        }

        // Any TourType outside 0–2 leaves all four sprites as the prefab set them.
        switch (tourResult.TourType)
        {
            //라이브 대전
            case 1:
                liveCarSprite.enabled = true;
                botSprite.enabled = false;
                onSprite.enabled = true;
                offSprite.enabled = false;
                break;
                
            //귀신
            case 0:
                liveCarSprite.enabled = true;
                botSprite.enabled = false;
                onSprite.enabled = false;
                offSprite.enabled = true;
                break;
               
            //봇
            case 2:
                liveCarSprite.enabled = false;
                botSprite.enabled = true;
                onSprite.enabled = true;
                offSprite.enabled = false;
                break;
        }

        // "N0" groups digits with no decimals: 1234 becomes "1,234".
        sponsorLabel.text = tourResult.DeltaSponsorBonus.ToString("N0");
        raceLabel.text = tourResult.DeltaPvpPoint.ToString("N0");
        nameLabel.text = tourResult.OppUserId.Charname;
        // Sprite names are zero-based: tier 1 uses "tier_0".
        gradeSprite.spriteName = "tier_" + (tourResult.OpponentRankTier - 1);
        gradeLabel.text = tourResult.OpponentCarInfo.Grade.ToString();
        carLabel.text = tourResult.OpponentCarInfo.Attributes.Total.ToString();
        // The first check runs immediately, then once every second.
        InvokeRepeating("ExpireTimeCheck", 0.0F, 1.0F);
    }

    void Update()
    {
    }

    public void OnClickVisit()
    {
        // Without visit data, the player gets a notice instead of a showroom move.
        if (tourResult.HasVisit)
        {
            MainsceneUIManager.GetInstance().GoToFriendShowRoom(tourResult.Visit);
        }
        else
        {
            PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_unvisitable_user"), 1F);
        }
    }

    void OnClickRevenge()
    {

    }

    public void OnClickPerfViewer()
    {
        // DontRequireReceiver keeps SendMessage from logging an error if the owner has no handler.
        // SendMessage can reach the popup's private handler.
        parent.SendMessage("OnClickPerfViewer", this, SendMessageOptions.DontRequireReceiver);

        // Each call toggles the arrow; the popup's CloseViewer calls this method again to flip it
        // back.
        if (buttonSprite.flip == UIBasicSprite.Flip.Nothing)
        {
            buttonSprite.flip = UIBasicSprite.Flip.Vertically;
        }
        else
        {
            buttonSprite.flip = UIBasicSprite.Flip.Nothing;
        }
    }

    void ExpireTimeCheck()
    {
        // Elapsed seconds since the race date (the divisions below treat the difference as
        // seconds).
        double leftTimeDouble = Session.Instance.GetServerTime() - tourResult.TourDate;

        if (leftTimeDouble < 0)
        {
            // A future race date shows zero minutes and seconds, without the parentheses used
            // below.
            timeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), "00", "00");
            return;
        }

        // Example: 93784 s gives days = 1 (86400), then 7384 s left gives hours = 2, then 184 s
        // gives minutes = 3 and seconds = 4.
        int days = (int)(leftTimeDouble / (24 * 60 * 60));
        int hours = (int)((leftTimeDouble - (days * 24 * 60 * 60)) / (60 * 60));
        int minites = (int)((leftTimeDouble - (days * 24 * 60 * 60) - (hours * 60 * 60)) / 60);
        int seconds = (int)(leftTimeDouble - (days * 24 * 60 * 60) - (hours * 60 * 60) - (minites * 60));

        // The largest non-zero unit picks the format; the example above shows days and hours (1,
        // 2).
        if (days != 0)
        {
            timeLabel.text = "(" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_day"), days.ToString(), hours.ToString()) +")";
        }
        else if (hours != 0)
        {
            timeLabel.text = "(" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_hour"), hours.ToString(), minites.ToString()) + ")";
        }
        else
        {
            timeLabel.text = "(" + string.Format(GameData.Instance.GetGameText("world_tour_expireday_min"), minites.ToString(), seconds.ToString()) + ")";
        }
    }

    void OnDestroy()
    {
        // Stops the repeating invoke so it does not keep firing on a destroyed cell.
        CancelInvoke("ExpireTimeCheck");
    }
    #endregion member Method
}
