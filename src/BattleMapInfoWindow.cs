/*
 * Fills and drives the race info panel on the battle map. SetMapInfo stores a zone id and a
 * RaceInfo, then fills the fuel cost, the performance comparisons and the track descriptions, and
 * switches the panel to one of three layouts: girl-unlock race, instant race, or normal/event
 * race. ShowWindow shows or hides the panel, closes the car, map and daily-reward detail popups,
 * which also close one another when one opens, and starts a once-per-second DailyRewardCheck.
 * Update refreshes the weekly countdown every frame. The start buttons lead to OnClickStart, which
 * runs a chain of blocking checks and then either sends a sub-driver battle result or calls
 * StartRace, which may divert into a tutorial before sending the battle-start request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


#pragma warning disable 0649


/// <summary>
/// The serialized references below are assigned in the scene, not in code, and the methods use them
/// without null checks, so each one must be wired before ShowWindow or SetMapInfo runs.
/// </summary>
public class BattleMapInfoWindow : MonoBehaviour
{
    #region variables

    /// <summary>
    /// Three slots for carPerformanceObject: Upper is used for an unlocked girl race, Middle for
    /// tutorial and event modes, and Lower for boss and normal-mode races.
    /// </summary>
    [SerializeField] private Vector3 carPerformanceObjectUpperPos;
    [SerializeField] private Vector3 carPerformanceObjectMiddlePos;
    [SerializeField] private Vector3 carPerformanceObjectLowerPos;
    /// <summary>
    /// Slots for rewardObject: Upper is the default set at the start of SetNormalRaceMapInfo and is
    /// reused for time attack; Lower is used for chase and nitro races.
    /// </summary>
    [SerializeField] private Vector3 normalRewardObjectUpperPos;
    [SerializeField] private Vector3 normalRewardObjectLowerPos;

    /// <summary>
    /// Summary of player performance, opponent performance and their gap; its labels are filled
    /// only when raceInfo carries opponent car info.
    /// </summary>
    [SerializeField] private GameObject carPerformanceObject;
    [SerializeField] private UILabel carPerfUserLabel;
    [SerializeField] private UILabel carPerfOpponentLabel;
    [SerializeField] private UILabel carPerfGapLabel;
    /// <summary>
    /// Flipped horizontally while the car detail popup is open, so the arrow shows the open or
    /// closed state.
    /// </summary>
    [SerializeField] private UISprite carDetailButtonSprite;
    [SerializeField] private GameObject carDetailObject;
    /// <summary>
    /// Attribute caption labels, filled once by SetLabels in Start and never changed afterwards.
    /// </summary>
    [SerializeField] private UILabel carDetailMaxSpdTagLabel;
    [SerializeField] private UILabel carDetailAccTagLabel;
    [SerializeField] private UILabel carDetailStabilityTagLabel;
    [SerializeField] private UILabel carDetailDriftTagLabel;
    /// <summary>
    /// Player column of the car detail popup; the Gap and Opponent columns below are filled
    /// alongside it by SetCarDetailWindow.
    /// </summary>
    [SerializeField] private UILabel carDetailPlayerPerformanceLabel;
    [SerializeField] private UILabel carDetailPlayerMaxSpdLabel;
    [SerializeField] private UILabel carDetailPlayerAccLabel;
    [SerializeField] private UILabel carDetailPlayerStabilityLabel;
    [SerializeField] private UILabel carDetailPlayerDriftLabel;
    [SerializeField] private UILabel carDetailGapPerformanceLabel;
    [SerializeField] private UILabel carDetailGapMaxSpdLabel;
    [SerializeField] private UILabel carDetailGapAccLabel;
    [SerializeField] private UILabel carDetailGapStabilityLabel;
    [SerializeField] private UILabel carDetailGapDriftLabel;
    [SerializeField] private UILabel carDetailOpponentPerformanceLabel;
    [SerializeField] private UILabel carDetailOpponentMaxSpdLabel;
    [SerializeField] private UILabel carDetailOpponentAccLabel;
    [SerializeField] private UILabel carDetailOpponentStabilityLabel;
    [SerializeField] private UILabel carDetailOpponentDriftLabel;
    /// <summary>
    /// Reward block, moved between the two normalReward positions by race mode and hidden for the
    /// tutorial race.
    /// </summary>
    [SerializeField] private GameObject rewardObject;
    /// <summary>
    /// Daily reward badge, shown only while server time is before raceInfo.DailyRewardTime; both
    /// DailyRewardCheck and SetNormalRaceMapInfo set it.
    /// </summary>
    [SerializeField] private GameObject dailyRewardObject;
    [SerializeField] private UISprite dailyRewardButtonSprite;
    /// <summary>
    /// Shows the "raceDailyRewardCash" constant, read once in SetLabels.
    /// </summary>
    [SerializeField] private UILabel dailyCashLabel;
    [SerializeField] private GameObject dailyRewardDetailObject;
    [SerializeField] private UILabel dailyRewardText1Label;
    [SerializeField] private UILabel dailyRewardText2Label;
    [SerializeField] private UILabel dailyRewardText3Label;

    /// <summary>
    /// One of three mutually exclusive layout roots, with unlockRaceObject and instantRaceObject;
    /// SetMapInfo activates one of them for each RaceInfo it is given.
    /// </summary>
    [SerializeField] private GameObject normalRaceObject;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private GameObject lockedNotice;
    [SerializeField] private GameObject mapObject;
    /// <summary>
    /// Start and end markers placed over the minimap from the normalized points that
    /// TrackMinimapRenderer returns.
    /// </summary>
    [SerializeField] private UISprite mapStartSprite;
    [SerializeField] private UISprite mapEndSprite;
    [SerializeField] private UISprite difficultySprite;
    [SerializeField] private UILabel difficultyLabel;
    /// <summary>
    /// Minimap texture for normal-mode races; it is hidden when a boss race shows bossTexture
    /// instead.
    /// </summary>
    [SerializeField] private UITexture mapTexture;
    [SerializeField] private UITexture bossTexture;
    [SerializeField] private UISprite bossTitleSprite;
    [SerializeField] private UILabel totalLengthLabel;
    [SerializeField] private UILabel driftPercentLabel;
    [SerializeField] private UILabel rewardCoinLabel;
    [SerializeField] private UILabel mapDesc1Label;
    [SerializeField] private UILabel mapDesc2Label;
    [SerializeField] private UILabel mapDesc3Label;

    /// <summary>
    /// Event layout, used for the tutorial race and for non-normal race modes.
    /// </summary>
    [SerializeField] private GameObject eventRaceObject;
    [SerializeField] private UISprite eventRaceIconSprite;
    [SerializeField] private UILabel eventRaceTitleLabel;
    [SerializeField] private UILabel eventRaceDescLabel;
    [SerializeField] private UILabel eventRaceNitroLabel;

    /// <summary>
    /// Player-only performance readout, shown only for time attack; SetMapInfo fills its label,
    /// with passenger colouring, whenever raceInfo is set.
    /// </summary>
    [SerializeField] private GameObject carPerformanceSingleObject;
    [SerializeField] private UILabel carPerfSingleUserLabel;

    /// <summary>
    /// Root of the girl-unlock layout; the children below are toggled by SetUnlockRaceMapInfo from
    /// the girl's GNode state.
    /// </summary>
    [SerializeField] private GameObject unlockRaceObject;
    /// <summary>
    /// Parent transform for the UIGirl model that SetUnlockRaceMapInfo spawns.
    /// </summary>
    [SerializeField] private UIPanel unlockGirlPanel;
    [SerializeField] private UILabel unlockGirlNameLabel;
    [SerializeField] private UISprite questionMarkSprite;
    [SerializeField] private GameObject noticeClosedGirlObject;
    [SerializeField] private UISprite lockSprite;
    [SerializeField] private UISprite unlockSprite;
    /// <summary>
    /// Shows the unlock requirements for a girl; it is activated and given data only in the
    /// GNODE_LOCKED state.
    /// </summary>
    [SerializeField] private GirlUnlockCondition unlockConditionObject;
    [SerializeField] private GameObject noticeLockedGirlObject;
    [SerializeField] private GameObject noticeUnlockedGirlObject;
    [SerializeField] private GameObject unlockStartButton;
    [SerializeField] private UILabel unlockFuelLabel;

    /// <summary>
    /// Root of the instant-race layout filled by SetInstantRace.
    /// </summary>
    [SerializeField] private GameObject instantRaceObject;
    [SerializeField] private UILabel instantRaceTitleLabel;
    /// <summary>
    /// Countdown label, rewritten every frame by ExpireTimeCheck for weekly time-limited races.
    /// </summary>
    [SerializeField] private UILabel instantRaceRemainTimeLabel;
    [SerializeField] private UILabel instantRaceWinRewardLabel;
    /// <summary>
    /// Gain markers for the three reward slots; SetInstantRace shows them from the bits of
    /// ClearRec.Flag.
    /// </summary>
    [SerializeField] private GameObject instantRaceWinGainObject;
    [SerializeField] private UILabel instantRaceBRewardLabel;
    [SerializeField] private GameObject instantRaceBGainObject;
    [SerializeField] private UILabel instantRaceARewardLabel;
    [SerializeField] private GameObject instantRaceAGainObject;
    [SerializeField] private GameObject instantRaceRewardButton;
    [SerializeField] private UILabel instantRaceStartLabel;
    [SerializeField] private UILabel instantRaceFuelLabel;

    /// <summary>
    /// Start button of the normal layout; SetNormalRaceMapInfo turns it on or off from the race
    /// state bits.
    /// </summary>
    [SerializeField] private GameObject startButton;
    [SerializeField] private GameObject noticeBossNotUnlocked;
    [SerializeField] private UILabel fuelLabel;

    /// <summary>
    /// Sub-driver option; selecting it widens buttonBg and moves it and startLabel from the Pos1
    /// slots to the Pos2 slots.
    /// </summary>
    [SerializeField] private GameObject subDriverObject;
    [SerializeField] private UISprite buttonBg;
    [SerializeField] private UILabel startLabel;
    /// <summary>
    /// Checkbox mark, enabled only while bCallSubdriver is true.
    /// </summary>
    [SerializeField] private UISprite uiChecker;
    /// <summary>
    /// costLabel1 shows the hire cost in the sub-driver panel, and costLabel2 shows it on the
    /// widened start button.
    /// </summary>
    [SerializeField] private UILabel costLabel1;
    [SerializeField] private UILabel costLabel2;

    /// <summary>
    /// UIGirl spawned for the unlock layout and owned by this window; it is destroyed by Exit or
    /// before a new one is built.
    /// </summary>
    private UIGirl unlockGirl;
    /// <summary>
    /// Set only by SetMapInfo; most other methods read these and skip their work when raceInfo is
    /// null.
    /// </summary>
    protected int zoneID;
    protected RaceInfo raceInfo;
    /// <summary>
    /// Resolved in Start and left null if MainsceneUIManager has no instance, so every caller
    /// checks it first.
    /// </summary>
    private SSBattleMap battleMap;
    /// <summary>
    /// True while the player has ticked the sub-driver checkbox; it picks the branch in
    /// OnClickStart and is reset by ShowSubDriverInfo.
    /// </summary>
    private bool bCallSubdriver;

    /// <summary>
    /// Pos1 goes with the 100-wide start button and Pos2 with the 210-wide button that also shows
    /// the cost.
    /// </summary>
    [SerializeField] private Vector3 startLabelPos1;
    [SerializeField] private Vector3 startLabelPos2;

    [SerializeField] private Vector3 buttonBgPos1;
    [SerializeField] private Vector3 buttonBgPos2;

    /// <summary>
    /// Cost badge on the start button, active only while the sub-driver option is selected.
    /// </summary>
    [SerializeField] private GameObject buttonCost;

    /// <summary>
    /// Colours for attribute names in the warning view: bad marks an attribute flagged as lacking,
    /// and good marks every other attribute and the reset state. Dividing by 255 brings the byte
    /// values into Unity's 0 to 1 range.
    /// </summary>
    private Color badAttrColor = new Color(226f / 255f, 9f / 255f, 93f / 255f);
    private Color goodAttrColor = new Color(102f / 255f, 153f / 255f, 204f / 255f);

    private GameObject effect;

    /// <summary>
    /// Its active state is what ShowMapDetailWindow sets and OnClickMapDetail reads as the
    /// open/closed state of the map detail view.
    /// </summary>
    [SerializeField] CarPerfViewer perfViewer;
    [SerializeField] UILabel trackInfoLabel;
    [SerializeField] UILabel trackAdeLabel;
    [SerializeField] GameObject adeDescObject;
    [SerializeField] GameObject warningObject;
    /// <summary>
    /// Parallel arrays indexed 0 to 3 in the order max speed, acceleration, stability, drift;
    /// ShowWaringObject needs at least four entries in each.
    /// </summary>
    [SerializeField] UISprite[] gauges;
    [SerializeField] UISprite[] warningGauges;
    [SerializeField] UILabel[] names;

    [SerializeField] GameObject mapDetailObject;

    /// <summary>
    /// Three description/attribute label pairs filled by SetMapDetailWindow from the track's drift
    /// rate, length and drift count.
    /// </summary>
    [SerializeField] private UILabel trackDesc1Label;
    [SerializeField] private UILabel trackDesc2Label;
    [SerializeField] private UILabel trackDesc3Label;
    [SerializeField] private UILabel trackAttr1Label;
    [SerializeField] private UILabel trackAttr2Label;
    [SerializeField] private UILabel trackAttr3Label;
    /// <summary>
    /// Hidden when a track is set, and turned back on by the callback once TrackAttrAnalyzer
    /// finishes its analysis.
    /// </summary>
    [SerializeField] private UISprite warningSprite;
    [SerializeField] private UISprite mapDetailButtonSprite;

    /// <summary>
    /// Analyzer whose IsSuitable, suitableCarAttr and playerCarAttr results are read by
    /// ShowMapDetailWindow and ShowWaringObject after AnalyzeTrack has run.
    /// </summary>
    [SerializeField] TrackAttrAnalyzer trackAttr;
    #endregion

    #region Android Back Button
    /// <summary>
    /// Returns true when it closed a popup, so the caller stops handling the press. The map detail
    /// is closed before the car detail, and only one popup closes per press; false means neither
    /// was open.
    /// </summary>
    public bool OnClickAndroidBackButton()
    {
        if (mapDetailObject.activeSelf)
        {
            ShowMapDetailWindow(false);
            return true;
        }
        else if (carDetailObject.activeSelf)
        {
            ShowCarDetailWindow(false);
            return true;
        }

        return false;
    }
    #endregion

    #region Exit
    /// <summary>
    /// Releases what the window owns (the spawned girl and the repeating check) but does not hide
    /// the window itself.
    /// </summary>
    public void Exit()
    {
        if (unlockGirl != null)
        {
            Destroy(unlockGirl.gameObject);
            unlockGirl = null;
        }
        CancelInvoke("DailyRewardCheck");
    }
    /// <summary>
    /// Stops the repeating DailyRewardCheck when this component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        CancelInvoke("DailyRewardCheck");
    }
    #endregion

    #region Visibility Control
    /// <summary>
    /// Closes all three detail popups and resets the sub-driver selection on both show and hide, so
    /// each opening starts from a clean state and bCallSubdriver is false.
    /// </summary>
    public void ShowWindow(bool isShow)
    {
        // SetActive is called only on a real change, avoiding redundant activation callbacks.
        if (this.gameObject.activeSelf != isShow) this.gameObject.SetActive(isShow);
        ShowMapDetailWindow(false);
        ShowCarDetailWindow(false);
        ShowDailyRewardDetailWindow(false);
        ShowSubDriverInfo(false);

        if (isShow)
        {
            CancelInvoke("DailyRewardCheck");    //중복 시작 방지
            // The first check runs at once (delay 0) and then every second.
            InvokeRepeating("DailyRewardCheck", 0f, 1f);
        }
        else CancelInvoke("DailyRewardCheck");
    }

    /// <summary>
    /// Strict comparison: with DailyRewardTime 1000, server time 999 shows the badge and 1000 hides
    /// it. On expiry the open detail popup is closed too, so it cannot outlive its badge.
    /// </summary>
    void DailyRewardCheck()
    {
        if (raceInfo != null && raceInfo.HasDailyRewardTime && Session.Instance.GetServerTime() < raceInfo.DailyRewardTime)
        {
            if (!dailyRewardObject.activeSelf) dailyRewardObject.SetActive(true);
        }
        else
        {
            if (dailyRewardObject.activeSelf) dailyRewardObject.SetActive(false);
            if (dailyRewardDetailObject.activeSelf) ShowDailyRewardDetailWindow(false);
        }
    }
    #endregion

    #region SetMapInfo
    /// <summary>
    /// Everything after the field assignments is skipped for a null RaceInfo; the stored null later
    /// makes DailyRewardCheck hide the badge. Opponent data is filled before the layout is chosen,
    /// so the layout methods can still hide carPerformanceObject afterwards.
    /// </summary>
    public void SetMapInfo(int _zoneID, RaceInfo _raceInfo)
    {
        zoneID = _zoneID;
        raceInfo = _raceInfo;

        if (raceInfo != null)
        {
            CarInfo playerCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
            int passengerindex = GameData.Instance.user.UserInfo.PassengerGirl;

            // The fuel cost starts at FuelConsume and switches to FuelConsume20404 only when all
            // passenger conditions below hold. OnClickStart repeats the same rule, and the shown
            // and checked costs stay equal only while both copies match.
            int carCost = playerCar.FuelConsume;
            if (GameData.Instance.user.UserInfo.HasPassengerGirl &&
                passengerindex > 0)
            {
                S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(passengerindex);
                MyGirlInfo myGirlinfo = GameData.Instance.GetMyGirlInfo(passengerindex);
                // All four must hold: the girl's Skills value is 22, she has a special dress slot
                // item, her SpecialDressSlot is above zero, and the race state lacks the
                // RACE_TUTORIAL_ONBOARD bit.
                if (sGirlInfo.Skills == 22 &&
                            GameData.Instance.GetGirlHasSpecificSlotInGirlItem(passengerindex, S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIALDRESSSLOT) &&
                            myGirlinfo.SpecialDressSlot > 0 &&
                            (raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_TUTORIAL_ONBOARD) == 0)
                {
                    carCost = playerCar.FuelConsume20404;
                }
            }
            // The same cost goes to the normal and unlock layouts; the instant layout sets its own
            // label in SetInstantRace from FuelConsume alone.
            fuelLabel.text = carCost.ToString();
            unlockFuelLabel.text = carCost.ToString();

            // Attributes including the current passenger; they feed both the single performance
            // label and the track analysis below.
            CarAttributes playerCarattribute = GameData.Instance.GetCarTotalAttribute(playerCar.Carid, passengerindex);
            carPerfSingleUserLabel.text = CommonFunction.CalculatePerformance(playerCarattribute).ToString();

            // The pink tint (1, 0.4, 1) marks an active passenger bonus.
            if (GameData.Instance.GetPassengerBonusIsActivated())
            {
                Color passengerColor = new Color(1.0f, 0.4f, 1.0f, 1.0f);
                carPerfSingleUserLabel.color = passengerColor;
            }
            else carPerfSingleUserLabel.color = Color.white;

            if (raceInfo.HasTrack)
            {
                TrackInfo track = GameData.Instance.GetRaceTrack(raceInfo.Track);

                // TotalLength is divided by 1000 for the Km label and DriftRate is scaled to a
                // percent: 1250 gives "1.25 Km" and 0.355 gives "35.5%".
                float rawTotalLength = track.Attrs.TotalLength;
                float rawDriftRate = (track.Attrs.DriftRate * 100);

                float displayLength = rawTotalLength * (1f - track.Attrs.DriftRate);
                float displayDriftRate = (rawTotalLength * track.Attrs.DriftRate);

                totalLengthLabel.text = (rawTotalLength / 1000f).ToString("F2") + " Km";
                driftPercentLabel.text = rawDriftRate.ToString("F1") + "%";

                // The warning icon stays hidden until the analysis callback below turns it on.
                warningSprite.enabled = false;

                SetMapDetailWindow(track);

                // A fresh TrackData is built from the same track lookup and given to the analyzer.
                TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
                           trackData.Set(GameData.Instance.GetRaceTrack(raceInfo.Track));

                // The coroutine runs on the analyzer's component, so its lifetime follows
                // trackAttr and not this window. Opponent attributes are null when the race has no
                // opponent car.
                trackAttr.StartCoroutine(trackAttr.AnalyzeTrack(raceInfo.Track.TrackId,
                                                                trackData,
                                                                playerCarattribute,
                                                                raceInfo.HasOpponentCarInfo ? raceInfo.OpponentCarInfo.Attributes : null,
                                                                () =>
                                                                {
                                                                    warningSprite.enabled = true;
                                                                }));
            }

            // noPassenger is true for every race that is not a girl-unlock race and is passed into
            // several flag arguments of GetCarTotalAttribute, so the compared attributes differ
            // between the two kinds of race.
            if (raceInfo.HasOpponentCarInfo)
            {
                bool noPassenger = !raceInfo.HasUnlockGirlInfo;
                CarAttributes playerCarAttr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl, true, true, noPassenger, noPassenger, true, noPassenger);
                CarAttributes opponentCarAttr = raceInfo.OpponentCarInfo.Attributes;

                int playerCarPerformance = CommonFunction.CalculatePerformance(playerCarAttr);
                int opponentCarPerformance = CommonFunction.CalculatePerformance(opponentCarAttr);

                // Pink is used only when the bonus is active and the race is not an unlock race;
                // otherwise the label is reset to white.
                if (GameData.Instance.GetPassengerBonusIsActivated() && noPassenger)
                {
                    Color passengerColor = new Color(1.0f, 0.4f, 1.0f, 1.0f);
                    carPerfUserLabel.color = passengerColor;
                }
                else carPerfUserLabel.color = Color.white;
                carPerfUserLabel.text = playerCarPerformance.ToString();
                carPerfOpponentLabel.text = opponentCarPerformance.ToString();
                // The format "+0;-0;0" signs non-zero gaps and leaves zero bare: 1520 vs 1480
                // gives "+40", 1480 vs 1520 gives "-40", and equal values give "0".
                carPerfGapLabel.text = (playerCarPerformance - opponentCarPerformance).ToString("+0;-0;0");
                CommonFunction.SetLabelColorByValue(carPerfGapLabel, false);

                SetCarDetailWindow(playerCarAttr, opponentCarAttr, noPassenger);
            }

            // The unlock layout takes priority over the instant layout, and the normal layout is
            // the fallback; the other two roots are always deactivated.
            if (raceInfo.HasUnlockGirlInfo)
            {
                if (!unlockRaceObject.activeSelf) unlockRaceObject.SetActive(true);
                if (instantRaceObject.activeSelf) instantRaceObject.SetActive(false);
                if (normalRaceObject.activeSelf) normalRaceObject.SetActive(false);

                // Runs on GameData.Instance rather than this component, so deactivating this
                // window does not stop the girl from being built.
                GameData.Instance.StartCoroutine(SetUnlockRaceMapInfo());
            }
            else if (raceInfo.HasInstantRace)
            {
                if (unlockRaceObject.activeSelf) unlockRaceObject.SetActive(false);
                if (!instantRaceObject.activeSelf) instantRaceObject.SetActive(true);
                if (normalRaceObject.activeSelf) normalRaceObject.SetActive(false);

                SetInstantRace();
            }
            else
            {
                if (unlockRaceObject.activeSelf) unlockRaceObject.SetActive(false);
                if (instantRaceObject.activeSelf) instantRaceObject.SetActive(false);
                if (!normalRaceObject.activeSelf) normalRaceObject.SetActive(true);

                SetNormalRaceMapInfo();
            }
        }
    }
    #endregion

    #region Other

    /// <summary>
    /// Captions are set once, and the battle map sub-scene is looked up for closing the window
    /// later.
    /// </summary>
    void Start()
    {
        this.SetLabels();

        var mainsceneManager = MainsceneUIManager.GetInstance();
        if (mainsceneManager != null)
        {
            // The cast assumes the BATTLE_MAP sub-scene is an SSBattleMap.
            battleMap = (SSBattleMap)mainsceneManager.GetSubScene(SUB_SCENES.BATTLE_MAP);
        }
    }

    /// <summary>
    /// Window SetText
    /// </summary>
    void SetLabels()
    {
        // Texts that do not depend on the race, so they are set once here instead of on every
        // SetMapInfo.
        carDetailMaxSpdTagLabel.text = GameData.Instance.GetGameText("attribMaxSpd");
        carDetailAccTagLabel.text = GameData.Instance.GetGameText("attribAcc");
        carDetailStabilityTagLabel.text = GameData.Instance.GetGameText("attribStability");
        carDetailDriftTagLabel.text = GameData.Instance.GetGameText("attribDrift");

        // The cash constant falls back to 0 when it is absent.
        int dailyCash = (int)GameData.Instance.GetVConstNumber("raceDailyRewardCash", 0);
        dailyCashLabel.text = dailyCash.ToString();

        dailyRewardText1Label.text = GameData.Instance.GetGameText("daily_reward_detail_text1");
        dailyRewardText2Label.text = GameData.Instance.GetGameText("daily_reward_detail_text2");
        // One of two unit texts is chosen by CommonFunction.HasLastCharacter on the digit string
        // and passed as the second format argument next to the amount.
        string unitText = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(dailyCash.ToString()) ? "internal_text_1" : "internal_text_2");
        dailyRewardText3Label.text = string.Format(GameData.Instance.GetGameText("daily_reward_detail_text3"), dailyCash.ToString(), unitText);
    }

    /// <summary>
    /// Both paths first clear the checkbox, bCallSubdriver and the cost badge, so showing the panel
    /// never keeps an earlier selection.
    /// </summary>
    private void ShowSubDriverInfo(bool bOn)
    {
        uiChecker.enabled = false;
        bCallSubdriver = false;
        buttonCost.SetActive(false);

        if (bOn)
        {
            subDriverObject.SetActive(true);
            // Shows the current hire cost, which depends on how many times "BattleClear" has been
            // counted.
            costLabel1.text = GetCallSubCost().ToString();
        }
        else
        {
            subDriverObject.SetActive(false);

            buttonCost.SetActive(false);
            buttonBg.width = 100;
            // Restores the narrow 100-wide start button and the label position used when no
            // sub-driver is selected.
            buttonBg.transform.localPosition = buttonBgPos1;
            startLabel.transform.localPosition = startLabelPos1;
        }
    }

    /// <summary>
    /// First decides from the state bits whether the race can be started, then sets the layout by
    /// mode: tutorial, boss, normal mode, or one of the event modes.
    /// </summary>
    private void SetNormalRaceMapInfo()
    {
        if (raceInfo != null)
        {
            ShowSubDriverInfo(false);

            // A state exactly equal to RACE_NORMAL, or any tutorial race, can always be started.
            // Other states are read bit by bit: ENABLE and REMATCH each turn the start button on,
            // and LOCKED shows a notice.
            if (raceInfo.State == (int)RaceInfo.Types.EnumRaceState.RACE_NORMAL || raceInfo.IsTutorialRace)
            {
                lockedNotice.SetActive(false);
                noticeBossNotUnlocked.SetActive(false);
                startButton.SetActive(true);
            }
            else
            {
                lockedNotice.SetActive(false);
                noticeBossNotUnlocked.SetActive(false);
                startButton.SetActive(false);

                if ((raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_ENABLE) != 0)
                {
                    startButton.SetActive(true);
                    // The sub-driver option is offered only for an enabled race whose clear record
                    // carries a flag.
                    if (raceInfo.HasClearRec && raceInfo.ClearRec.HasFlag)
                    {
                        ShowSubDriverInfo(true);
                    }
                }

                if ((raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_REMATCH) != 0)
                {
                    startButton.SetActive(true);
                }

                // A locked boss race shows the boss notice; a locked normal-mode race shows a text
                // naming the race before it; a locked race in any other mode shows no notice.
                if ((raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_LOCKED) != 0)
                {
                    if (raceInfo.HasBoss)
                        noticeBossNotUnlocked.SetActive(true);
                    else
                    {
                        string zoneNumber = string.Empty;
                        if (raceInfo.RaceMode == (int)RaceInfo.Types.EnumRaceMode.NORMAL_RACE)
                        {
                            // The notice uses RaceIndex - 11, while the level label uses RaceIndex
                            // - 10, so the notice names the previous race: zone 3, RaceIndex 15
                            // gives "3-4" here and "3-5" as the level.
                            zoneNumber = string.Format("{0}-{1}", raceInfo.ZoneId, raceInfo.RaceIndex - 11);

                            string unlockCondition = string.Format(GameData.Instance.GetGameText("battlemap_lockrace_desc"), zoneNumber);

                            this.lockedNotice.SetActive(true);
                            UILabel lockedLabel = lockedNotice.GetComponentInChildren<UILabel>();
                            lockedLabel.text = unlockCondition;
                        }
                    }
                }
            }

            // Shared reset before the mode branches; each branch below turns back on only what it
            // needs.
            mapObject.SetActive(false);
            eventRaceObject.SetActive(false);

            rewardObject.transform.localPosition = normalRewardObjectUpperPos;

            carPerformanceObject.SetActive(false);
            carPerformanceSingleObject.SetActive(false);
            // Same condition as DailyRewardCheck, applied at once so the badge is right before the
            // next timed check.
            dailyRewardObject.SetActive(raceInfo.HasDailyRewardTime && Session.Instance.GetServerTime() < raceInfo.DailyRewardTime);

            difficultySprite.enabled = false;
            levelLabel.enabled = false;

            // The tutorial uses the event layout and hides rewards; carPerformanceObject is moved
            // to the middle slot but stays inactive from the reset above.
            if (raceInfo.IsTutorialRace)
            {
                eventRaceObject.SetActive(true);
                rewardObject.SetActive(false);

                carPerformanceObject.transform.localPosition = carPerformanceObjectMiddlePos;

                ShowMapDetailWindow(false);

                eventRaceIconSprite.spriteName = "info_tutorial";
                eventRaceTitleLabel.text = GameData.Instance.GetGameText("Race_Tutorial_iconText");
                eventRaceDescLabel.text = GameData.Instance.GetGameText("Race_Tutorial_desc");
                eventRaceNitroLabel.text = string.Empty;
            }
            else if (raceInfo.HasBoss)
            {
                mapObject.SetActive(true);
                carPerformanceObject.SetActive(true);
                carPerformanceObject.transform.localPosition = carPerformanceObjectLowerPos;

                bossTitleSprite.enabled = true;
                bossTexture.enabled = true;
                // Boss art is loaded by zone id, so zone 3 loads "Image/BattleBoss/boss3"; the
                // as-cast leaves the texture null if the asset is not a Texture.
                bossTexture.mainTexture = ResourceManager.Instance.Load("Image/BattleBoss/boss" + zoneID.ToString(), null) as Texture;

                mapTexture.gameObject.SetActive(false);
            }
            else if (raceInfo.RaceMode == (int)RaceInfo.Types.EnumRaceMode.NORMAL_RACE)
            {
                carPerformanceObject.transform.localPosition = carPerformanceObjectLowerPos;

                mapObject.SetActive(true);
                carPerformanceObject.SetActive(true);
                difficultySprite.enabled = true;
                levelLabel.enabled = true;

                bossTitleSprite.enabled = false;
                bossTexture.enabled = false;

                // Zone and race number shown as "zone-(RaceIndex - 10)", for example zone 2 with
                // RaceIndex 13 shows "2-3".
                levelLabel.text = string.Format("{0}-{1}", raceInfo.ZoneId, raceInfo.RaceIndex - 10);

                if (raceInfo.HasTrack)
                {
                    Vector2 startPoint = Vector2.zero;
                    Vector2 endPoint = Vector2.zero;

                    TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
                    trackData.Set(GameData.Instance.GetRaceTrack(raceInfo.Track));

                    mapTexture.gameObject.SetActive(true);
                    bossTexture.enabled = false;
                    // Renders the track into a texture the size of mapTexture on a clear
                    // background and returns the start and end points in normalized coordinates.
                    mapTexture.mainTexture = TrackMinimapRenderer.Instance.GetRenderTexture(trackData, mapTexture.width, mapTexture.height,
                                                                                            Color.clear,
                                                                                            out startPoint, out endPoint);

                    mapTexture.color = Color.white;

                    // Points are in -1..1 around the centre, so they are scaled by half the
                    // texture size: width 200 and x 0.5 put the marker at 50. When the start is
                    // NaN the markers keep their earlier positions.
                    if (!float.IsNaN(startPoint.x) && !float.IsNaN(startPoint.y))
                    {
                        mapStartSprite.transform.localPosition = new Vector3(startPoint.x * mapTexture.width * 0.5f,
                                                                            startPoint.y * mapTexture.height * 0.5f,
                                                                            0f);
                        mapEndSprite.transform.localPosition = new Vector3(endPoint.x * mapTexture.width * 0.5f,
                                                                            endPoint.y * mapTexture.height * 0.5f,
                                                                            0f);
                    }
                }

            }
            else
            {
                // Event modes show the event layout; a mode other than the three cases leaves the
                // event labels as a previous call set them.
                eventRaceObject.SetActive(true);
                carPerformanceObject.transform.localPosition = carPerformanceObjectMiddlePos;

                ShowMapDetailWindow(false);

                switch ((RaceInfo.Types.EnumRaceMode)raceInfo.RaceMode)
                {
                    case RaceInfo.Types.EnumRaceMode.CHASE_RACE:
                        carPerformanceObject.SetActive(true);

                        eventRaceIconSprite.spriteName = "info_chase";
                        eventRaceTitleLabel.text = GameData.Instance.GetGameText("chase_race");
                        eventRaceDescLabel.text = GameData.Instance.GetGameText("chase_race_desc");
                        eventRaceNitroLabel.text = string.Empty;

                        rewardObject.transform.localPosition = normalRewardObjectLowerPos;
                        break;

                    case RaceInfo.Types.EnumRaceMode.NITRO_RACE:
                        carPerformanceObject.SetActive(true);

                        eventRaceIconSprite.spriteName = "info_nitro";
                        eventRaceTitleLabel.text = GameData.Instance.GetGameText("nitro_race");
                        eventRaceDescLabel.text = GameData.Instance.GetGameText("nitro_race_desc");
                        // The nitro count text is built by formatting the fixed string "10" into
                        // "num_nitro".
                        eventRaceNitroLabel.text = string.Format(GameData.Instance.GetGameText("num_nitro"), "10");

                        rewardObject.transform.localPosition = normalRewardObjectLowerPos;
                        break;

                    case RaceInfo.Types.EnumRaceMode.TIME_ATTACK:
                        // Time attack shows only the player's own performance, so the opponent
                        // comparison popup is closed below.
                        carPerformanceSingleObject.SetActive(true);

                        eventRaceIconSprite.spriteName = "info_timeattack";
                        eventRaceTitleLabel.text = GameData.Instance.GetGameText("timeattack_race");
                        eventRaceDescLabel.text = GameData.Instance.GetGameText("timeattack_race_desc");
                        eventRaceNitroLabel.text = string.Empty;

                        ShowCarDetailWindow(false);

                        rewardObject.transform.localPosition = normalRewardObjectUpperPos;
                        break;
                }
            }

            // Set for every mode, including the tutorial, whose reward block is hidden.
            rewardCoinLabel.text = raceInfo.RewardCoin.ToString();
        }
    }

    /// <summary>
    /// Coroutine: it destroys any earlier girl, waits until the new UIGirl is built, then sets the
    /// state-specific objects. It depends on raceInfo.UnlockGirlInfo and the girl's GNode existing.
    /// </summary>
    private IEnumerator SetUnlockRaceMapInfo()
    {
        if (raceInfo != null)
        {
            int girlID = raceInfo.UnlockGirlInfo.Girlid;
            S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
            GNode gNode = GameData.Instance.GetGirlGNode(girlID);

            if (unlockGirl != null)
            {
                Destroy(unlockGirl.gameObject);
                unlockGirl = null;
            }
            // The callback stores the girl, centres her, lowers her by 140 units, sets depth 40
            // and disables dragging; the UI below runs only after this yield returns.
            yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, unlockGirlPanel.transform, false, false, delegate (UIGirl _uiGirl)
            {
                unlockGirl = _uiGirl;
                // Unity's object truth test is false for both null and destroyed objects, so a
                // failed build skips the layout tweaks.
                if (unlockGirl)
                {
                    unlockGirl.SetTransformCenter(1.0f, 1.0f);
                    Vector3 pos = unlockGirl.transform.localPosition;
                    pos.y -= 140;
                    unlockGirl.transform.localPosition = pos;
                    unlockGirl.SetDepth(40);
                    unlockGirl.SetDragEnable(false);
                }
            }));

            // Every state-specific object is hidden first, so only the case that matches turns its
            // own objects on.
            noticeClosedGirlObject.SetActive(false);
            noticeLockedGirlObject.SetActive(false);
            noticeUnlockedGirlObject.SetActive(false);
            questionMarkSprite.enabled = false;
            unlockStartButton.SetActive(false);
            lockSprite.enabled = false;
            unlockSprite.enabled = false;

            unlockConditionObject.gameObject.SetActive(false);

            ShowMapDetailWindow(false);
            // Closed shows a silhouette and a question mark with no name; Locked shows the name,
            // lock icon and unlock conditions; Unlocked shows the start button and moves the
            // performance block to the upper slot. Any other state leaves all of them hidden.
            switch ((GNode.Types.EnumGNodeState)gNode.State)
            {
                case GNode.Types.EnumGNodeState.GNODE_CLOSED:
                    noticeClosedGirlObject.SetActive(true);
                    questionMarkSprite.enabled = true;
                    unlockGirlNameLabel.text = string.Empty;
                    if (unlockGirl) unlockGirl.SetSilhouette(true);
                    ShowCarDetailWindow(false);
                    carPerformanceObject.SetActive(false);
                    break;

                case GNode.Types.EnumGNodeState.GNODE_LOCKED:
                    noticeLockedGirlObject.SetActive(true);
                    unlockGirlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);
                    lockSprite.enabled = true;
                    this.unlockConditionObject.gameObject.SetActive(true);
                    this.unlockConditionObject.SetData(girlID);
                    ShowCarDetailWindow(false);
                    carPerformanceObject.SetActive(false);
                    break;

                case GNode.Types.EnumGNodeState.GNODE_UNLOCKED:
                    noticeUnlockedGirlObject.SetActive(true);
                    unlockGirlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);
                    unlockStartButton.SetActive(true);
                    unlockSprite.enabled = true;
                    carPerformanceObject.SetActive(true);
                    carPerformanceObject.transform.localPosition = carPerformanceObjectUpperPos;
                    break;
            }
        }
    }

    /// <summary>
    /// Both performance blocks are hidden for instant races; the layout shows three reward slots
    /// and their gain markers instead.
    /// </summary>
    private void SetInstantRace()
    {
        carPerformanceObject.SetActive(false);
        carPerformanceSingleObject.SetActive(false);

        if (raceInfo != null)
        {
            InstantRaceInfo instantRace = raceInfo.InstantRace;
            if (instantRace != null)
            {
                // The title joins the grade text and the "instant_race" text with a space; another
                // grade value leaves the earlier title.
                switch ((InstantRaceInfo.Types.EnumRaceGrade)instantRace.RaceGrade)
                {
                    case InstantRaceInfo.Types.EnumRaceGrade.GRADE1_RACE:
                        instantRaceTitleLabel.text = GameData.Instance.GetGameText("instant_race_grade1") + " " + GameData.Instance.GetGameText("instant_race");
                        break;
                    case InstantRaceInfo.Types.EnumRaceGrade.GRADE2_RACE:
                        instantRaceTitleLabel.text = GameData.Instance.GetGameText("instant_race_grade2") + " " + GameData.Instance.GetGameText("instant_race");
                        break;
                    case InstantRaceInfo.Types.EnumRaceGrade.GRADE3_RACE:
                        instantRaceTitleLabel.text = GameData.Instance.GetGameText("instant_race_grade3") + " " + GameData.Instance.GetGameText("instant_race");
                        break;
                }


                // Item 0 is the win reward and item 2 the A reward, both shown as a grade range
                // and part category, for example "3~5 grade <category>"; item 1 is the B reward,
                // shown as its DeltaNum. A slot with too few items or missing data stays empty.
                instantRaceWinRewardLabel.text = string.Empty;
                if (instantRace.ItemInfoCount > 0)
                {
                    ItemInfo itemInfo = instantRace.GetItemInfo(0);
                    if (itemInfo != null && itemInfo.HasCategory)
                    {
                        instantRaceWinRewardLabel.text = itemInfo.MinGrade.ToString() + "~" + itemInfo.MaxGrade.ToString() + " " + GameData.Instance.GetGameText("grade") + " " + GameData.Instance.GetContentText("partCategory_" + itemInfo.Category);
                    }
                }

                instantRaceBRewardLabel.text = string.Empty;
                if (instantRace.ItemInfoCount > 1)
                {
                    ItemInfo itemInfo = instantRace.GetItemInfo(1);
                    if (itemInfo != null && itemInfo.HasDeltaNum)
                    {
                        instantRaceBRewardLabel.text = itemInfo.DeltaNum.ToString();
                    }
                }

                instantRaceARewardLabel.text = string.Empty;
                if (instantRace.ItemInfoCount > 2)
                {
                    ItemInfo itemInfo = instantRace.GetItemInfo(2);
                    if (itemInfo != null && itemInfo.HasCategory)
                    {
                        instantRaceARewardLabel.text = itemInfo.MinGrade.ToString() + "~" + itemInfo.MaxGrade.ToString() + " " + GameData.Instance.GetGameText("grade") + " " + GameData.Instance.GetContentText("partCategory_" + itemInfo.Category);
                    }
                }

                // gain
                instantRaceAGainObject.SetActive(false);
                instantRaceBGainObject.SetActive(false);
                instantRaceWinGainObject.SetActive(false);
                // The bits are tested in order, so the first matching group wins: 0x1 or 0x2 show
                // all three markers, 0x4 shows B and win, and 0x8 or 0x10 show win only. Flag 0x6
                // matches 0x2 and shows all three.
                if (raceInfo.HasClearRec && raceInfo.ClearRec.HasFlag)
                {
                    if ((raceInfo.ClearRec.Flag & 0x1) != 0 || (raceInfo.ClearRec.Flag & 0x2) != 0)
                    {
                        instantRaceAGainObject.SetActive(true);
                        instantRaceBGainObject.SetActive(true);
                        instantRaceWinGainObject.SetActive(true);
                    }
                    else if ((raceInfo.ClearRec.Flag & 0x4) != 0)
                    {
                        instantRaceBGainObject.SetActive(true);
                        instantRaceWinGainObject.SetActive(true);
                    }
                    else if ((raceInfo.ClearRec.Flag & 0x8) != 0 || (raceInfo.ClearRec.Flag & 0x10) != 0)
                    {
                        instantRaceWinGainObject.SetActive(true);
                    }
                }

                bool hasRematch = (raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_REMATCH) != 0 ? true : false;

                // The button reads "rechallenge!" when the win reward is already gained or the
                // state has the REMATCH bit, and "challenge!" otherwise.
                if (instantRaceWinGainObject.activeSelf || hasRematch)
                {
                    instantRaceStartLabel.text = GameData.Instance.GetGameText("rechallenge") + "!";
                }
                else
                {
                    instantRaceStartLabel.text = GameData.Instance.GetGameText("challenge") + "!";
                }
                // The reward button follows the win marker, so it appears only after the win
                // reward has been gained.
                instantRaceRewardButton.SetActive(instantRaceWinGainObject.activeSelf);

                CarInfo playerCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
                // This layout shows the base FuelConsume without the passenger rule used in
                // SetMapInfo and OnClickStart.
                instantRaceFuelLabel.text = playerCar.FuelConsume.ToString();
            }
        }
    }

    /// <summary>
    /// Fills the three columns of the car detail popup. The gap performance is CalculatePerformance
    /// of the subtracted attributes, not the difference of the two performance values, so it can
    /// differ from the summary gap.
    /// </summary>
    private void SetCarDetailWindow(CarAttributes playerCarAttr, CarAttributes opponentCarAttr, bool usePassengerColor = true)
    {
        CarAttributes diffAttr = CommonFunction.SubtractAttributes(playerCarAttr, opponentCarAttr);

        carDetailPlayerPerformanceLabel.text = CommonFunction.CalculatePerformance(playerCarAttr).ToString();
        carDetailPlayerMaxSpdLabel.text = playerCarAttr.AttribMaxSpd.ToString();
        carDetailPlayerAccLabel.text = playerCarAttr.AttribAcc.ToString();
        carDetailPlayerStabilityLabel.text = playerCarAttr.AttribStability.ToString();
        carDetailPlayerDriftLabel.text = playerCarAttr.AttribDrift.ToString();

        // usePassengerColor lets SetMapInfo skip the pink tint for unlock races.
        Color passengerColor = (GameData.Instance.GetPassengerBonusIsActivated() && usePassengerColor) ? new Color(1.0f, 0.4f, 1.0f, 1.0f) : Color.white;

        carDetailPlayerPerformanceLabel.color = passengerColor;
        carDetailPlayerMaxSpdLabel.color = passengerColor;
        carDetailPlayerAccLabel.color = passengerColor;
        carDetailPlayerStabilityLabel.color = passengerColor;
        carDetailPlayerDriftLabel.color = passengerColor;

        int diffPerformance = CommonFunction.CalculatePerformance(diffAttr);
        int diffMaxSpd = diffAttr.AttribMaxSpd;
        int diffAcc = diffAttr.AttribAcc;
        int diffStability = diffAttr.AttribStability;
        int diffDrift = diffAttr.AttribDrift;

        // The format "+#;-#;+0" shows zero as "+0", unlike the "0" of the summary gap: 12 gives
        // "+12" and -7 gives "-7".
        carDetailGapPerformanceLabel.text = diffPerformance.ToString("+#;-#;+0");
        carDetailGapMaxSpdLabel.text = diffMaxSpd.ToString("+#;-#;+0");
        carDetailGapAccLabel.text = diffAcc.ToString("+#;-#;+0");
        carDetailGapStabilityLabel.text = diffStability.ToString("+#;-#;+0");
        carDetailGapDriftLabel.text = diffDrift.ToString("+#;-#;+0");

        CommonFunction.SetLabelColorByValue(carDetailGapPerformanceLabel, false);
        CommonFunction.SetLabelColorByValue(carDetailGapMaxSpdLabel, false);
        CommonFunction.SetLabelColorByValue(carDetailGapAccLabel, false);
        CommonFunction.SetLabelColorByValue(carDetailGapStabilityLabel, false);
        CommonFunction.SetLabelColorByValue(carDetailGapDriftLabel, false);

        carDetailOpponentPerformanceLabel.text = CommonFunction.CalculatePerformance(opponentCarAttr).ToString();
        carDetailOpponentMaxSpdLabel.text = opponentCarAttr.AttribMaxSpd.ToString();
        carDetailOpponentAccLabel.text = opponentCarAttr.AttribAcc.ToString();
        carDetailOpponentStabilityLabel.text = opponentCarAttr.AttribStability.ToString();
        carDetailOpponentDriftLabel.text = opponentCarAttr.AttribDrift.ToString();
    }

    /// <summary>
    /// Fills up to three descriptor pairs. Inside this method the local trackAttr is a UILabel that
    /// hides the analyzer field of the same name.
    /// </summary>
    private void SetMapDetailWindow(TrackInfo trackInfo)
    {
        bool desc2Replaced = false;

        // A drift rate of 0.4 or more is long and above 0.3 is normal; exactly 0.3 falls to short.
        if (trackInfo.Attrs.DriftRate >= 0.4f)
        {
            trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_long_drift");
            trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_long_drift");
        }
        else if (trackInfo.Attrs.DriftRate > 0.3f)
        {
            trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_normal_drift");
            trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_normal_drift");
        }
        else
        {
            trackDesc1Label.text = GameData.Instance.GetGameText("track_desc_short_drift");
            trackAttr1Label.text = GameData.Instance.GetGameText("track_attr_short_drift");
        }

        // A length of 1300 or more is long and 1000 or less is short. Lengths in between give no
        // distance text, so the drift-count text moves up into slot 2 and slot 3 is cleared.
        if (trackInfo.Attrs.TotalLength >= 1300f)
        {
            trackDesc2Label.text = GameData.Instance.GetGameText("track_desc_long_distance");
            trackAttr2Label.text = GameData.Instance.GetGameText("track_attr_long_distance");
        }
        else if (trackInfo.Attrs.TotalLength <= 1000f)
        {
            trackDesc2Label.text = GameData.Instance.GetGameText("track_desc_short_distance");
            trackAttr2Label.text = GameData.Instance.GetGameText("track_attr_short_distance");
        }
        else
        {
            desc2Replaced = true;
        }

        UILabel desc = mapDesc3Label;
        UILabel trackDesc = trackDesc3Label;
        UILabel trackAttr = trackAttr3Label;

        if (desc2Replaced)
        {
            trackDesc = trackDesc2Label;
            trackAttr = trackAttr2Label;

            trackDesc3Label.text = string.Empty;
            trackAttr3Label.text = string.Empty;
        }

        // Drift entries are counted in pairs with integer division: 15 entries give 7 (many), 11
        // give 5 (blank), and 9 give 4 (few).
        int numDrift = trackInfo.DriftInfoCount / 2;
        if (numDrift >= 7)
        {
            trackDesc.text = GameData.Instance.GetGameText("track_desc_many_drift");
            trackAttr.text = GameData.Instance.GetGameText("track_attr_many_drift");
        }
        else if (numDrift <= 4)
        {
            trackDesc.text = GameData.Instance.GetGameText("track_desc_few_drift");
            trackAttr.text = GameData.Instance.GetGameText("track_attr_few_drift");
        }
        else
        {
            trackDesc.text = string.Empty;
            trackAttr.text = string.Empty;
        }
    }

    /// <summary>
    /// Opening closes the map and daily-reward popups; those calls pass false, which makes no
    /// further calls, so the mutual closing does not loop.
    /// </summary>
    private void ShowCarDetailWindow(bool isShow)
    {
        carDetailObject.SetActive(isShow);
        carDetailButtonSprite.flip = isShow ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

        if (isShow)
        {
            ShowMapDetailWindow(false);
            ShowDailyRewardDetailWindow(false);
        }
    }

    /// <summary>
    /// Opening reads raceInfo.OpponentCarInfo and the analyzer results, so it needs a race with an
    /// opponent and a finished AnalyzeTrack. When the track is not suitable, the viewer is given
    /// the suitable attributes and its callback shows the warning.
    /// </summary>
    private void ShowMapDetailWindow(bool isShow)
    {
        perfViewer.gameObject.SetActive(isShow);
        mapDetailButtonSprite.flip = isShow ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

        if (isShow)
        {
            CarAttributes playerattr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl);
            CarAttributes opponentattr = raceInfo.OpponentCarInfo.Attributes;

            float playerPerf = CommonFunction.CalculatePerformance(playerattr);

            if (!trackAttr.IsSuitable)
            {
                //패널티
                trackAdeLabel.text = GameData.Instance.GetGameText("u_have_cheapcar");
                perfViewer.SetData(playerattr, trackAttr.suitableCarAttr, () =>
                {
                    ShowWaringObject(true);
                });
                
            }
            else
            {
                perfViewer.SetData(playerattr, null);
                trackAdeLabel.text = GameData.Instance.GetGameText("u_have_expcar");
            }
            ShowCarDetailWindow(false);
            ShowDailyRewardDetailWindow(false);
        }
        else
        {
            // Closing also hides the description and the warning and clears the advice text, so a
            // later opening starts blank.
            if (adeDescObject.activeSelf) adeDescObject.SetActive(false);
            if (warningObject.activeSelf) ShowWaringObject(false);
            trackAdeLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Same pattern as the other detail toggles: opening closes the car and map popups.
    /// </summary>
    private void ShowDailyRewardDetailWindow(bool isShow)
    {
        dailyRewardDetailObject.SetActive(isShow);
        dailyRewardButtonSprite.flip = isShow ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

        if (isShow)
        {
            ShowCarDetailWindow(false);
            ShowMapDetailWindow(false);
        }
    }

    /// <summary>
    /// On show, the four attributes are compared with the analyzer's suitable values; flagged ones
    /// get the bad colour, an extra gauge and an entry in the lacking list. On hide, only the text
    /// and the name colours are reset.
    /// </summary>
    private void ShowWaringObject(bool bShow)
    {
        warningObject.SetActive(bShow);

        if (bShow)
        {
            if (trackAttr.suitableCarAttr != null)
            {
                StringBuilder builder = new StringBuilder();
                int perf = CommonFunction.CalculatePerformance(trackAttr.playerCarAttr);

                int[] suitable = new int[] { trackAttr.suitableCarAttr.AttribMaxSpd,
                        trackAttr.suitableCarAttr.AttribAcc,
                        trackAttr.suitableCarAttr.AttribStability,
                        trackAttr.suitableCarAttr.AttribDrift};

                int[] player = new int[] {
                        trackAttr.playerCarAttr.AttribMaxSpd,
                        trackAttr.playerCarAttr.AttribAcc,
                        trackAttr.playerCarAttr.AttribStability,
                        trackAttr.playerCarAttr.AttribDrift
                    };

                for (int i = 0; i < 4; i++)
                {
                    // An attribute is flagged when its suitable value is positive and above
                    // performance times TrackSuitableValue (default 0.06): with performance 2000
                    // the limit is 120, so 150 is flagged and 100 is not.
                    if (suitable[i] > 0 &&
                        suitable[i] > (perf * GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06d)))
                    {
                        names[i].color = badAttrColor;
                        warningGauges[i].enabled = true;

                        // The warning gauge starts where the filled part of the base gauge ends.
                        float width = gauges[i].fillAmount * gauges[i].width;
                        float posX = width + gauges[i].transform.localPosition.x;
                        warningGauges[i].transform.localPosition = new Vector3(posX, gauges[i].transform.localPosition.y, 1f);
                        // Its width is filled × suitable / player, capped at 230 minus the filled
                        // width: filled 100, suitable 150 and player 300 give min(130, 50) = 50.
                        warningGauges[i].width = Mathf.Min(230 - (int)width, (int)(width * suitable[i] / player[i]));

                        if (i == 0) builder.AppendFormat("{0}, ", GameData.Instance.GetGameText("AttribMaxSpd"));
                        else if (i == 1) builder.AppendFormat("{0}, ", GameData.Instance.GetGameText("AttribAcc"));
                        else if (i == 2) builder.AppendFormat("{0}, ", GameData.Instance.GetGameText("AttribStability"));
                        else if (i == 3) builder.AppendFormat("{0}, ", GameData.Instance.GetGameText("AttribDrift"));
                    }
                    else
                    {
                        warningGauges[i].enabled = false;
                        names[i].color = goodAttrColor;
                    }
                }
                // Removes the trailing ", " from the last entry, so "A, B, " becomes "A, B"; with
                // nothing flagged the list is empty.
                string lackList = builder.Length >= 2 ? builder.ToString().Substring(0, builder.Length - 2) : string.Empty;
                trackInfoLabel.text = string.Format(GameData.Instance.GetGameText("perf_is_lack"), lackList);
            }
        }
        else
        {
            trackInfoLabel.text = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                names[i].color = goodAttrColor;
            }

        }

    }
    #endregion

    #region Remain Time Check
    /// <summary>
    /// Runs every frame while the window is active, which keeps the countdown current.
    /// </summary>
    private void Update()
    {
        if (this.gameObject.activeSelf)
        {
            ExpireTimeCheck();
        }
    }

    /// <summary>
    /// Only weekly time-limited races have a countdown; the difference is treated as seconds.
    /// </summary>
    private void ExpireTimeCheck()
    {
        if (raceInfo != null && raceInfo.RaceLifeType == (int)(RaceInfo.Types.EnumRaceLifeType.WEEKLY_TIMELIMIT))
        {
            double dt = raceInfo.ExpireTime - Session.Instance.GetServerTime();

            if (dt < 0)
            {
                // Once the race has expired, the label shows "00" for both minutes and seconds.
                instantRaceRemainTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), "00", "00");
            }
            else
            {
                // Minutes are not wrapped into hours and neither part is zero-padded: 125 seconds
                // give "2" and "5", and 2 hours give 120 minutes.
                int min = (int)(dt / 60d);
                int sec = (int)(dt - min * 60);

                instantRaceRemainTimeLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_expireday_min"), min.ToString(), sec.ToString());
            }
        }
    }


    #endregion

    #region Button Handler
    /// <summary>
    /// Toggles the car detail popup from its own active state.
    /// </summary>
    private void OnClickCarDetail()
    {
        UXAudio.OnTouchSelect();
        ShowCarDetailWindow(!carDetailObject.activeSelf);
    }

    private void OnClickCarDetailWindowClose()
    {
        UXAudio.OnClose();
        ShowCarDetailWindow(false);
    }

    /// <summary>
    /// Toggles the map detail view, using the perfViewer state as open/closed.
    /// </summary>
    private void OnClickMapDetail()
    {
        UXAudio.OnTouchSelect();
        ShowMapDetailWindow(!perfViewer.gameObject.activeSelf);
    }

    private void OnClickMapDetailWindowClose()
    {
        UXAudio.OnClose();
        ShowMapDetailWindow(false);
    }

    /// <summary>
    /// Toggles the suitability description without a sound.
    /// </summary>
    private void OnClickAdeDesc()
    {
        adeDescObject.SetActive(!adeDescObject.activeSelf);
    }

    private void OnClickDailyReward()
    {
        UXAudio.OnTouchSelect();
        ShowDailyRewardDetailWindow(!dailyRewardDetailObject.activeSelf);
    }

    private void OnClickDailyRewardDetailWindowClose()
    {
        UXAudio.OnClose();
        ShowDailyRewardDetailWindow(false);
    }

    /// <summary>
    /// The instant race start runs the same checks as the normal start.
    /// </summary>
    private void OnClickInstanceRaceStart()
    {
        OnClickStart();
    }

    /// <summary>
    /// Counts reward items that carry a category and compares that count with the empty parts
    /// slots. If too few slots are free, it offers to open the parts scene for the current car;
    /// otherwise it sends the reward request and shows a 10-second loading dialog whose timeout
    /// calls NetworkTimeout(false).
    /// </summary>
    private void OnClickInstanceRaceReward()
    {
        UXAudio.OnTouchSelect();

        if (raceInfo != null)
        {
            InstantRaceInfo instantRace = raceInfo.InstantRace;
            if (instantRace != null)
            {
                int itemCount = 0;

                for (int i = 0; i < instantRace.ItemInfoCount; i++)
                {
                    ItemInfo itemInfo = instantRace.GetItemInfo(i);
                    // For example, two category items with one empty parts slot leads to the
                    // storage popup.
                    if (itemInfo.HasCategory)
                        itemCount += 1;
                }

                if (itemCount > GameData.Instance.GetNumPartsInventoryEmptySlot())
                {
                    PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.TEXT,
                                                                        GameData.Instance.GetGameText("insufficient_storage"),
                                                                        GameData.Instance.GetGameText("race_clear_unavailable_parts"),
                                                                        GameData.Instance.GetGameText("go_to_parts"),
                                                                        GameData.Instance.GetGameText("popup_common_cancel"),
                                                                        delegate (bool leftBtn)
                                                                        {
                                                                            if (leftBtn)
                                                                            {
                                                                                GameData.Instance.carIDInPartsSubScene = GameData.Instance.user.UserInfo.Currentcar;
                                                                                MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                                                                            }
                                                                        });
                }
                else
                {
                    Session.Instance.@_.Send(MsgRaceRewardReq.CreateBuilder().SetZoneId(zoneID).SetRaceId(raceInfo.RaceId).Build());
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
                    {
                        GameData.Instance.NetworkTimeout(false);
                    });
                }
            }
        }
    }
    #endregion

    #region Start Button Handler
    /// <summary>
    /// Leaves closing to the battle map sub-scene when one was found in Start.
    /// </summary>
    private void OnClickMapClose()
    {
        UXAudio.OnClose();

        if (battleMap != null)
        {
            battleMap.OnCloseInfoWindow();
        }
    }
    /// <summary>
    /// Reads the "subHireCost" entries until the -1 end marker (at most 100 are checked), then
    /// picks the entry for the "BattleClear" count, clamped to the last entry. With 10, 20, 30, -1
    /// a count of 1 costs 20 and a count of 5 costs 30.
    /// </summary>
    private int GetCallSubCost()
    {
        int maxNumIndex = 0;
        int numPlaycount = GameData.Instance.GetPropertyInt("BattleClear", 0);

        for (int i = 0; i < 100; i++)
        {
            if ((int)GameData.Instance.GetVConst("subHireCost", i) == -1)
            {
                maxNumIndex = i;
                break;
            }
        }
        int[] callSubCostInfo = new int[maxNumIndex];

        for (int i = 0; i < maxNumIndex; i++)
        {
            callSubCostInfo[i] = (int)GameData.Instance.GetVConst("subHireCost", i);
        }

        if (numPlaycount >= maxNumIndex)
            return callSubCostInfo[maxNumIndex - 1];
        else
            return callSubCostInfo[numPlaycount];
    }

    /// <summary>
    /// Toggles the sub-driver selection. Selecting is refused with a popup when the player's lead
    /// is too small or today's limit is used up; otherwise the start button widens and shows the
    /// cost. Unselecting restores the narrow button.
    /// </summary>
    private void OnClickSubChecker()
    {
        if (!bCallSubdriver)
        {
            CarAttributes playerCarAttr = GameData.Instance.GetCarTotalAttribute(GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl);
            CarAttributes opponentCarAttr = raceInfo.OpponentCarInfo.Attributes;

            int playerCarPerformance = CommonFunction.CalculatePerformance(playerCarAttr);
            int opponentCarPerformance = CommonFunction.CalculatePerformance(opponentCarAttr);
            int numPlaycount = GameData.Instance.GetPropertyInt("BattleClear", 0);
            int configVal = (int)GameData.Instance.GetVConstNumber("subHireMax", 0);

            // The daily limit applies only when the "BattleClear" string property equals the
            // device's local date as yyyyMMdd.
            string strDailyRset = System.DateTime.Today.ToString("yyyyMMdd");
            string strPropDailyRset = GameData.Instance.GetPropertyString("BattleClear", null);

            // The lead must be at least 300: 2000 against 1800 is 200 and shows the first popup.
            // Next, a count at or above "subHireMax" on the same day shows the second popup.
            if ((playerCarPerformance - opponentCarPerformance) < 300)
            {
                PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, String.Empty, GameData.Instance.GetGameText("do_u_have_goodcar"), GameData.Instance.GetGameText("popup_common_ok"));
            }
            else if (strDailyRset == strPropDailyRset && numPlaycount >= configVal)
            {
                PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.NONE, String.Empty, GameData.Instance.GetGameText("are_u_rich"), GameData.Instance.GetGameText("popup_common_ok"));
            }
            else
            {
                uiChecker.enabled = true;
                bCallSubdriver = true;
                buttonBg.width = 210;
                buttonBg.transform.localPosition = buttonBgPos2;
                startLabel.transform.localPosition = startLabelPos2;
                // The cost is refreshed on each toggle because it depends on the current
                // "BattleClear" count.
                costLabel2.text = GetCallSubCost().ToString();
                buttonCost.SetActive(true);
            }
        }
        else
        {
            uiChecker.enabled = false;
            bCallSubdriver = false;
            buttonBg.width = 100;
            buttonBg.transform.localPosition = buttonBgPos1;
            startLabel.transform.localPosition = startLabelPos1;

            costLabel2.text = GetCallSubCost().ToString();
            buttonCost.SetActive(false);
        }
    }

    /// <summary>
    /// Only the first failing check shows its popup: illegal retry, garage full, parts inventory
    /// full, item inventory full, then not enough fuel. If all pass, the race is settled by a
    /// sub-driver or started through StartRace.
    /// </summary>
    protected virtual void OnClickStart()
    {
        bool TRUE = true;



        UXAudio.OnStartSound();

        GameData.Instance.isLoseBattle = false;

        TextTutorialManager.GetInstance().ReleaseTutorial();

        if (raceInfo != null)
        {
            // This blocks replaying an ordinary normal-mode race in zone 1 that is already cleared
            // while the zone at index 1 is locked and GetIsStartable(0) holds.
            bool isNotSpecial = !raceInfo.HasBoss && !raceInfo.HasUnlockGirlInfo && (raceInfo.RaceLifeType != (int)(RaceInfo.Types.EnumRaceLifeType.WEEKLY_TIMELIMIT)) && raceInfo.RaceMode == (int)RaceInfo.Types.EnumRaceMode.NORMAL_RACE;
            bool isFirstZone = zoneID == 1;
            bool zoneTwoLocked = GameData.Instance.user.RaceZones.GetRaceZone(1).Locked;
            bool isClearedFirstRace = raceInfo.HasClearRec && raceInfo.ClearRec.HasFlag == TRUE;
            bool isTutorialEstime = GameData.Instance.GetIsStartable(0);

            if (isNotSpecial && isFirstZone && zoneTwoLocked && isClearedFirstRace && isTutorialEstime)
            {
                PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON,
                    "ico_alert",
                    GameData.Instance.GetGameText("popup_illegal_retry"),
                    GameData.Instance.GetGameText("popup_common_ok")
                    );
                return;
            }


            CarInfo playerCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);

            // Same passenger fuel rule as in SetMapInfo, so the cost checked here matches the cost
            // shown.
            int needFuel = playerCar.FuelConsume;

            int passengerindex = GameData.Instance.user.UserInfo.PassengerGirl;
            if (GameData.Instance.user.UserInfo.HasPassengerGirl &&
                passengerindex > 0)
            {
                S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(passengerindex);
                MyGirlInfo myGirlinfo = GameData.Instance.GetMyGirlInfo(passengerindex);
                if (sGirlInfo.Skills == 22 &&
                            GameData.Instance.GetGirlHasSpecificSlotInGirlItem(passengerindex, S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIALDRESSSLOT) &&
                            myGirlinfo.SpecialDressSlot > 0 &&
                            (raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_TUTORIAL_ONBOARD) == 0)
                {
                    needFuel = playerCar.FuelConsume20404;
                }
            }

            // The garage counts as full when the owned cars reach GarageSize; the popup can take
            // the player to the garage.
            if (GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount)
            {
                PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext043")
                    , GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate (bool bRet)
                    {
                        if (bRet)
                        {
                            MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                        }
                    });
            }
            else if (GameData.Instance.GetNumPartsInventoryEmptySlot() < 1)
            {
                PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("racestart_fail_no_parts_inventory_space")
                                                         , GameData.Instance.GetGameText("popup_0003_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate (bool bRet)
                    {
                        if (bRet)
                        {
                            MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                        }
                    });
            }
            else if (GameData.Instance.GetNumItemInventoryEmptySlot() < 1)
            {
                PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("racestart_fail_no_item_inventory_space")
                    , GameData.Instance.GetGameText("popup_0004_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate (bool bRet)
                    {
                        if (bRet)
                        {
                            MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.INVENTORY, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                        }
                    });
            }
            else if (GameData.Instance.GetCurrentFuel() < needFuel)
            {
                // Looks for any owned item whose type has category 605 and stops at the first
                // match.
                bool hasRefill = false;

                foreach (KeyValuePair<int, ItemInfo> pair in GameData.Instance.itemArray)
                {
                    ItemInfo item = pair.Value;
                    S_Item itemType = GameData.Instance.GetItemType(item.Itemtype);
                    if (itemType != null)
                    {
                        if (itemType.Category == 605)
                        {
                            hasRefill = true;
                            break;
                        }
                    }
                }


                // With such an item the item-use popup is shown; if fuel is still short after
                // using it, the cash refill opens.
                if (hasRefill)
                {
                    // 주유권 팝업
                    PopupManager.GetInstance().AddFuelUsePopup(() =>
                    {
                        // 부족해 죽을 수 있으니 체크
                        if (GameData.Instance.GetCurrentFuel() < needFuel)
                        {
                            // 캐쉬주유 팝업.
                            MainsceneUIManager.GetInstance().fuelCreditGoldPanel.OnFuelPlus();
                        }
                    });
                }
                else
                {
                    // The refill price comes from GetRefillCost. Confirming sends the buy-fuel
                    // request with a 10-second loading dialog; declining starts
                    // IEnableNPUPopupCheck.
                    int buyFuelPrice = GameData.Instance.GetRefillCost();
                    // 캐쉬주유 팝업.
                    var popup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_0005_gold_charge_fuel_runout"),
                        EnumCost.CASH, buyFuelPrice,
                        delegate (bool bRet)
                        {
                            if (bRet)
                            {
                                Session.Instance.@_.Send(MsgBuyFuelReq.CreateBuilder().Build());
                                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
                                {
                                    GameData.Instance.NetworkTimeout(false);
                                });
                            }
                            else
                            {
                                StartCoroutine(IEnableNPUPopupCheck());
                            }
                        });
                }
            }
            else
            {
                if (bCallSubdriver)
                {
                    // The garage check is repeated here, before any sub-driver charge.
                    if (GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount)
                    {
                        PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext043")
                            , GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate (bool bRet)
                            {
                                if (bRet)
                                {
                                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                                }
                            });
                    }
                    else
                    {
                        // When the girl-select tutorial applies, it starts the tutorial script
                        // instead and leaves without charging.
                        if (TutorialData.GetIsTutorialCondition(EnumCompletion.GIRL_SELECT_TUTORIAL, raceInfo.RaceIndex))
                        {
                            ScriptManager.Instance.LoadScript(20101, "OpeningSeq", -1);
                            ScriptManager.Instance.SetSwallowTouch(true);
                            ScriptManager.Instance.RunScript(true);

                            GameData.Instance.tutorialStep = EnumCompletion.GIRL_SELECT_TUTORIAL;
                            return;
                        }

                        // The player's cash is compared with the current hire cost; when short,
                        // the popup can open the store on the cash tab, reusing an open store
                        // popup.
                        if (GameData.Instance.user.UserInfo.Cash < GetCallSubCost())
                        {
                            PopupManager.GetInstance().AddCommonPopup(
                                string.Empty,
                                CommonPopup.ICONTYPE.NONE,
                                GameData.Instance.GetGameText("buy_cash"),
                                GameData.Instance.GetGameText("popup_common_move"),
                                GameData.Instance.GetGameText("popup_common_cancel"),
                                (bool b) =>
                                {
                                    if(b)
                                    {
                                        if (PopupManager.GetInstance().storePopup != null)
                                        {
                                            PopupManager.GetInstance().storePopup.SetTapFocus((int)SubShopUIManager.CategoryType.CASH_CATEGORY);
                                        }
                                        else
                                        {
                                            PopupManager.GetInstance().AddStorePopup((int)SubShopUIManager.CategoryType.CASH_CATEGORY);
                                        }
                                    }
                                });
                        }
                        else
                        {
                            // The last played zone is stored both in GameData and in PlayerPrefs,
                            // as StartRace also does.
                            GameData.Instance.lastPlayedRaceZoneID = zoneID;
                            PlayerPrefs.SetString("LAST_PLAYED_ZONEID", GameData.Instance.lastPlayedRaceZoneID.ToString());

                            // The race is not played: a battle result marked as sub-driver and
                            // player win is sent for this race, and the selection is then cleared.
                            Session.Instance.@_.Send(MsgBattleResultReq.CreateBuilder().SetZoneId(zoneID).SetBattleId(raceInfo.RaceId).SetRaceType((int)EnumRaceType.NORMAL_RACE).SetIsSubDriver(true).SetIsPlayerWin(true).Build());
                            ShowSubDriverInfo(false);
                        }
                    }
                }
                else
                {
                    StartRace(raceInfo);
                }
            }
        }
    }

    /// <summary>
    /// Waits frame by frame until no popup is open, then calls SendSpotSaleType(2).
    /// </summary>
    private IEnumerator IEnableNPUPopupCheck()
    {
        while (PopupManager.GetInstance().GetPopupList().Count != 0)
        {
            yield return null;
        }

        GameData.Instance.SendSpotSaleType(2);
    }

    /// <summary>
    /// Hides the fuel panel while tutorial script 20101 runs and waits for it to finish. Then it
    /// restores the panel, moves the tutorial to CHECK_PASSANGER with state 1, and points a flipped
    /// finger at the passenger button.
    /// </summary>
    private IEnumerator IGirlSelectTutorial()
    {
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

        ScriptManager.Instance.LoadScript(20101, "OpeningSeq", -1);
        ScriptManager.Instance.SetSwallowTouch(true);
        ScriptManager.Instance.RunScript(true);

        GameData.Instance.tutorialStep = EnumCompletion.GIRL_SELECT_TUTORIAL;

        while (ScriptManager.Instance.IsProcessing)
        {
            yield return null;
        }

        TextTutorialManager.GetInstance().SetActiveTouch(true);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);

        GameData.Instance.tutorialStep = EnumCompletion.CHECK_PASSANGER;
        GameData.Instance.tutorialState = 1;
        // GameObject.Find returns only active objects, so "SelectPassengerButton" must be active
        // when the script ends, or the focus line below has no transform.
        GameObject button = GameObject.Find("SelectPassengerButton");

        TextTutorialManager.GetInstance().ReleaseTutorial();
        TextTutorialManager.GetInstance().SetButton(button);
        TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Title_1"),
            GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Action_1"), new Vector3(0f, 0f, 0f));
        TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), button.transform.localPosition);

        GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.CHECK_PASSANGER);
        TextTutorialManager.GetInstance().PlayTutorial(1.0f);

        // Resets the script manager once the text tutorial has been set up.
        ScriptManager.Instance.Reset();
    }

    /// <summary>
    /// The race type is EVENT_CHALLENGE for event zones and NORMAL_RACE otherwise. The info window
    /// is closed before any request, so the tutorial paths leave it closed too.
    /// </summary>
    private void StartRace(RaceInfo raceInfo)
    {
        EnumRaceType raceType = SSEventRace.IsEventRace(zoneID) ? EnumRaceType.EVENT_CHALLENGE : EnumRaceType.NORMAL_RACE;

        if (battleMap != null)
        {
            battleMap.OnCloseInfoWindow();
        }

        // 튜토이얼때문에 추가한 내용.
        if ((!GameData.Instance.IsTutorialType(EnumCompletion.GIRLSELECT_VIEWTUTORIAL)) && raceInfo.IsTutorialRace)
        {
            // A tutorial race counts as a tutorial only while GIRLSELECT_VIEWTUTORIAL is not the
            // current tutorial type.
            raceType = EnumRaceType.TUTORIAL_RACE;
        }
        else
        {
            if (TutorialData.GetIsTutorialCondition(EnumCompletion.GIRL_SELECT_TUTORIAL, raceInfo.RaceIndex))
            {
                // The girl-select tutorial replaces the race start: the coroutine runs on GameData
                // and no battle request is sent.
                GameData.Instance.StartCoroutine(IGirlSelectTutorial());
                return;
            }
            else if (TutorialData.GetIsTutorialCondition(EnumCompletion.CHECK_PASSANGER, raceInfo.RaceIndex))
            {
                {
                    // Same passenger-button tutorial as the end of IGirlSelectTutorial, but with
                    // the text offset by 320 on x and a plain finger focus; the race start is
                    // skipped.
                    GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.CHECK_PASSANGER);
                    GameData.Instance.tutorialStep = EnumCompletion.CHECK_PASSANGER;
                    GameData.Instance.tutorialState = 1;
                    GameObject button = GameObject.Find("SelectPassengerButton");

                    TextTutorialManager.GetInstance().ReleaseTutorial();
                    TextTutorialManager.GetInstance().SetButton(button);
                    TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Title_1"),
                        GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Action_1"), new Vector3(320f, 0, 0));
                    TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), button.transform.localPosition);

                    GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.CHECK_PASSANGER);
                    TextTutorialManager.GetInstance().PlayTutorial(1.0f);

                    return;
                }
            }
            else if (GameData.Instance.tutorialStep == EnumCompletion.SLOT_CLOSED_BATTLE)
            {
                // Starting a race finishes the SLOT_CLOSED_BATTLE or WEEKLY_RACE tutorial by
                // clearing the step and state.
                TextTutorialManager.GetInstance().ReleaseTutorial();

                GameData.Instance.tutorialStep = EnumCompletion.NONE;
                GameData.Instance.tutorialState = 0;
                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.SLOT_CLOSED_BATTLE);
            }
            else if (GameData.Instance.tutorialStep == EnumCompletion.WEEKLY_RACE)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();

                GameData.Instance.tutorialStep = EnumCompletion.NONE;
                GameData.Instance.tutorialState = 0;
            }
        }

        // Sends the start request with race type, zone, race id and the locale and voice country
        // codes. The 5-second loading timeout disconnects the session, unlike the 10-second
        // NetworkTimeout used by the other requests.
        Session.Instance.@_.Send(MsgBattleStartReq.CreateBuilder().SetRaceType((int)raceType).SetZoneId(zoneID).SetBattleId(raceInfo.RaceId).SetCc(Locale.GetCountryCode().ToString()).SetVcc(Locale.GetVoiceCountryCode().ToString()).Build());
        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 5f, delegate
        {
            Session.Instance.Disconnect();
        });

        // Saved after sending, so the zone is recorded even if the response never arrives.
        GameData.Instance.lastPlayedRaceZoneID = zoneID;
        PlayerPrefs.SetString("LAST_PLAYED_ZONEID", GameData.Instance.lastPlayedRaceZoneID.ToString());
    }
    #endregion
}
