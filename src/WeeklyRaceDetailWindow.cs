/*
 * A Unity panel for one weekly race. It shows the race title and grade, the player's rank and best
 * time, and a ranking list built from prefab cells. A second detail view shows the girl and car of
 * the selected race preset and lets the player toggle coin-priced buffs before starting. SetData
 * is the entry point: it stores the race, finds the player's rank record, runs the grade-limit and
 * expiry checks, and returns to the ranking view. The first ready click opens the detail view; the
 * second checks the preset, the grade limit and tickets, then sends a battle start request
 * carrying the buff bit mask. Preset edits go out as change requests, and the answer event redraws
 * the preset display.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeeklyRaceDetailWindow : MonoBehaviour
{
	/// <summary>
	/// Panel moved by its TweenPosition when ShowWeeklyRaceDetailWindow opens or closes the window;
	/// OnChangeRacePresetAns also tests this reference before redrawing.
	/// </summary>
	[SerializeField] private GameObject raceDetailObject;

	[SerializeField] private Color beginnerColor;
	[SerializeField] private Color expertColor;
	[SerializeField] private Color masterColor;
	[SerializeField] private Color championColor;
	/// <summary>
	/// Grade bar positions: SetRaceInfo uses the left one for the first three race types and the
	/// centre one for expert, master and champion.
	/// </summary>
	[SerializeField] private Vector3 gradeCenterPos;
	[SerializeField] private Vector3 gradeLeftPos;
	[SerializeField] private UISprite raceBGSprite;
	[SerializeField] private UILabel raceTitleLabel;
	[SerializeField] private StarBar raceGradeBar;
	[SerializeField] private UILabel raceBelowLabel;
	[SerializeField] private GameObject raceRankingObject;
	[SerializeField] private GameObject raceNoRankingObject;
	/// <summary>
	/// ResetPosition is called on this and raceRecordObject after the rank and time labels get new
	/// text.
	/// </summary>
	[SerializeField] private CenterAlign raceRankObject;
	[SerializeField] private CenterAlign raceRecordObject;
	[SerializeField] private UILabel raceRankingLabel;
	[SerializeField] private UILabel raceRankingPercentLabel;
	[SerializeField] private UILabel raceBestRecordTimeLabel;
	
	/// <summary>
	/// Shown or hidden by SetData and ExpireTimeCheck depending on the weekly race end date;
	/// cannotStartDescLabel carries the matching expired text.
	/// </summary>
	[SerializeField] private GameObject startButtonObject;
	[SerializeField] private UILabel cannotStartDescLabel;

	[SerializeField] private GameObject rankingObject;
	[SerializeField] private UIScrollView scrollView;

	// ranking list title
	[SerializeField] private UILabel rankingTitleLabel;
	[SerializeField] private UILabel showRankingRewardButtonLabel;
	
    /// <summary>
    /// Base button sprites, turned off while the matching buff is selected so the on-object below
    /// shows instead.
    /// </summary>
    [SerializeField] private UISprite preventMistakeButton;
    [SerializeField] private UISprite goodUpgradeButton;
    [SerializeField] private UISprite chainBoosterButton;
    [SerializeField] private GameObject onPMObject;
    [SerializeField] private GameObject onGUObject;
    [SerializeField] private GameObject onCBObject;
    [SerializeField] private UILabel buffName;
    [SerializeField] private UILabel buffDesc;
    [SerializeField] private UILabel pmCost;
    [SerializeField] private UILabel guCost;
    [SerializeField] private UILabel cbCost;
    [SerializeField] private GameObject buffDescObject;
    /// <summary>
    /// Marker placed under the last selected buff button; its x follows the clicked button and its
    /// y is fixed at 16.
    /// </summary>
    [SerializeField] private UISprite indicateSprite;
    /// <summary>
    /// Selection state of the three buffs; each true flag has its bit set in buffFlag and its cost
    /// added to totalBuffCost.
    /// </summary>
    private bool isPMChecker;
    private bool isGUChecker;
    private bool isCBChecker;
    /// <summary>
    /// Cost label colours: colorNormal marks an unselected buff, colorSelected a selected one.
    /// </summary>
    private Color colorNormal = new Color(0.99215686F, 1F, 0.7921569F, 1F);
    private Color colorSelected = new Color(0.26666668F, 0.90588236F, 1F, 1F);

	[SerializeField] GameObject detailObject;
	[SerializeField] GameObject costObject;

    [SerializeField] GameObject noGirlObject;

    [SerializeField] GameObject girlObject;
    [SerializeField] UITexture girlTexture;
    [SerializeField] UITexture carTexture;
	[SerializeField] UILabel buttonLabel;
	[SerializeField] UILabel carPerfLabel;

    [SerializeField] UILabel girlPerfLabel;
    [SerializeField] UILabel girlGradeLabel;
    [SerializeField] UILabel carGradeLabel;

    [SerializeField] GameObject girlRoot;
    [SerializeField] GameObject carRoot;

    [SerializeField] GameObject girlChangeButton;
    [SerializeField] GameObject carChangeButton;
    [SerializeField] GameObject initSettingButton;

    [SerializeField] UILabel emptyGirlLabel;
    [SerializeField] UILabel emptyCarLabel;

    [SerializeField] UILabel settingTitleLabel;

    /// <summary>
    /// Ranking cells made by RefreshRank; kept so DestroyCell can destroy them before a rebuild and
    /// none pile up.
    /// </summary>
    private List<WeeklyRaceRankingCell> cellList = new List<WeeklyRaceRankingCell>();

    /// <summary>
    /// Start button label positions: index 0 when the cost object is hidden ("ready" text), index 1
    /// when the ticket cost is shown beside it.
    /// </summary>
    private Vector3[] startLabelPos = 
    {
        new Vector3(4f, 2f, 0f),
        new Vector3(64f, 2f, 0f)
    };


	private WRace wRace;
	/// <summary>
	/// The player's own rank record for wRace, found by matching WRaceId in SetData; null when no
	/// record has matched yet.
	/// </summary>
	private MyWRank myWRank;

    private bool isOpened = false;
    /// <summary>
    /// True when the checked performance is above the race's grade limit; CheckMatch then blocks
    /// the start. Races with id 6 or above always set it false.
    /// </summary>
    private bool gradeMatch = false;

    /// <summary>
    /// Bit mask sent with the battle start: 1 for prevent miss, 2 for good upgrade, 4 for chain
    /// booster, so all three give 7.
    /// </summary>
    private int buffFlag = 0;
    /// <summary>
    /// Sum of the costs of the selected buffs, held as an int; a new buff is allowed only if its
    /// cost fits in coins minus this sum.
    /// </summary>
    private int totalBuffCost = 0;
    private long curGold = 0;

	[SerializeField] private UILabel ticketCountLabel;
    [SerializeField] private GameObject ticketInfoObject;
    [SerializeField] private UILabel ticketDescLabel;

    /// <summary>
    /// Set from the user's coin count only while still zero, so it keeps the first non-zero value
    /// read.
    /// </summary>
    private long lastCreditVal = 0;

    [SerializeField] private WeeklyRoundInfo roundInfoObject;

    /// <summary>
    /// Cost, name and description per buff, filled once by SetLabelText and read by ShowBuffDesc.
    /// </summary>
    private Dictionary<BuffType, LoadedData> buffData = new Dictionary<BuffType, LoadedData>();

    public class LoadedData
    {
        /// <summary>
        /// Holds one buff's coin cost and its localized name and description.
        /// </summary>
        public long buffCost;
        public string buffName;
        public string buffDesc;

        public LoadedData(long _buffCost, string _buffName, string _buffDesc)
        {
            buffCost = _buffCost;
            buffName = _buffName;
            buffDesc = _buffDesc;
        }
    }

	private enum RaceState
	{
		READY = 0,
		START
	}

    /// <summary>
    /// Passes a round index straight to the round info panel.
    /// </summary>
    public void SelectRoundCell(int iRound)
    {
        roundInfoObject.SelectCell(iRound);
    }

	void Awake()
	{
        // onChangeRacePresetAns is a static event; the OnDestroy removal keeps it from calling
        // into a destroyed window.
        GameEvent.Instance.onUserdataChange += OnUserdataChange;
        GameEvent.onChangeRacePresetAns += OnChangeRacePresetAns;
	}

    void OnDestroy()
    {
        GameEvent.Instance.onUserdataChange -= OnUserdataChange;
        GameEvent.onChangeRacePresetAns -= OnChangeRacePresetAns;
    }

	void Start()
	{
        // Builds the round info and gives it a reference to this window, which it can use to call
        // back, e.g. through SelectRoundCell.
        roundInfoObject.SetRoundInfo();
        roundInfoObject.SetWeeklyRaceDetailWindow(this);
	}

	public void SetData(WRace _wRace)
	{
        // The ranking list is rebuilt only when a different race replaces one already set; the
        // first call just stores the race.
        if(wRace != null && wRace.WRaceId != _wRace.WRaceId)
        {
            wRace = _wRace;
            RefreshRank();
        }
        else
		    wRace = _wRace;

        MyWRaceRec rec = GameData.Instance.user.MyWRaceRec;
        // Linear search for the player's rank record of this race; stops at the first match.
        for(int i = 0; i < GameData.Instance.user.MyWRaceRec.MyRankCount; i++)
        {
            MyWRank rank = GameData.Instance.user.MyWRaceRec.GetMyRank(i);
            if(rank.WRaceId == wRace.WRaceId)
            {
                myWRank = rank;
                break;
            }
        }

		SetLabelText();
        SetButton();

        SetDetailObjectInfo();

        if(lastCreditVal == 0)
        {
            lastCreditVal = GameData.Instance.user.UserInfo.Coin;
        }

        // check grade limit
        if(myWRank != null)
        {
            // This grade check uses the user's current car and passenger girl, while CheckMatch
            // uses the car and girl of the selected preset.
            CarInfo carInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
            CarAttributes attrib = GameData.Instance.GetCarTotalAttribute(carInfo.Carid, GameData.Instance.user.UserInfo.PassengerGirl);
            int misc = CommonFunction.CalculatePerformance(attrib);

            // The limit table is indexed by race id minus one, e.g. WRaceId 3 reads entry 2; if
            // that limit is 800 and performance is 820, gradeMatch becomes true.
            int gradeLimit = (int)GameData.Instance.GetVConst("weeklyRace", wRace.WRaceId - 1);
            
            // last race는 제한이 없음
            if(wRace.WRaceId < 6)
                gradeMatch = (misc > gradeLimit);
            else
                gradeMatch = false;

            // A missing end date is treated like a past one: both hide the start button and show
            // the expired text.
            if(!GameData.Instance.user.WraceSet.HasEndDate || GameData.Instance.user.WraceSet.EndDate - Session.Instance.GetServerTime() <= 0)
            {
                startButtonObject.SetActive(false);
                cannotStartDescLabel.text = GameData.Instance.GetGameText("weeklyrace_race_expired");
            }
            else
            {
                startButtonObject.SetActive(true);
                cannotStartDescLabel.text = string.Empty;
            }
        }

        // The title key is "weeklyrace_" plus the enum member name with its first five characters
        // removed, lower-cased.
        rankingTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_" + ((WRace.Types.EnumWRaceType)wRace.WRaceId).ToString().Substring(5).ToLower());
        settingTitleLabel.text = string.Format(GameData.Instance.GetGameText("WEEKLY_RACE_SettingTitle"), rankingTitleLabel.text);

        showRankingRewardButtonLabel.text = GameData.Instance.GetGameText("world_tour_reward");

        // Every SetData ends in the ranking view, with the cost object hidden and the "ready"
        // button label.
        ShowDetailObject(false);

        // Moves the round panel's focus to this race.
        roundInfoObject.FocusRaceRound(wRace.WRaceId);

		ticketCountLabel.text = GameData.Instance.user.UserInfo.FightTicket.ToString();
	}

    public bool GetIsOpened()
    {
        return isOpened;
    }

    public WRace GetWRace()
    {
        return wRace;
    }

	private void SetLabelText()
	{
		// Buff prices are read on each call for the labels, but buffData stores them only on the
		// first call because of the Count check below.
		long pmCoin = (long)GameData.Instance.GetVConstNumber("raceBuffPreventMissCoin");
		long guCoin = (long)GameData.Instance.GetVConstNumber("raceBuffGoodUpgradeCoin");
		long cbCoin = (long)GameData.Instance.GetVConstNumber("raceBuffGoodChainBoostCoin");

        string pmName = GameData.Instance.GetContentText("coinbuff_pm_name");
		string guName = GameData.Instance.GetContentText("coinbuff_gu_name");
		string cbName = GameData.Instance.GetContentText("coinbuff_cb_name");
        string pmDesc = GameData.Instance.GetContentText("coinbuff_pm_desc");
        string guDesc = GameData.Instance.GetContentText("coinbuff_gu_desc");
        string cbDesc = GameData.Instance.GetContentText("coinbuff_cb_desc");

        if(buffData.Count == 0)
        {
            buffData.Add(BuffType.PREVENTMISS, new LoadedData(pmCoin, pmName, pmDesc));
            buffData.Add(BuffType.GOODUPGRADE, new LoadedData(guCoin, guName, guDesc));
            buffData.Add(BuffType.CHAINBOOSTER, new LoadedData(cbCoin, cbName, cbDesc));
        }

		// "N0" formats with group separators and no decimals.
		pmCost.text = pmCoin.ToString("N0");
		guCost.text = guCoin.ToString("N0");
		cbCost.text = cbCoin.ToString("N0");

        // Every label is reset to the unselected colour here, whatever the current selection flags
        // are.
        pmCost.color = colorNormal;
        guCost.color = colorNormal;
        cbCost.color = colorNormal;
	}

    private void ShowBuffDesc(bool isShow = false, BuffType buffType = BuffType.NONE)
    {
        // Shows the panel only when asked to and when the buff has loaded data; BuffType.NONE is
        // never added, so passing it always hides the panel and the marker.
        if(buffData.ContainsKey(buffType) && isShow)
        {
            buffDescObject.SetActive(isShow);
            buffName.text = buffData[buffType].buffName;
            buffDesc.text = buffData[buffType].buffDesc;
            indicateSprite.enabled = true;
        }
        else
        {
            buffDescObject.SetActive(false);
            indicateSprite.enabled = false;
            return;
        }
    }
	/// <summary>
	/// Syncs the button visuals with the three selection flags: a selected buff shows its on-object
	/// and hides its base sprite.
	/// </summary>
	private void SetButton()
	{
        // enable on sprite
        onPMObject.SetActive(isPMChecker);
        onGUObject.SetActive(isGUChecker);
        onCBObject.SetActive(isCBChecker);

        // disable button sprite
        preventMistakeButton.enabled = !isPMChecker;
        goodUpgradeButton.enabled = !isGUChecker;
        chainBoosterButton.enabled = !isCBChecker;
	}

    public void OnClickPreventMistake(GameObject go)
    {
        // Costs and coins are cast to int here, though SetLabelText keeps costs as long.
        int pmCoin = (int)GameData.Instance.GetVConstNumber("raceBuffPreventMissCoin");
		int curCoin = (int)GameData.Instance.user.UserInfo.Coin;

        // Deselect: the flag was true, so XOR clears bit 1 and the cost is returned to the free
        // budget.
        if(isPMChecker)
        {
            isPMChecker = false;
            totalBuffCost -= pmCoin;
            buffFlag ^= 0x00000001;

            pmCost.color = colorNormal;
            SetButton();
            ShowBuffDesc(false, BuffType.PREVENTMISS);
        }
        else
		{
			// Only coins not already claimed by other selected buffs count, e.g. 1000 coins with
			// 600 committed and a 500 cost gives 500 <= 400, which fails and opens the buy-coins
			// popup.
			if(pmCoin <= curCoin - totalBuffCost)
			{
				isPMChecker = !isPMChecker;
                totalBuffCost += pmCoin;
                buffFlag |= 0x00000001;
				pmCost.color = colorSelected;
				SetButton();
				ShowBuffDesc(true, BuffType.PREVENTMISS);
                Vector3 pos = go.transform.localPosition;
                // Puts the marker under the clicked button.
                indicateSprite.transform.localPosition = new Vector3(pos.x, 16f, 0);
			}
			else
			{
				// Confirming this popup opens the store popup with argument 5.
				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), (bool b) => {
                    if(b)
                        PopupManager.GetInstance().AddStorePopup(5);
                }, -1);
			}
        }
    }
    /// <summary>
    /// Same toggle as OnClickPreventMistake, using bit 2 and the good-upgrade price.
    /// </summary>
    public void OnClickGoodUpgrade(GameObject go)
    {
        int guCoin = (int)GameData.Instance.GetVConstNumber("raceBuffGoodUpgradeCoin");
		int curCoin = (int)GameData.Instance.user.UserInfo.Coin;

        if(isGUChecker)
        {
            isGUChecker = false;
            totalBuffCost -= guCoin;
            // The flag was true, so XOR clears bit 2 here.
            buffFlag ^= 0x00000002;

            guCost.color = colorNormal;
            SetButton();
            ShowBuffDesc(false, BuffType.GOODUPGRADE);

        }
        else
		{
			// Affordability uses coins minus the costs already committed to other buffs.
			if(guCoin <= curCoin - totalBuffCost)
			{
				isGUChecker = !isGUChecker;
                buffFlag |= 0x00000002;
                totalBuffCost += guCoin;
				guCost.color = colorSelected;
				SetButton();
                ShowBuffDesc(true, BuffType.GOODUPGRADE);
                Vector3 pos = go.transform.localPosition;
                indicateSprite.transform.localPosition = new Vector3(pos.x, 16f, 0);
			}
			else
			{
				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), (bool b) => {
                    if(b)
                        PopupManager.GetInstance().AddStorePopup(5);
                }, -1);
			}


        }
    }
    /// <summary>
    /// Same toggle as the other buffs, using bit 4 and the chain-booster price.
    /// </summary>
    public void OnClickChainBooster(GameObject go)
    {
        int cbCoin = (int)GameData.Instance.GetVConstNumber("raceBuffGoodChainBoostCoin");
		int curCoin = (int)GameData.Instance.user.UserInfo.Coin;

        if(isCBChecker)
        {
            isCBChecker = false;
            totalBuffCost -= cbCoin;
            // The flag was true, so XOR clears bit 4 here.
            buffFlag ^= 0x00000004;

            cbCost.color = colorNormal;
            SetButton();
            ShowBuffDesc(false, BuffType.CHAINBOOSTER);
        }
        else
		{
			// Affordability uses coins minus the costs already committed to other buffs.
			if(cbCoin <= curCoin - totalBuffCost)
			{
				isCBChecker = !isCBChecker;
                buffFlag |= 0x00000004;
                totalBuffCost += cbCoin;
				cbCost.color = colorSelected;
				SetButton();
                ShowBuffDesc(true, BuffType.CHAINBOOSTER);
                Vector3 pos = go.transform.localPosition;
                indicateSprite.transform.localPosition = new Vector3(pos.x, 16f, 0);
			}
			else
			{
				PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_coin"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), (bool b) => {
                    if(b)
                        PopupManager.GetInstance().AddStorePopup(5);
                }, -1);
			}

        }
    }

    /// <summary>
    /// Redraws the preset girl and car and the ticket count from current user data.
    /// </summary>
    public void OnUserDataChange()
    {
        SetDetailObjectInfo();

		ticketCountLabel.text = GameData.Instance.user.UserInfo.FightTicket.ToString();
    }

    /// <summary>
    /// Destroys both the ranking cells here and the cells owned by the round info panel.
    /// </summary>
    private void DestroyDynamicObject()
    {
        DestroyCell();
        roundInfoObject.DestroyCell();
    }

    private void DestroyCell()
    {
        foreach(var cell in cellList)
        {
            Destroy(cell.gameObject);
        }

        cellList.Clear();
    }

    /// <summary>
    /// Shows the preset car: picture, grade and performance. A car id of 0 or less shows the
    /// empty-car label instead.
    /// </summary>
    private void UpdateCarInfo(int carID, int girlID)
    {
        if(carID > 0)
        {
            CarInfo info = GameData.Instance.GetCarInfo(carID);
            // An unknown car id returns early and leaves whatever car visuals were shown before.
            if(info == null) return;

            // The render coroutine runs on ResourceManager, not on this component, and the texture
            // is applied later in the callback; a null result keeps the old picture.
            ResourceManager.Instance.StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(info, (Texture texture) =>
            {
                if(texture == null) return;

                carTexture.mainTexture = texture;
                carTexture.enabled = true;
            }, 318, 180, 0.078431375f, 0.49411765f));

            S_Car type = GameData.Instance.GetCarType(info.Cartype);
            carGradeLabel.text = type.Grade.ToString();
            carRoot.SetActive(true);
            emptyCarLabel.enabled = false;

			// 성능지수 계산
	        CarAttributes bonus = GameData.Instance.GetCarTotalAttribute(carID, girlID);
			carPerfLabel.text = CommonFunction.CalculatePerformance(bonus).ToString();
        }
        else
        {
            carRoot.SetActive(false);
            emptyCarLabel.enabled = true;
        }
    }

	/// <summary>
	/// Girl performance is the performance of her item bonus plus that of her passenger bonus with
	/// the given car.
	/// </summary>
	public int GetGirlPerformance(int girlID, int carID)
	{
		MyGirlInfo girlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		CarAttributes itemBonus = GameData.Instance.GetItemBonus(girlID);
        CarAttributes passengerBonus = GameData.Instance.GetPassengerBonus((int)girlInfo.Girlid, carID);

		return CommonFunction.CalculatePerformance(itemBonus) + CommonFunction.CalculatePerformance(passengerBonus);
	}

    /// <summary>
    /// Shows the preset girl: picture, rarity and root object. A girl id of 0 or less shows the
    /// empty-girl label.
    /// </summary>
    private void UpdateGirlInfo(int girlID, int carID)
    {
        if(girlID > 0)
        {
            MyGirlInfo info = GameData.Instance.GetMyGirlInfo(girlID);
            // An unknown girl id returns early and leaves the earlier girl visuals as they were.
            if(info == null) return;

            StartCoroutine(GirlImageManager.Instance.GetGirlImage(info, GirlImageManager.IMAGE_TYPE.GIRLGIFT_CELL, (Texture2D tex, bool isReloaded) =>
            {
                if(tex != null)
                {
                    girlTexture.mainTexture = tex;
                    girlTexture.mainTexture.wrapMode = TextureWrapMode.Clamp;
                    // Rect is x, y, width and height in UV space, so this shows a vertical band of
                    // the image starting at 0.293 with height 0.723.
                    girlTexture.uvRect = new Rect(0, 0.293f, 1, 0.723f);
                    girlTexture.enabled = true;
                }
            }));


            CarInfo cinfo = GameData.Instance.GetCarInfo(carID);
            // The attribute lookup is skipped when no car info is found for carID.
            if(cinfo != null)
            {
                CarAttributes bonus = GameData.Instance.GetCarTotalAttribute(cinfo.Carid, (int)info.Girlid, false, false, true, true, false);
            }

            girlGradeLabel.text = info.Rarity.ToString();

            
            girlRoot.SetActive(true);
            emptyGirlLabel.enabled = false;
		}
        else
        {
            girlRoot.SetActive(false);
            emptyGirlLabel.enabled = true;
        }
    }

	/// <summary>
	/// Fills the race header and rank box. The first three race types keep the grade bar at the
	/// left position and show the below label; expert, master and champion set a title gradient
	/// colour, 4, 5 or 6 stars, and the centre position.
	/// </summary>
	private void SetRaceInfo()
	{
		switch((WRace.Types.EnumWRaceType)wRace.WRaceId)
		{
			case WRace.Types.EnumWRaceType.beginner:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_rookie");
			raceGradeBar.transform.localPosition = gradeLeftPos;
			raceBelowLabel.enabled = true;
				break;
			case WRace.Types.EnumWRaceType.junior:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_junior");
			raceGradeBar.transform.localPosition = gradeLeftPos;
			raceBelowLabel.enabled = true;
				break;
			case WRace.Types.EnumWRaceType.normal:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_beginner");
			raceGradeBar.transform.localPosition = gradeLeftPos;
			raceBelowLabel.enabled = true;
				break;
			case WRace.Types.EnumWRaceType.expert:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_expert");
			raceTitleLabel.gradientBottom = expertColor;
			raceGradeBar.SetNumStar(4);
			raceGradeBar.transform.localPosition = gradeCenterPos;
			raceBelowLabel.enabled = false;
				break;
			case WRace.Types.EnumWRaceType.master:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_master");
			raceTitleLabel.gradientBottom = masterColor;
			raceGradeBar.SetNumStar(5);
			raceGradeBar.transform.localPosition = gradeCenterPos;
			raceBelowLabel.enabled = false;
				break;
			case WRace.Types.EnumWRaceType.champion:
			raceTitleLabel.text = GameData.Instance.GetGameText("weeklyrace_champion");
			raceTitleLabel.gradientBottom = championColor;
			raceGradeBar.SetNumStar(6);
			raceGradeBar.transform.localPosition = gradeCenterPos;
			raceBelowLabel.enabled = false;
				break;
		}

		// The rank box is used only when a rank record exists and it has a time; otherwise the
		// no-ranking object is shown.
		if(myWRank != null && myWRank.HasTimeRecord)
		{
			raceRankingObject.SetActive(true);
			raceNoRankingObject.SetActive(false);

			raceRankingLabel.text = string.Format(GameData.Instance.GetGameText("weeklyrace_rank"), myWRank.Rank.ToString());
			// Percent text appears only for ranks above 50 and is truncated, e.g. RankPercent
			// 0.123 gives "12"; ranks of 50 or better show no percent.
			raceRankingPercentLabel.text = (myWRank.Rank > 50) ? string.Format(GameData.Instance.GetGameText("weeklyrace_rank_percent"), ((int)(myWRank.RankPercent * 100f)).ToString()) : string.Empty;
			// "F3" shows the best time with three decimals.
			raceBestRecordTimeLabel.text = myWRank.TimeRecord.ToString("F3");
            raceRankObject.ResetPosition();
            raceRecordObject.ResetPosition();
		}
		else
		{
			raceRankingObject.SetActive(false);
			raceNoRankingObject.SetActive(true);
		}
	}

    /// <summary>
    /// Rebuilds the ranking list from the latest race data, one prefab cell per rank entry.
    /// </summary>
    public void RefreshRank()
    {
        DestroyCell();

	    if(wRace != null)
	    {
            // Replaces wRace with the current copy from GameData, found by the same race type.
            wRace = GameData.Instance.GetWRace((WRace.Types.EnumWRaceType)wRace.WRaceId);
            int maxRank = wRace.RankCount;
    		for(int i = 0; i < maxRank; i++)
    		{
    			GameObject go = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/WeeklyRaceRankingCell")) as GameObject;
    			go.transform.parent = scrollView.transform;
                go.transform.localScale = Vector3.one;
    			// Cells are stacked 78 units apart from y = 154, e.g. index 0 at 154 and index 2
    			// at -2.
    			go.transform.localPosition = new Vector3(-41, 154 -i * 78, 0f); 
    
    			WeeklyRaceRankingCell cell = go.GetComponent<WeeklyRaceRankingCell>();
    			cell.SetData(wRace.GetRank(i));
                cellList.Add(cell);
    		}
        }
    }

    public void RefreshRoundInfo()
    {
        roundInfoObject.RefreshRoundInfo();
    }

    /// <summary>
    /// Needs wRace to be set, since GetCurrentPreset reads it.
    /// </summary>
    public void SetDetailObjectInfo()
    {
        RacePreset activePreset = GetCurrentPreset();

        // Without a preset for the selected round, or while this object is inactive, both slots
        // show empty and only the init setting button is offered.
        if(activePreset != null && gameObject.activeSelf)
        {
            UpdateGirlInfo(activePreset.Girlid, activePreset.Carid);
            UpdateCarInfo(activePreset.Carid, activePreset.Girlid);

            girlChangeButton.SetActive(true);
            carChangeButton.SetActive(true);
            initSettingButton.SetActive(false);
        }
        else
        {
            // Passing -1 takes the empty branch in both update methods.
            UpdateGirlInfo(-1, -1);
            UpdateCarInfo(-1, -1);

            girlChangeButton.SetActive(false);
            carChangeButton.SetActive(false);
            initSettingButton.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles the ticket cost next to the start button and swaps the button text and position
    /// between "ready" and "start".
    /// </summary>
    private void ShowCostObject(bool bOn)
    {
        costObject.SetActive(bOn);
        
        if(bOn)
        {
		    UILabel requireLabel = costObject.GetComponentInChildren<UILabel>();
		    // If the cost object has no label, this returns before the button text and position
		    // are updated.
		    if(requireLabel == null) return;

            // The ticket cost falls back to 1 when the constant is not found, matching the check
            // in OnClickStart.
            int requireCost = (int)GameData.Instance.GetVConstNumber("fightRaceNeededTicket", 1d);
		    requireLabel.text = requireCost.ToString();
        }

        string label = (bOn) ? "start_weeklyrace" : "ready_to_weeklyrace";
        buttonLabel.text = GameData.Instance.GetGameText(label);
        buttonLabel.transform.localPosition = startLabelPos[(bOn) ? 1 : 0];
    }

    /// <summary>
    /// The ranking list and the detail view are never shown together.
    /// </summary>
    private void ShowDetailObject(bool isShow)
    {
        if(isShow)
        {
            SetDetailObjectInfo();
        }

        rankingObject.SetActive(!isShow);
        detailObject.SetActive(isShow);
        
        ShowCostObject(isShow);
    }
	
    /// <summary>
    /// Opens or closes the sliding panel. While open, the expiry check runs every second from the
    /// moment of opening.
    /// </summary>
    public void ShowWeeklyRaceDetailWindow(bool isShow)
    {
        isOpened = isShow;

        TweenPosition t = raceDetailObject.GetComponent<TweenPosition>();
        t.PlayCustom(isShow);

        if(isShow)
        {
            InvokeRepeating("ExpireTimeCheck", 0f, 1f);
        }
        else
        {
            // Buff selection is cleared on both open and close, so no choice carries over between
            // visits.
            ResetBuffData();
            CancelInvoke("ExpireTimeCheck");
        }

        ResetBuffData();
    }

    /// <summary>
    /// Hides the start button once the weekly race end date has passed.
    /// </summary>
    private void ExpireTimeCheck()
    {
        if(GameData.Instance.user.WraceSet.HasEndDate)
        {
            double time = GameData.Instance.user.WraceSet.EndDate - Session.Instance.GetServerTime();
            if(time < 0f)
            {
                if(startButtonObject.activeSelf)
                {
                    startButtonObject.SetActive(false);
                    cannotStartDescLabel.text = GameData.Instance.GetGameText("weeklyrace_race_expired");
                }
            }
            else if(!startButtonObject.activeSelf && gradeMatch)
            {
                startButtonObject.SetActive(true);
                cannotStartDescLabel.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Checks that the selected preset has a car and that the preset's car and girl do not exceed
    /// the race's grade limit. It shows a notice and returns false otherwise. It also updates
    /// gradeMatch, which ExpireTimeCheck reads.
    /// </summary>
    private bool CheckMatch()
    {
		RacePreset currentPreset = GetCurrentPreset();

		// A missing preset and a preset with no car (id 0 or less) both count as an empty car.
		if(currentPreset == null || (currentPreset != null && currentPreset.Carid <= 0))
        {
            PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("empty_car"), 1f);
            return false;
        }

		CarInfo info = GameData.Instance.GetCarInfo(currentPreset.Carid);
		CarAttributes bonus = GameData.Instance.GetCarTotalAttribute(currentPreset.Carid, currentPreset.Girlid);
        int misc = CommonFunction.CalculatePerformance(bonus);

        int gradeLimit = (int)GameData.Instance.GetVConst("weeklyRace", wRace.WRaceId - 1);

        if(wRace.WRaceId < 6)
            gradeMatch = misc > gradeLimit;
        else
            gradeMatch = false;

        if(gradeMatch)
        {
            PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("weeklyrace_cannot_play"), 1f);
            return false;
        }

        return true;
    }


	/// <summary>
	/// The start sequence is: grade and car check, then sound, then the ticket check; the request
	/// is sent only when all pass.
	/// </summary>
	private void OnClickStart()
	{
		// check grade limit
        if(!CheckMatch()) return;

		UXAudio.OnGo();

		// check ticket
		int needFightTicket = (int)GameData.Instance.GetVConstNumber("fightRaceNeededTicket", 1d);
		if(needFightTicket <= GameData.Instance.user.UserInfo.FightTicket)
		{
			// Race type 3 marks this as a weekly race start. The race id is derived from the round
			// panel's selection, and the buff bit mask goes along.
			MsgBattleStartReq reqMsg = MsgBattleStartReq.CreateBuilder().SetRaceType(3).SetWRaceId(roundInfoObject.GetRaceIDWithRound(wRace)).SetBuffFlag(buffFlag).Build();
			Session.Instance._.Send(reqMsg);
			// The loading dialog waits up to 10 seconds before calling the network timeout
			// handler.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {GameData.Instance.NetworkTimeout();});
		}
		else
		{
			// With too few tickets, confirming this popup opens the store popup with argument 1.
			PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, string.Empty, GameData.Instance.GetGameText("have_no_versus_ticket"), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), (bool b) => {
                if(b){
                    PopupManager.GetInstance().AddStorePopup(1);
                }
			}, Vector3.one);
		}
	}

	private void OnClickDescCancel()
	{
	}

	private void OnClickShowReward()
	{
		PopupManager.GetInstance().AddWeeklyRaceRewardPopup(wRace);
	}

	/// <summary>
	/// Two-step button: the first click opens the detail view, and a click while the detail view is
	/// visible tries to start the race.
	/// </summary>
	public void OnClickReady2Race()
	{
		if(detailObject.activeSelf == false)
		{
			ShowDetailObject(true);
		}
		else
		{
			OnClickStart();
		}
	}

    /// <summary>
    /// Opens the passenger picker for the current preset and sends a preset change that keeps the
    /// preset's type and car but uses the chosen girl.
    /// </summary>
    private void OnClickChangeGirl()
    {
        RacePreset racePreset = GetCurrentPreset();

        if(racePreset == null) return;

        SUB_SCENES currentSubScene = MainsceneUIManager.GetInstance().GetCurrentSubSceneType();
        // The current sub scene and car id are saved in PlayerPrefs before the picker opens.
        PlayerPrefs.SetInt("from_setting_subscene", (int)currentSubScene);
        PlayerPrefs.SetInt("change_setting_car_id", racePreset.Carid);
         
        PopupManager.GetInstance().AddPassengerSelectPopup((int girlID) =>
        {
			SendMsgChangeRacePreset(racePreset.PresetType, racePreset.Carid, girlID);
            CarPerformanceLagerWindow.InitializePlayerPrefs();
        });
    }

    /// <summary>
    /// Goes to the garage to change the car, leaving the context in PlayerPrefs for that scene to
    /// read.
    /// </summary>
    private void OnClickChangeCar()
    {
        RacePreset activePreset = GetCurrentPreset();

        if(activePreset == null) return;

        SUB_SCENES currentSubScene = MainsceneUIManager.GetInstance().GetCurrentSubSceneType();
        PlayerPrefs.SetInt("from_setting_subscene", (int)currentSubScene);
        PlayerPrefs.SetInt("change_setting_car_id", activePreset.Carid);
        PlayerPrefs.SetInt("change_setting_girl_id", activePreset.Girlid);

        // The race index is stored as the selected race minus one, while the round index is stored
        // unchanged.
        PlayerPrefs.SetInt("change_setting_race_index", roundInfoObject.GetSelectedRace() - 1);
        PlayerPrefs.SetInt("change_setting_round_index", roundInfoObject.GetSelectedRound());
        PlayerPrefs.SetInt("change_setting_racepresettype", activePreset.PresetType);

        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }


    /// <summary>
    /// Each click toggles the ticket info panel and refills its text; the daily free ticket count
    /// falls back to 10 and fills both format slots.
    /// </summary>
    public void OnClickTicketInfo()
    {
        ticketInfoObject.SetActive(!ticketInfoObject.activeSelf);

        int dailyFree = (int)GameData.Instance.GetVConstNumber("fightRaceDailyFreeTicket", 10d);
		ticketDescLabel.text = string.Format(GameData.Instance.GetGameText("fight_ticket_desc"), dailyFree.ToString(), dailyFree.ToString());
    }

    public void OnClickShopOpen()
    {
        PopupManager.GetInstance().AddStorePopup(3);
    }

    public void OnClickInfoExit()
    {
        ticketInfoObject.SetActive(false);
    }

    /// <summary>
    /// Clears the three selections, the bit mask and the committed cost, and hides the buff
    /// description. Label colours and button sprites are not touched here.
    /// </summary>
    private void ResetBuffData()
    {
        isPMChecker = false;
        isGUChecker = false;
        isCBChecker = false;

        buffFlag = 0x00000000;
        totalBuffCost = 0;

        ShowBuffDesc(false, BuffType.NONE);
    }

    // UI에서 round의 absoluteIndex로 타입 결정
    private int GetWRaceTypeToRacePresetType(WRace.Types.EnumWRaceType type, int iRound = 0)
    {
        // The first three race types map to one preset type each, whatever the round. The last
        // three add an offset for the round, counted from 1, e.g. round 3 of master gives
        // betaMaster + 2. Any other type gives -1.
        switch(type)
        {
            case WRace.Types.EnumWRaceType.beginner: return (int)RacePreset.Types.PresetType.betaNormal;
            case WRace.Types.EnumWRaceType.junior: return (int)RacePreset.Types.PresetType.betaJunior;
            case WRace.Types.EnumWRaceType.normal: return (int)RacePreset.Types.PresetType.betaBeginner;
            case WRace.Types.EnumWRaceType.expert: return (int)RacePreset.Types.PresetType.betaExpert + (iRound - 1);
            case WRace.Types.EnumWRaceType.master: return (int)RacePreset.Types.PresetType.betaMaster + (iRound - 1);
            case WRace.Types.EnumWRaceType.champion: return (int)RacePreset.Types.PresetType.betaChampion + (iRound -1);
        }

        return -1;
    }

    /// <summary>
    /// After confirmation, writes a preset for the selected race and round using the user's current
    /// car and passenger girl. A preset type of -1 sends nothing.
    /// </summary>
    public void OnClickInitSetting()
    {
        PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("init_setting_popup_msg"), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), (bool bOk) =>
        {
            if(bOk)
            {
                int presetType = GetWRaceTypeToRacePresetType(((WRace.Types.EnumWRaceType)wRace.WRaceId), roundInfoObject.GetSelectedRound());
                if(presetType != -1)
                    SendMsgChangeRacePreset(presetType, GameData.Instance.user.UserInfo.Currentcar, GameData.Instance.user.UserInfo.PassengerGirl);
            }
        }, Vector3.zero);
    }
    private void SendMsgChangeRacePreset(int racePresetType, int carID, int girlID)
	{
		// The request carries one preset in its set; the reply arrives through
		// onChangeRacePresetAns, which redraws the preset display.
		RacePresetSet.Builder presetSetBuilder = RacePresetSet.CreateBuilder().AddRacePreset(RacePreset.CreateBuilder().SetPresetType(racePresetType).SetGirlid(girlID).SetCarid(carID).Build());
		MsgChangeRacePresetReq reqMsg = MsgChangeRacePresetReq.CreateBuilder().SetRacePresetSet(presetSetBuilder).Build();
		Session.Instance._.Send(reqMsg);
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {GameData.Instance.NetworkTimeout();});
	}

    private void OnUserdataChange()
    {
    }


    /// <summary>
    /// Redraws the preset slots when a preset change answer arrives, but only while the panel
    /// reference is set.
    /// </summary>
    private void OnChangeRacePresetAns()
    {
        if(raceDetailObject != null)
        {
            SetDetailObjectInfo();
        }
    }

	/// <summary>
	/// Returns the first preset in the user's set whose type equals the argument, or null if none
	/// matches.
	/// </summary>
	private RacePreset GetRacePreset(int resetType)
	{
		int cnt = GameData.Instance.user.RacePresetSet.RacePresetCount;
		for(int i = 0; i < cnt; i++)
		{
			RacePreset preset = GameData.Instance.user.RacePresetSet.GetRacePreset(i);
			if(preset.PresetType == resetType)
				return preset;
		}

		return null;
	}

    /// <summary>
    /// Picks the preset from the race type and the round selected in the round panel. wRace must
    /// have been set by SetData first.
    /// </summary>
    private RacePreset GetCurrentPreset()
    {
		int presetType = GetWRaceTypeToRacePresetType(((WRace.Types.EnumWRaceType)wRace.WRaceId), roundInfoObject.GetSelectedRound());
		RacePreset currentPreset = GetRacePreset(presetType);

        return currentPreset;
    }
}
