/*
 * Shows the user's event races as a horizontally scrolled grid of cells, along with their event
 * race ticket count. Enter hides the 3D background, sets up the top bar's Prev button, subscribes
 * to user data changes and calls SetData. Exit undoes the subscription, restores the announce
 * filter and destroys the cells, so each Enter must be matched by an Exit. SetData builds the
 * cells once, fills them from the battle table's event areas and plays an opening wipe. Static
 * helpers look up zone, reward and battle area records, converting zone ids to battle area ids by
 * adding RACE_ZONE_BASEINDEX.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Event race screen.
/// </summary>
public class SSEventRace : SubScene 
{
    //================================================================================
	// Constant
	//================================================================================
    public const int RACE_ZONE_BASEINDEX = 50000;

    /// <summary>
    /// CreateSlots uses this as its cell count, creating RACE_TICKET_BUY_CASH + 1 = 11 cells.
    /// </summary>
    public const int RACE_TICKET_BUY_CASH = 10;


    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid uiGrid;
    /// <summary>
    /// Left and right edge sprites of the opening wipe; IOpenEffect moves and fades them, then
    /// hides them.
    /// </summary>
    [SerializeField] private UISprite  openEffectLSprite;
    [SerializeField] private UISprite  openEffectRSprite;
    [SerializeField] private UILabel ticketCountLabel;
    [SerializeField] private GameObject ticketHelpWindowObject;
    [SerializeField] private GameObject aboutEventRaceWindowObject;


    /// <summary>
    /// SetData uses these to size the clip as min(1280, max(4, count + 1) * 380); even four cells
    /// span 1520, so with these values the width is always 1280.
    /// </summary>
    private float SCROLLVIEW_WIDTH   = 1280.0f;
    private float EVENTRACE_CELL_WIDTH = 380.0f;

    /// <summary>
    /// Filled once by CreateSlots and emptied by DestroyEventRaceCell on Exit.
    /// </summary>
    private List<EventRaceCell> cellList = new List<EventRaceCell>();

    public static int selectedZoneId = 0;

    /// <summary>
    /// Returns the live list itself, so callers see later rebuilds and clears.
    /// </summary>
    public List<EventRaceCell> GetCellList()
    {
        return cellList;
    }

	//----------------------------------------
	// Android 端末の戻るボタン押下のコールバック
	//----------------------------------------
	public override void OnClickAndroidBackButton ()
	{
		this.OnClickBack();
	}

	//----------------------------------------
	// シーンに入るまでに実行される
	//----------------------------------------
    public override IEnumerator Enter(SubSceneParameter param = null) 
    {
		// 背景を消す
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE) ;

        // 常時画面表示に切り替える
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive( true); 

		// Prev ボタンの配置
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(
                FuelCreditGoldPanel.BUTTONTYPE.PREV,
                GameData.Instance.GetGameText("topbar_prev"),
                FuelCreditGoldPanel.BARTYPE.DEFAULT,
                gameObject, "OnClickBack"  // Prev ボタンは２つあるため、スクリプトのコールバックでの対応に
                ) ;

		// Removed in Exit; without that removal, a screen that has left would still refresh its
		// label on every user data change.
		GameEvent.Instance.onUserdataChange += this.OnUserdataChange;

        // セット表示
        SetData();

        yield return null;
    }

	//----------------------------------------
	// シーンへの遷移アニメーションが終わったら実行
	//----------------------------------------
    public override IEnumerator OnFinishSceneTransition() 
    {
		// アナウンスの対象を全画面に向けて調整
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.GACHA);
        yield return null;
    }

	//----------------------------------------
	// シーンが終了するときに実行
	//----------------------------------------
    public override void Exit() 
    {
        GameEvent.Instance.onUserdataChange -= this.OnUserdataChange;

		// アナウンスの対象を閲覧できる画面に戻す
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SEARCH);

        // Leaves cellList empty, so the next Enter rebuilds the cells through CreateSlots.
        DestroyEventRaceCell();
    }

    public void OnClickBack() 
    {
        UXAudio.OnBack();
        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MAIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }
    
    //----------------------------------------
    // UIGrid（セルの下に来るやつ）
    //----------------------------------------
    private void CreateSlots() 
    {
        // Cells are only built when the list is empty, so repeated SetData calls reuse the
        // existing cells.
        if(cellList.Count == 0)
        {
            cellList.Clear();
            for(int i = 0; i < RACE_TICKET_BUY_CASH + 1; ++i)
            {
                GameObject cell = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/EventRaceCell", null)) as GameObject;
                cell.SetActive(true);
                // Parenting under the grid comes before resetting the local position and scale, so
                // uiGrid.Reposition can lay the cells out in grid space.
                cell.transform.parent     = uiGrid.transform;
                cell.transform.position   = Vector3.zero;
                cell.transform.localPosition = Vector3.zero;
                cell.transform.localScale = Vector3.one;
                // Produces names EventRaceCell_01 through EventRaceCell_11.
                cell.name                 = "EventRaceCell_" + (i + 1).ToString("00");
                EventRaceCell eventRaceCell = cell.GetComponent<EventRaceCell>();
                eventRaceCell.SetEventRace(this);
                cellList.Add(eventRaceCell);
            }
        }
    }

    //----------------------------------------
    // セット表示
    //----------------------------------------
    public void SetData() 
    {
        // Halts any wipe still running before the layout is changed under it.
        StopAllCoroutines();
        this.OnClickTicketHelpWindowClose();
        this.OnClickAboutWindowClose();
        this.CreateSlots();

        List<int> zoneIdList = new List<int>();
        S_BattleTable battleTable = GetBattleTable();
        int battleCount = battleTable.BattleAreaCount;
        // Keeps only EVENT areas, in battle table order, and strips the offset, so area id 50003
        // becomes zone id 3.
        for(int i = 0; i < battleCount; ++i)
        {
            S_BattleArea battleArea = battleTable.GetBattleArea(i);
            if(S_BattleArea.Types.EnumBattleType.EVENT == (S_BattleArea.Types.EnumBattleType)battleArea.BattleType)
                zoneIdList.Add(battleArea.Id - SSEventRace.RACE_ZONE_BASEINDEX);
        }
        int cellCount = zoneIdList.Count;

        UIPanel panel         = scrollView.GetComponent<UIPanel>();
        Vector4 clipRange     = panel.clipRange;
        clipRange.z = Mathf.Min(SCROLLVIEW_WIDTH, Mathf.Max(4, cellCount + 1) * EVENTRACE_CELL_WIDTH);
        panel.clipRange       = clipRange;

        scrollView.contentPivot = UIWidget.Pivot.TopLeft;
        uiGrid.pivot            = UIWidget.Pivot.TopLeft;

        for(int i = 0; i < cellList.Count; ++i)
        {
            EventRaceCell cell    = cellList[i];
            cell.transform.localPosition = Vector3.zero;
            // isUnlock is true for cells past the last available zone; those cells get
            // SetLock(true) and no zone data.
            bool isUnlock         = (cellCount <= i);
            cell.SetLock(isUnlock);

            // Shows every cell up to and including index cellCount, and always at least the first
            // four. For example, with 2 zones, cells 0 and 1 get data, cells 2 and 3 show as
            // locked, and cells 4 to 10 are hidden. With more than 11 zones, only the first 11 get
            // cells.
            if(i <= cellCount || i < 4)
            {
                cell.gameObject.SetActive(true);
                if(isUnlock == false)
                {
                    int zoneId = zoneIdList[i];
                    cell.SetData(i, GetEventRaceZoneInfo(zoneId));
                }
            }
            else
            {
                cell.gameObject.SetActive(false);
            }
        }

        // Runs after activation changes, so hidden cells leave no gaps and the view starts at the
        // left edge.
        scrollView.ResetPosition();
        uiGrid.Reposition();

        SetTicketCount(GameData.Instance.user.UserInfo.EventRaceTicket);

        // Started by name so that StopCoroutine with the same name can stop it.
        StopCoroutine("IOpenEffect");
        StartCoroutine("IOpenEffect");
    }

    private void OnUserdataChange()
    {
        // Any user data change also closes the loading dialog before the ticket count is
        // refreshed.
        LoadingDialog.Instance.EndLoad();
        SetTicketCount(GameData.Instance.user.UserInfo.EventRaceTicket);
    }

    private IEnumerator IOpenEffect()
    {
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        // Disabling the panel hides the cells during the 0.5 second pause before the wipe.
        panel.enabled = false;
        openEffectLSprite.gameObject.SetActive(false);
        openEffectRSprite.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        panel.enabled = true;
        openEffectLSprite.gameObject.SetActive(true);
        openEffectRSprite.gameObject.SetActive(true);
        Vector4 clipRange = panel.clipRange;
        float width       = panel.width;
        
        float curTime = 0.0f;
        float endTime = 0.4f;

        while(curTime < endTime)
        {
            // Over 0.4 seconds, the clip widens from almost zero to the panel width, with the edge
            // sprites at plus or minus half of it. For example, at 0.2 seconds SmoothStep is
            // halfway, so a 1280-wide panel clips at about 640, the sprites sit at ±320, and the
            // alpha is 0.5.
            clipRange.z = Mathf.SmoothStep(0.001f, width, curTime / endTime);
            panel.clipRange = clipRange;
            openEffectLSprite.transform.localPosition = new Vector3(-clipRange.z * 0.5f, openEffectLSprite.transform.localPosition.y, 0.0f);
            openEffectRSprite.transform.localPosition = new Vector3(clipRange.z * 0.5f, openEffectRSprite.transform.localPosition.y, 0.0f);
            openEffectLSprite.alpha = 1.0f - curTime / endTime;
            openEffectRSprite.alpha = 1.0f - curTime / endTime;
            curTime = curTime + Time.smoothDeltaTime;
            yield return null;
        }

        // The loop stops before reaching t = 1, so the full width is set explicitly here.
        clipRange.z = width;
        panel.clipRange = clipRange;
        openEffectLSprite.gameObject.SetActive(false);
        openEffectRSprite.gameObject.SetActive(false);
    }

    public void SetTicketCount(int count)
    {
        ticketCountLabel.text = count.ToString();
    }

    public void OnClickTicketHelp()
    {
        // Toggles the window rather than only opening it, so a second tap closes it.
        ticketHelpWindowObject.SetActive(!ticketHelpWindowObject.activeSelf);
    }

    public void OnClickTicketHelpWindowClose()
    {
        ticketHelpWindowObject.SetActive(false);
    }

    public void OnClickAbout()
    {
        aboutEventRaceWindowObject.SetActive(true);
        TweenScale tween = aboutEventRaceWindowObject.GetComponent<TweenScale>();
        // Resetting after Play restarts the scale tween from its first frame each time the window
        // opens.
        tween.Play();
        tween.ResetToBeginning();
    }

    public void OnClickAboutWindowClose()
    {
        aboutEventRaceWindowObject.SetActive(false);
    }

    public void OnClickBuyTicket()
    {
        // Opens the store popup on the common ticket tab.
        PopupManager.GetInstance().AddStorePopup((int)global::Store.Types.EnumTabGroup.COMMON_TICKET, false);
    }

    /// <summary>
    /// Linear search of the user's race zones by zone id, without the offset; returns null when no
    /// zone matches.
    /// </summary>
    public static RaceZoneInfo GetEventRaceZoneInfo(int zoneId)
    {
        RaceZones zones = GameData.Instance.user.RaceZones;
        int zoneCount        = zones.RaceZoneCount;
        for(int i = 0; i < zoneCount; ++i)
        {
            RaceZoneInfo zoneInfo = zones.GetRaceZone(i);
            if(zoneInfo.ZoneId.Equals(zoneId))
                return zoneInfo;
        }
        return null;
    }

    /// <summary>
    /// Difficulties 1 to 6 map to ScriptFlag1 to ScriptFlag6; any other difficulty, or a missing
    /// zone, gives 0.
    /// </summary>
    public static int GetEventRaceScriptFlag(int zoneId, int difficulty)
    {
        RaceZoneInfo zoneInfo = GetEventRaceZoneInfo(zoneId);
        if(zoneInfo == null)
            return 0;
        if(difficulty == 1)
            return zoneInfo.ScriptFlag1;
        if(difficulty == 2)
            return zoneInfo.ScriptFlag2;
        if(difficulty == 3)
            return zoneInfo.ScriptFlag3;
        if(difficulty == 4)
            return zoneInfo.ScriptFlag4;
        if(difficulty == 5)
            return zoneInfo.ScriptFlag5;
        if(difficulty == 6)
            return zoneInfo.ScriptFlag6;
        return 0;
    }

    public static S_BattleTable GetBattleTable()
    {
        return GameData.Instance.battleTable;
    }

    public static S_EventRaceReward GetEventRaceReward(int zoneId, int rewardID)
    {
        S_BattleTable battleTable = GetBattleTable();
        int count                 = battleTable.EventRaceRewardCount;

        for(int i = 0; i < count; ++i)
        {
            S_EventRaceReward reward = battleTable.GetEventRaceReward(i);
            // Reward zone ids carry the offset, so zone 3 matches reward records with ZoneId
            // 50003.
            if(reward.ZoneId.Equals(zoneId + SSEventRace.RACE_ZONE_BASEINDEX) && reward.RewardId == rewardID)
                return reward;
        }
        return null;
    }

    /// <summary>
    /// Returns the highest RaceIndex that has a clear record in the zone. It returns 0 when the
    /// zone is missing or nothing is cleared; if zone ids repeat, the last match is used.
    /// </summary>
    public static int GetCurrentEventRaceInfo(int zoneID)
    {
        RaceZoneInfo raceZoneInfo = null;
        int maxClearRaceId = 0;
        foreach (RaceZoneInfo info in GameData.Instance.user.RaceZones.RaceZoneList)
        {
            if(info.ZoneId == zoneID)
            {
                raceZoneInfo = info;
            }
        }

        if(raceZoneInfo == null)
            return maxClearRaceId;
        zoneID = raceZoneInfo.ZoneId;

        foreach(RaceInfo info in raceZoneInfo.RaceList)
        {
            if(info.HasClearRec)
            {
                if(info.RaceIndex > maxClearRaceId)
                {
                    maxClearRaceId = info.RaceIndex;
                }
            }
        }
        return maxClearRaceId;
    }

    /// <summary>
    /// Returns only an EVENT area whose id equals zoneId + RACE_ZONE_BASEINDEX; otherwise it
    /// returns null.
    /// </summary>
    public static S_BattleArea GetEventBattleArea(int zoneId)
    {
        S_BattleTable battleTable = GetBattleTable();
        int battleCount           = battleTable.BattleAreaCount;
        for(int i = 0; i < battleCount; ++i)
        {
            S_BattleArea battle  = battleTable.GetBattleArea(i);
            if(S_BattleArea.Types.EnumBattleType.EVENT.Equals((S_BattleArea.Types.EnumBattleType)battle.BattleType))
            {
                if(battle.Id.Equals(zoneId + RACE_ZONE_BASEINDEX))
                    return battle;
            }
        }
        return null;
    }

    /// <summary>
    /// GetEventBattleArea already filters for EVENT, so this returns true exactly when such an area
    /// exists.
    /// </summary>
    public static bool IsEventRace(int zoneId)
    {
        S_BattleArea battleArea = GetEventBattleArea(zoneId);
        if(battleArea == null)
            return false;
        S_BattleArea.Types.EnumBattleType battleType = (S_BattleArea.Types.EnumBattleType)battleArea.BattleType;
        return S_BattleArea.Types.EnumBattleType.EVENT.Equals(battleType);
    }

    /// <summary>
    /// A zone counts as expired only when it is an event zone with user zone info, a set and
    /// nonzero ExpireTime, and a server time that has reached it.
    /// </summary>
    public static bool IsExpiredEventRace(int zoneId)
    {
        S_BattleArea battleArea = GetEventBattleArea(zoneId);
        if(battleArea == null)
            return false;
        S_BattleArea.Types.EnumBattleType battleType = (S_BattleArea.Types.EnumBattleType)battleArea.BattleType;
        if(S_BattleArea.Types.EnumBattleType.EVENT.Equals(battleType))
        {
            RaceZoneInfo zoneInfo = GetEventRaceZoneInfo(zoneId);
            if(zoneInfo == null)
                return false;
            if(zoneInfo.HasExpireTime == false)
                return false;
            if(zoneInfo.ExpireTime == 0)
                return false;
            if(zoneInfo.ExpireTime - Session.Instance.GetServerTime() <= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A zone is ready when it is an event zone with user zone info and either has no expire time
    /// or has an expire time of 0. Any nonzero expire time, whether passed or not, returns false.
    /// </summary>
    public static bool IsReadyEventRace(int zoneId)
    {
        S_BattleArea battleArea = GetEventBattleArea(zoneId);
        if(battleArea == null)
            return false;
        S_BattleArea.Types.EnumBattleType battleType = (S_BattleArea.Types.EnumBattleType)battleArea.BattleType;
        if(S_BattleArea.Types.EnumBattleType.EVENT.Equals(battleType))
        {
            RaceZoneInfo zoneInfo = GetEventRaceZoneInfo(zoneId);
            if(zoneInfo == null)
                return false;
            if(zoneInfo.HasExpireTime == false)
                return true;
            if(zoneInfo.ExpireTime == 0 && zoneInfo.HasExpireTime == true)
                return true;
        }
        return false;
    }

    private void DestroyEventRaceCell()
    {
        // Destroys each cell's GameObject, then empties the list so no destroyed cells are kept.
        for(int i = 0; i < cellList.Count; ++i)
        {
            GameObject.Destroy(cellList[i].gameObject);
        }
        cellList.Clear();
    }
}
