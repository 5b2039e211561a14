/*
 * Runs the battle-map sub-scene. It shows one horizontally scrolling page for each battle-type
 * race zone, alongside a passenger panel and a race info panel. Enter builds the pages from the
 * user's zone list and shows a pending level-up popup, then centers a starting zone. Every
 * centering fires the onCenter callback, which runs SetRaceZone to update the current zone, the
 * titles, the side buttons and any pending zone change. Race taps arrive in OnClickRaceCell and
 * server answers arrive in the public On…Ans handlers. Update polls touches to advance tutorial
 * states, and a battle-map change event only raises a flag that Update turns into a rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fields persist across Exit and a later Enter; SelectEnterZone relies on this to return to
/// currentZoneID after a race result or VS race.
/// </summary>
public class SSBattleMap : SubScene
{
    /// <summary>
    /// Passenger panel; CloseInfoWindow and SetSelectRaceCell always toggle it together with
    /// infoWindow, so exactly one of the two is shown after either call.
    /// </summary>
    [SerializeField]
    private BattleMapGirlWindow girlWindow;

    [SerializeField]
    private BattleMapInfoWindow infoWindow;

    /// <summary>
    /// Parent of every zone page; its onCenter callback is the one place where a page becomes
    /// current, through OnChangeScrollPage and SetRaceZone.
    /// </summary>
    [SerializeField]
    private UICenterOnChild centerOnChild;
    /// <summary>
    /// Its local x position is divided by the 1280-unit page width in Update to drive the 3D map
    /// position.
    /// </summary>
    [SerializeField]
    public UIScrollView scrollView;

    /// <summary>
    /// SetRaceZone puts the part of the zone name before ':' in this label and re-parents
    /// mapTitleLabel under it at runtime.
    /// </summary>
    [SerializeField]
    private UILabel mapTitleEpisodeLabel;
    [SerializeField]
    private UILabel mapTitleLabel;
    /// <summary>
    /// Steps to the adjacent zone page; SideButtonCheck recomputes visibility each time the current
    /// zone changes.
    /// </summary>
    [SerializeField]
    private GameObject leftButton;
    [SerializeField]
    private GameObject rightButton;
    /// <summary>
    /// Shown only while some zone on that side holds a race flagged HasInstantRace.
    /// </summary>
    [SerializeField]
    private GameObject leftInstantRaceButton;
    [SerializeField]
    private GameObject rightInstantRaceButton;

    /// <summary>
    /// Zone pages in creation order, which matches their x positions (index times 1280); the index
    /// arithmetic in the side-button and instant-race searches relies on this order.
    /// </summary>
    List<RaceZoneCell> cellList = new List<RaceZoneCell>();
    List<SpotSaleInfo> spotSaleInfo = new List<SpotSaleInfo>();
    /// <summary>
    /// Page most recently made current by SetRaceZone; it stays null until the first onCenter
    /// fires, and the tutorial paths read races from it.
    /// </summary>
    RaceZoneCell currentRaceZoneCell = null;
    /// <summary>
    /// Race whose info is showing; set by OnClickRaceCell and cleared by OnCloseInfoWindow.
    /// </summary>
    RaceCell currentRaceCell = null;
    /// <summary>
    /// Raised by the battle-map change event and consumed by Update through RefreshProcess.
    /// </summary>
    bool needToRefresh = false;
    /// <summary>
    /// False while IRaceZoneChangeApply runs, so Update postpones the rebuild until the zone-change
    /// coroutine has finished with the current page.
    /// </summary>
    bool refreshAvailable = true;
    /// <summary>
    /// Enter sets this only after SelectEnterZone has run, so it reads false during the first Enter
    /// of this instance and true on every later one.
    /// </summary>
    bool isFirstTimeZoneEntering = false;
    bool isInformationRace = false;
    bool isTutorialStart = false;
    bool isEnterStartTutorial = false;
    GUIStyle listStyle = new GUIStyle();
    [HideInInspector]
    private int currentZoneID = 0;
    [HideInInspector]
    public GameObject bossEffect = null;

    float goalProgress = 0.0f;
    GameObject playerCar = null;
    GameObject enemyCar = null;

    /// <summary>
    /// Race whose reward was just claimed; it is set right before the reward request is sent.
    /// </summary>
    public RaceInfo rewardRaceInfoBackup = null;

    int touchCount = 0;

    //debug
    string track = "1";
    string area = "1";

    GUIContent[] themaList = null;
    ComboBox themaCB = null;
    GUIContent[] modeList = null;
    ComboBox modeCB = null;
    GUIContent[] lifeList = null;
    ComboBox lifeCB = null;

    /// <summary>
    /// The back key goes to the first handler that claims it. While a script runs, it opens the
    /// app-close popup; otherwise the girl window or the info window may consume it. Only if
    /// neither claims it does the scene go back.
    /// </summary>
    public override void OnClickAndroidBackButton()
    {
        if(ScriptManager.Instance.IsProcessing == true)
        {
            PopupManager.GetInstance().AddAppClosePopup();
            return;
        }

        if(girlWindow.gameObject.activeSelf == true)
        {
            if(girlWindow.OnClickAndroidBackButton() == true)
                return;
        }

        if(infoWindow.gameObject.activeSelf == true)
        {
            if(infoWindow.OnClickAndroidBackButton() == true)
                return;
        }

        OnClickBack();
    }

    /// <summary>
    /// Subscribes once. SetData later removes and re-adds this same handler, so the subscription
    /// count stays at one.
    /// </summary>
    public override IEnumerator InitSubScene()
    {
        centerOnChild.onCenter += OnChangeScrollPage;

        yield return null;
    }

    /// <summary>
    /// Order matters here. The pages must exist (SetData) before SelectEnterZone can center one,
    /// and the level-up popup wait runs before the first zone is focused. The two event handlers
    /// added here are removed in Exit.
    /// </summary>
    public override IEnumerator Enter(SubSceneParameter param = null)
    {
        TextTutorialManager.GetInstance().SetActiveTouch(true);

        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);

        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV,
                                                                        GameData.Instance.GetGameText("topbar_prev"),
                                                                        FuelCreditGoldPanel.BARTYPE.DEFAULT,
                                                                        this.gameObject,
                                                                        "OnClickBack");
        UI3DMap.Instance.Show3DMap(true);

        GameEvent.Instance.onUserdataChange += this.OnUserdataChange;
        GameEvent.Instance.onBattleMapChange += this.OnBattleMapChange;

        // Drops any refresh requested while the scene was away, since SetData below rebuilds
        // everything anyway.
        needToRefresh = false;
        refreshAvailable = true;

        // A value of -1 means no passenger. The window is forced visible only for a positive id,
        // but SetPassenger runs either way so the panel reflects the empty case too.
        int passengerGirlID = GameData.Instance.user.UserInfo.HasPassengerGirl ? GameData.Instance.user.UserInfo.PassengerGirl : -1;
        if(passengerGirlID > 0)
            girlWindow.ShowWindow(true);
        // Waits for the passenger to load before the pages are built.
        yield return StartCoroutine(girlWindow.SetPassenger(passengerGirlID));

        SetData();

        yield return StartCoroutine(OnEnterBeforeGoToZone());

        // Centering here fires onCenter, which runs SetRaceZone and, through it, the zone
        // tutorials.
        SelectEnterZone();

        // Set last so that SelectEnterZone above sees false on the first entry.
        isFirstTimeZoneEntering = true;
        yield return null;
    }

    /// <summary>
    /// Holds Enter until the level-up popup coroutine has finished its wait.
    /// </summary>
    IEnumerator OnEnterBeforeGoToZone()
    {
        yield return StartCoroutine("IShowLevelupEffect");
    }

    public BattleMapGirlWindow GetBattleMapGirlWindow()
    {
        return girlWindow;
    }

    /// <summary>
    /// Runs at the end of every SetRaceZone. If the boss was not just cleared, it may leave the
    /// scene for a tutorial, start the zone tutorials and run the lose-tip check for beginners,
    /// then drop battleResult. LoseBattleCheck has to come before that reset because GetTipType
    /// reads battleResult.
    /// </summary>
    void OnFinishRaceZoneSetting(bool isBossClear)
    {
        if(isBossClear == false)
        {
            if(GameData.Instance.battleResult != null)
            {
                // Only a stored battle result can send the player back to the previous scene here.
                if(TutorialData.CheckToGoBackToMainSubScene() == true)
                {
                    MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                }
            }

            // Started by name as a coroutine; it begins at once and needs currentRaceZoneCell,
            // which SetRaceZone set just before.
            StartCoroutine("IShowTutorial");
            
            if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_BEGINNER)
            {
                LoseBattleCheck();
            }

            // Cleared so the same result does not drive tutorials or tips on the next zone change.
            GameData.Instance.battleResult = null;
        }

        // Reset on both paths; combined with the clear in IRaceZoneChangeApply, the backup-spot
        // popup shows at most once per time the flag is raised.
        GameData.Instance.bUseBackupSpot = false;
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.TOP);
    }

    /// <summary>
    /// Mirrors Enter. It hides the 3D map, unsubscribes both events, restores the MAIN announce
    /// filter and destroys the pages. The centerOnChild subscription made in InitSubScene is kept.
    /// </summary>
    public override void Exit()
    {
        if(UI3DMap.Instance != null) 
        {
            UI3DMap.Instance.Show3DMap(false);
        }

        // Cleared on exit so a raised flag does not carry into another scene.
        GameData.Instance.bUseBackupSpot = false;

        GameEvent.Instance.onUserdataChange -= this.OnUserdataChange;
        GameEvent.Instance.onBattleMapChange -= this.OnBattleMapChange;

        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MAIN);

        DestroyDynamicObject();

        // Both windows get their own Exit after the pages are gone.
        girlWindow.Exit();
        infoWindow.Exit();
    }    

    /// <summary>
    /// Reacts only when the expired cell is the selected one; a timer running out on any other race
    /// leaves the info window as it is.
    /// </summary>
    public void RaceCellExpired(RaceCell cell)
    {
        if(currentRaceCell == cell)
        {
            CloseInfoWindow();
        }
    }

    /// <summary>
    /// Always shows the passenger panel in place of the info panel. Unlike OnCloseInfoWindow, it
    /// leaves currentRaceCell and the highlight untouched.
    /// </summary>
    public void CloseInfoWindow()
    {
        girlWindow.ShowWindow(true);
        infoWindow.ShowWindow(false);
    }

    /// <summary>
    /// Destroys every zone page and empties cellList. currentRaceZoneCell may still point at a
    /// destroyed page until the next onCenter replaces it.
    /// </summary>
    void DestroyDynamicObject()
    {
        if(cellList != null)
        {
            foreach(RaceZoneCell cell in cellList)
            {
                if(cell != null && cell.gameObject != null)
                {
                    Destroy(cell.gameObject);
                }
            }
        }

        // Detaching first means that, if the boss effect is parented under a page, destroying the
        // page does not take the effect with it.
        if(bossEffect != null && bossEffect.transform != null)
        {
            bossEffect.transform.parent = null;
        }

        // Emptied after destruction so SetData can refill the list from index 0.
        if(cellList != null)
            cellList.Clear();
    }

    /// <summary>
    /// Closes the loading dialog and reloads the passenger panel on every user data change while
    /// the scene is active.
    /// </summary>
    void OnUserdataChange()
    {
        LoadingDialog.Instance.EndLoad();

        int passengerGirlID = GameData.Instance.user.UserInfo.HasPassengerGirl ? GameData.Instance.user.UserInfo.PassengerGirl : -1;
        StartCoroutine(girlWindow.SetPassenger(passengerGirlID));
    }

    /// <summary>
    /// Only flags the change; Update performs the rebuild once refreshAvailable allows it.
    /// </summary>
    void OnBattleMapChange()
    {
        needToRefresh = true;
    }

    /// <summary>
    /// Rebuilds the pages and recenters on the zone that was current, or on the last unlocked one
    /// if that zone has no page now. For example, if zone 3 was current and still has a page, its
    /// page is centered without animation.
    /// </summary>
    void RefreshProcess()
    {
        int lastZoneId = -1;
        if(currentRaceZoneCell != null)
        {
            lastZoneId = currentRaceZoneCell.GetRaceZoneInfo().ZoneId;
        }

        SetData();
        RaceZoneCell zoneCell = FindRaceZoneCell(lastZoneId);
        if (zoneCell == null)
        {
            zoneCell = FindLastUnlockRaceZoneCell();
        }
        // This CenterOn fires onCenter after SetData's recenter, so SetRaceZone runs on the
        // rebuilt page.
        centerOnChild.CenterOn(zoneCell.transform, false);

        needToRefresh = false;
    }
   
    /// <summary>
    /// Builds one page for each zone whose area has battle type BT_BATTLE, laying the pages 1280
    /// units apart on x. Other zones get no page, so a page index and a zone index can differ.
    /// </summary>
    void SetData()
    {
        DestroyDynamicObject();

        int xPos = 0;
        for(int i = 0; i < GameData.Instance.user.RaceZones.RaceZoneCount; i++)
        {
            RaceZoneInfo zoneInfo = GameData.Instance.user.RaceZones.GetRaceZone(i);
            // A missing zone or area ends the build early. The pages made so far are kept, and the
            // recenter below is skipped.
            if(zoneInfo == null)
                return;

            // Areas are keyed by zone id plus 50000; for example, zone 3 reads area 50003.
            S_BattleArea area = GameData.Instance.GetBattleArea((zoneInfo.ZoneId + 50000));
            if(area == null)
                return;

            if(area.BattleType == (int)BATTLE_TYPE.BT_BATTLE)
            {
                GameObject cellGameObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/RaceZoneCell")) as GameObject;
                // A failed instantiate skips this zone without advancing xPos, so later pages
                // close the gap.
                if(cellGameObject == null)
                    continue;

                cellGameObject.transform.parent = centerOnChild.transform;
                cellGameObject.transform.localScale = Vector3.one;
                cellGameObject.transform.localPosition = new Vector3((float)xPos, 0, 0);
                // Page width. Update divides the scroll offset by the same 1280 to get the page
                // position.
                xPos += 1280;

                RaceZoneCell zoneCell = cellGameObject.GetComponent<RaceZoneCell>();
                if(zoneCell == null)
                    continue;

                zoneCell.SetData(this, zoneInfo);
                zoneCell.target = this.gameObject;
                // Pages forward race taps to OnClickRaceCell on this object by method name.
                zoneCell.functionName = "OnClickRaceCell";
                
                cellList.Add(zoneCell);
            }
        }

        if(centerOnChild == null)
            return;

        // The handler is removed around Recenter so that recentering the rebuilt list does not
        // start SetRaceZone; the caller focuses a zone afterwards.
        centerOnChild.onCenter -= OnChangeScrollPage;
        centerOnChild.Recenter();
        centerOnChild.onCenter += OnChangeScrollPage;
    }

    /// <summary>
    /// Chooses the page to show on entry. The first choice is the zone holding the race that
    /// unlocks the pending girl. Failing that, it uses the saved last zone, or currentZoneID when
    /// coming back from a result or VS race.
    /// </summary>
    void SelectEnterZone()
    {
        // A pending girl id (above -1) wins. It is consumed, reset to -1, whether or not a page
        // for it was found.
        if(GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap > -1)
        {
            RaceZoneCell zoneCell = FindUnlockRaceZoneCell(GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap);
            if (zoneCell != null)
            {
                centerOnChild.CenterOn(zoneCell.transform, false);

                List<RaceCell> raceCellList = zoneCell.GetRaceCellList();
                foreach (RaceCell cell in raceCellList)
                {
                    if (cell == null)
                    {
                        continue;
                    }

                    // Opens the info of the first race in that zone that unlocks the pending girl,
                    // then stops.
                    if(cell.GetRaceInfo().HasUnlockGirlInfo == true && cell.GetRaceInfo().UnlockGirlInfo.Girlid == GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap)
                    {
                        cell.OnClickCell();
                        break;
                    }
                }
            }

            GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap = -1;
        }
        else
        {
            if(isFirstTimeZoneEntering == false)
            {
                if(PlayerPrefs.HasKey("LAST_PLAYED_ZONEID") == false)
                {
                    // On the first visit ever, it focuses the last page of the unlocked prefix and
                    // saves that zone id as a string.
                    RaceZoneCell zoneCell = FindLastUnlockRaceZoneCell();
                    if(zoneCell == null)
                        return;

                    int zoneID = zoneCell.GetRaceZoneInfo().ZoneId;
                    FocusCenterZone(zoneID);
                    PlayerPrefs.SetString("LAST_PLAYED_ZONEID", zoneID.ToString());
                }
                else
                {
                    int zoneID;
                    // A saved value that does not parse falls back to ZONE_ALLMAP, which
                    // FocusCenterZone then clamps to the highest unlocked zone.
                    if(int.TryParse(PlayerPrefs.GetString("LAST_PLAYED_ZONEID"), out zoneID) == false)
                    {
                        zoneID = (int)ID.ZONE_ALLMAP;
                    }

                    FocusCenterZone(zoneID);
                }
            }
            else
            {
                // Returning from a race result or a VS race keeps the zone the player left from;
                // any other previous scene uses the saved zone.
                if(MainsceneUIManager.GetInstance().GetPrevSceneID() == (int)SUB_SCENES.BS_RESULT)
                {
                    FocusCenterZone(currentZoneID);
                }
				else if(MainsceneUIManager.GetInstance().GetPrevSceneID() == (int)SUB_SCENES.VS_RACE)
				{
					FocusCenterZone(currentZoneID);
				}
				else
                {
                    int zoneID;
                    if(int.TryParse(PlayerPrefs.GetString("LAST_PLAYED_ZONEID"), out zoneID) == false)
                    {
                        zoneID = (int)ID.ZONE_ALLMAP;
                    }

                    FocusCenterZone(zoneID);
                } 
            }
        }
    }

    /// <summary>
    /// Centers the zone and clicks every race cell with the given index. The zone id needs a page,
    /// because the cell list is read without a null test.
    /// </summary>
    public void FocusZoneRace(int zoneID, int raceIndex)
    {
        RaceZoneCell zoneCell = FindRaceZoneCell(zoneID);
        List<RaceCell> raceCellList = zoneCell.GetRaceCellList();
        foreach (RaceCell cell in raceCellList)
        {
            if (cell.GetRaceInfo().RaceIndex == raceIndex)
            {
                centerOnChild.CenterOn(zoneCell.transform, false);

                currentZoneID = zoneID;
                currentRaceZoneCell = zoneCell;

                cell.OnClickCell();
            }
        }
    }
    
    /// <summary>
    /// Clamps the id to the highest unlocked zone id. If no page has the clamped id, it falls back
    /// to the last page of the unlocked prefix. currentZoneID keeps the clamped id even when the
    /// fallback page holds a different zone.
    /// </summary>
    public void FocusCenterZone(int zoneID)
    {
        // For example, a saved zone 7 with zone 4 as the highest unlocked zone focuses zone 4.
        zoneID = Mathf.Min(zoneID, FindLastUnlcokRaceZoneID());

        RaceZoneCell zoneCell = FindRaceZoneCell(zoneID);
        if(zoneCell == null)
        {
            zoneCell = FindLastUnlockRaceZoneCell();
        }
        // Centering without animation still fires onCenter, which runs SetRaceZone for this page.
        centerOnChild.CenterOn(zoneCell.transform, false);

        currentZoneID = zoneID;
        currentRaceZoneCell = zoneCell;
    }

    /// <summary>
    /// Ignores null and the page that is already current, so a repeated onCenter for the same page
    /// does nothing. Otherwise it makes the page current and resets the selection and side buttons.
    /// It then sets the titles, plays any pending zone change and finishes with
    /// OnFinishRaceZoneSetting.
    /// </summary>
    IEnumerator SetRaceZone(RaceZoneCell cell)
    {
        if(cell != null && cell != currentRaceZoneCell)
        {
            currentRaceZoneCell = cell;
            currentZoneID = currentRaceZoneCell.GetRaceZoneInfo().ZoneId;

            // Any open race info belongs to the previous zone, so it is closed before the new zone
            // is shown.
            CloseInfoWindow();
            currentRaceZoneCell.UnselectAllCell();
            SideButtonCheck();

            RaceZoneInfo raceZoneInfo = cell.GetRaceZoneInfo();
            string raceZoneFullName = GameData.Instance.GetContentText(raceZoneInfo.Name);
            // Splits on ':'. For example, "Ep 1:Harbor" gives the episode label "Ep 1: " and the
            // title "Harbor". Without ':' the episode label is empty and the full name is the
            // title. Only the text between the first and second ':' becomes the title.
            string episodeName = raceZoneFullName.Contains(":") ? raceZoneFullName.Split(':')[0] : string.Empty;
            string raceZoneName = raceZoneFullName.Contains(":") ? raceZoneFullName.Split(':')[1] : raceZoneFullName;

            mapTitleEpisodeLabel.text = raceZoneFullName.Contains(":") ? episodeName + ": " : string.Empty;
            mapTitleLabel.text = raceZoneName;

            // The title sits at the episode label's origin, and the pair is shifted left by half
            // the width difference. For example, a title 300 wide and an episode 100 wide put the
            // episode label at x = -100.
            mapTitleLabel.transform.parent = mapTitleEpisodeLabel.transform;
            mapTitleLabel.transform.localPosition = Vector3.zero;
            mapTitleEpisodeLabel.transform.localPosition = new Vector3(-(mapTitleLabel.width - mapTitleEpisodeLabel.width) * 0.5f,0f,0f);

            RaceZoneInfo deltaRaceZoneInfo = GameData.Instance.GetDeltaRaceZoneInfo(raceZoneInfo.ZoneId);

            // Read before the apply coroutine runs, because that coroutine deletes this delta
            // entry.
            bool isBossClear = (deltaRaceZoneInfo != null && deltaRaceZoneInfo.BossCleared == true) ? true : false;
            if (deltaRaceZoneInfo != null)
            {
                yield return StartCoroutine(IRaceZoneChangeApply(deltaRaceZoneInfo));
            }

            // Runs even when no delta was pending, so the zone tutorials start on every zone
            // change.
            OnFinishRaceZoneSetting(isBossClear);
        }
    }

    /// <summary>
    /// Left shows for any page after the first and right for any page before the last. The
    /// instant-race buttons use the searches without jumping.
    /// </summary>
    void SideButtonCheck()
    {
        int index = cellList.IndexOf(currentRaceZoneCell);

        leftButton.SetActive(index > 0);
        rightButton.SetActive(index < cellList.Count-1);

        leftInstantRaceButton.SetActive(FindLeftInstantRace(false));
        rightInstantRaceButton.SetActive(FindRightInstantRace(false));
    }

    /// <summary>
    /// Blocks refresh while the change plays. A cleared boss plays the area-clear effect and then
    /// moves one page right; otherwise the page animates its own change. The delta is then deleted
    /// so it is not replayed on the next visit.
    /// </summary>
    IEnumerator IRaceZoneChangeApply(RaceZoneInfo deltaRaceZoneInfo)
    {
        refreshAvailable = false;
        if (deltaRaceZoneInfo.BossCleared == true)
        {
            yield return StartCoroutine(IShowBossClearEffect());
            // Moving right fires onCenter again, and SetRaceZone runs for the next zone.
            OnClickRight();
        }
        else
        {
            yield return currentRaceZoneCell.StartCoroutine(currentRaceZoneCell.IZoneChangeApply(deltaRaceZoneInfo));
        }

        GameData.Instance.DeleteDeltaRaceZoneInfoList(deltaRaceZoneInfo);
        refreshAvailable = true;

        // The backup-spot popup is shown once, and then the flag is cleared.
        if (GameData.Instance.bUseBackupSpot == true)
        {
            GameData.Instance.ShowNPUPopup();
            GameData.Instance.bUseBackupSpot = false;
        }
    }

    /// <summary>
    /// Null closes the info panel. Otherwise it swaps to the info panel and fills it with the
    /// current zone's id and the race, so currentRaceZoneCell must already be set.
    /// </summary>
    void SetSelectRaceCell(RaceCell raceCell)
    {
        if(raceCell == null)
        {
            CloseInfoWindow();
            return;
        }

        girlWindow.ShowWindow(false);
        infoWindow.ShowWindow(true);

        RaceInfo selectedRaceInfo = raceCell.GetRaceInfo();
        RaceZoneInfo zoneInfo = currentRaceZoneCell.GetRaceZoneInfo();
        infoWindow.SetMapInfo(zoneInfo.ZoneId, selectedRaceInfo);
    }

    /// <summary>
    /// Linear search by zone id; returns null when no page has that id.
    /// </summary>
    RaceZoneCell FindRaceZoneCell(int zoneID)
    {
        foreach(RaceZoneCell cell in cellList)
        {
            if(cell.GetRaceZoneInfo().ZoneId == zoneID)
            {
                return cell;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the highest zone id among unlocked pages, wherever they sit in the list, or 0 when
    /// none is unlocked. Clamping to 0 then makes FocusCenterZone fall back to
    /// FindLastUnlockRaceZoneCell.
    /// </summary>
    int FindLastUnlcokRaceZoneID()
    {
        int lastZoneID = 0;

        foreach(RaceZoneCell cell in cellList)
        {
            if(cell.GetRaceZoneInfo().Locked == false)
            {
                lastZoneID = Mathf.Max(lastZoneID, cell.GetRaceZoneInfo().ZoneId);
            }
        }

        return lastZoneID;
    }

    /// <summary>
    /// Walks the pages in order and stops at the first locked one, returning the last unlocked page
    /// before it. For example, locked flags [no, no, yes, no] give the second page. Returns null if
    /// the first page is locked or there are no pages.
    /// </summary>
    RaceZoneCell FindLastUnlockRaceZoneCell()
    {
        RaceZoneCell lastUnlockedZoneCell = null;

        foreach(RaceZoneCell cell in cellList)
        {
            if(cell.GetRaceZoneInfo().Locked == false)
            {
                lastUnlockedZoneCell = cell;
            }
            else
            {
                break;
            }
        }

        return lastUnlockedZoneCell;
    }

    /// <summary>
    /// Returns the first page that contains a race unlocking the given girl, or null.
    /// </summary>
    RaceZoneCell FindUnlockRaceZoneCell(int unlockGirlID)
    {
        foreach(RaceZoneCell zoneCell in cellList)
        {
            List<RaceCell> raceCellList = zoneCell.GetRaceCellList();
            foreach(RaceCell raceCell in raceCellList)
            {
                RaceInfo info = raceCell.GetRaceInfo();
                if(info.HasUnlockGirlInfo == true && info.UnlockGirlInfo.Girlid == unlockGirlID)
                {
                    return zoneCell;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Scans zones leftward, nearest first, and stops at the first race with HasInstantRace. With
    /// jumpToCell it also scrolls there with animation and clicks that race. Returns false on the
    /// first page or when the current page is not in the list.
    /// </summary>
    bool FindLeftInstantRace(bool jumpToCell)
    {
        int index = cellList.IndexOf(currentRaceZoneCell);

        if(index <= 0)
            return false;

        for(int i = index-1; i >= 0 ; i--)
        {
            List<RaceCell> raceCellList = cellList[i].GetRaceCellList();
            foreach(RaceCell raceCell in raceCellList)
            {
                RaceInfo info = raceCell.GetRaceInfo();
                if(info.HasInstantRace == true)
                {
                    if(jumpToCell == true)
                    {
                        // Animated centering fires onCenter, so the target page becomes current
                        // through SetRaceZone.
                        centerOnChild.CenterOn(cellList[i].transform, true);
                        raceCell.OnClickCell();
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Mirrors the left search, scanning rightward, and returns false on the last page. If the
    /// current page is absent (index -1), the scan covers every page.
    /// </summary>
    bool FindRightInstantRace(bool jumpToCell)
    {
        int index = cellList.IndexOf(currentRaceZoneCell);
        
        if(index >= cellList.Count-1)
            return false;
        
        for(int i = index+1; i < cellList.Count ; i++)
        {
            List<RaceCell> raceCellList = cellList[i].GetRaceCellList();
            foreach(RaceCell raceCell in raceCellList)
            {
                RaceInfo info = raceCell.GetRaceInfo();
                if(info.HasInstantRace == true)
                {
                    if(jumpToCell == true)
                    {
                        centerOnChild.CenterOn(cellList[i].transform, true);
                        raceCell.OnClickCell();
                    }

                    return true;
                }
            }
        }
        
        return false;
    }
    
    IEnumerator ShowZoneProgressAnimation(float progressBeforeValue, float progressAfterValue, float progressDuration)
    {
        yield return null;
    }

    /// <summary>
    /// Shows one level-up popup for the entry Pop returns and clears the rest, so the loop body
    /// runs at most once. The 5-second wait holds Enter before the first zone is focused.
    /// </summary>
    IEnumerator IShowLevelupEffect()
    {
        while (GameData.Instance.levelupStack.Count > 0)
        {
            LevelUpInfo info = GameData.Instance.levelupStack.Pop();
            
            PopupManager.GetInstance().AddLevelUpPopup(info.Level, info.FuelMax, info.Cash);
            GameData.Instance.levelupStack.Clear();
            
            yield return new WaitForSeconds(5.0f);
        }

        yield return null;
    }

    /// <summary>
    /// Loads both cars, removes the old boss effect and plays the area-clear effect. It then polls
    /// each frame until the effect's callback has destroyed the cars and set the flag.
    /// </summary>
    IEnumerator IShowBossClearEffect()
    {
        bool animationFinished = false;

        yield return StartCoroutine(LoadCar());

        if (bossEffect != null)
            Destroy(bossEffect);

        EffectManager.Instance.AreaclearEffectStart(playerCar.gameObject, enemyCar.gameObject,
                                                    () => 
                                                    {
                                                        Destroy(playerCar);
                                                        Destroy(enemyCar);

                                                        animationFinished = true;
                                                        // Touch swallowing is turned off only when the
                                                        // effect reports that it is done.
                                                        LoadingDialog.Instance.SetSwallowTouch(false);
                                                    }
                                                   );

        while (!animationFinished)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Unpacks 0xRRGGBB with alpha 1; for example, 0xFF8000 gives (1, 0.502, 0, 1). Bits above 23
    /// are ignored.
    /// </summary>
    Color IntToColor(int d)
    {
        return new Color( 
                            ((d >> 16) & 0xFF) / 255.0f, 
                            ((d >> 8)  & 0xFF) / 255.0f, 
                            ((d >> 0)  & 0xFF) / 255.0f, 
                            1.0f                        
                        );
    }

    /// <summary>
    /// Loads the player's current car and the boss car of the current zone asynchronously. Each
    /// prefab arrives through the load callback and is instantiated and painted only when it is not
    /// null.
    /// </summary>
    IEnumerator LoadCar()
    {
        CarInfo playerCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
        UnityEngine.Object playerPrefab = null;

        yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(playerCarInfo.MainPrefabPath(), (_obj, param) =>
                                                                                        {
                                                                                            playerPrefab = _obj;
                                                                                        }));

        if(playerPrefab != null)
        {
            playerCar = Instantiate(playerPrefab) as GameObject;
            playerCar.gameObject.GetComponent<CarColor>().SetColor(playerCarInfo);
            playerCar.gameObject.GetComponent<CarColor>().SetNumPlateText(GameData.Instance.GetCarPlateName(playerCarInfo));
            playerCar.gameObject.GetComponent<CarColor>().SetDecal(playerCarInfo);
        }

        CarInfo enemyCarInfo = null; 
        List<RaceCell> raceCellList = currentRaceZoneCell.GetRaceCellList();
        foreach (RaceCell cell in raceCellList)
        {
            RaceInfo info = cell.GetRaceInfo();
            // There is no break here, so when several races have a boss, the last one's car is
            // used.
            if (info.HasBoss)
            {
                enemyCarInfo = info.OpponentCarInfo;
            }
        }

        UnityEngine.Object enemyPrefab = null;

        yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(enemyCarInfo.MainPrefabPath(), (_obj, param) =>
                                                                                        {
                                                                                            enemyPrefab = _obj;
                                                                                        }));

        if (enemyPrefab != null)
        {
            enemyCar = Instantiate(enemyPrefab) as GameObject;
            enemyCar.gameObject.GetComponent<CarColor>().SetColor(enemyCarInfo);
            // The enemy car gets an empty plate text, while the player car shows the plate name.
            enemyCar.gameObject.GetComponent<CarColor>().SetNumPlateText("");
            enemyCar.gameObject.GetComponent<CarColor>().SetDecal(enemyCarInfo);
        }
    }

    //Callback Button
    void OnClickBack()
    {
        // Releases any tutorial and touch swallowing before leaving, so neither stays active in
        // the previous scene.
        TextTutorialManager.GetInstance().ReleaseTutorial();

        UXAudio.OnBack();
        LoadingDialog.Instance.SetSwallowTouch(false);

        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    /// <summary>
    /// Unlike CloseInfoWindow, this also forgets the selected race and clears the selection
    /// highlight on the current page.
    /// </summary>
    public void OnCloseInfoWindow()
    {
        currentRaceCell = null;
        CloseInfoWindow();

        if (currentRaceZoneCell != null)
        {
            currentRaceZoneCell.UnselectAllCell();
        }
    }

    /// <summary>
    /// Scrolls one page left with animation, and the resulting onCenter makes that page current.
    /// </summary>
    void OnClickLeft()
    {
        int index = cellList.IndexOf(currentRaceZoneCell);
        if(index > 0)
        {
            UXAudio.OnScroll();

            RaceZoneCell cell = cellList[index-1];
            centerOnChild.CenterOn(cell.transform, true);
            currentZoneID = cell.GetRaceZoneInfo().ZoneId;
        }
    }

    void OnClickRight()
    {
        // The right button is hidden at once; SideButtonCheck shows it again when the next page
        // becomes current. IRaceZoneChangeApply also calls this after a boss clear.
        rightButton.SetActive(false);
        int index = cellList.IndexOf(currentRaceZoneCell);
        // Unlike OnClickLeft, an index of -1 is excluded, so an absent current page does not jump
        // to the first page.
        if(index > -1 && index < cellList.Count-1)
        {
            UXAudio.OnScroll();

            RaceZoneCell cell = cellList[index+1];
            centerOnChild.CenterOn(cell.transform, true);
            currentZoneID = cell.GetRaceZoneInfo().ZoneId;
        }
    }

    /// <summary>
    /// Jumps to the nearest zone on the left that holds an instant race.
    /// </summary>
    void OnClickLeftInstanceRace()
    {
        FindLeftInstantRace(true);
    }

    void OnClickRightInstanceRace()
    {
        FindRightInstantRace(true);
    }

    /// <summary>
    /// Handles a tap on a race. A cleared ordinary race claims its reward instead of opening its
    /// info. Any other race opens the info panel and may advance a tutorial step.
    /// </summary>
    public void OnClickRaceCell(RaceCell raceCell)
    {
        // 첫 번째 튜토리얼 스텝 클리어.
        if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_INFORMATIONRACE) == false &&
            raceCell.GetRaceInfo().RaceIndex == 11 && raceCell.GetRaceInfo().ZoneId == 1 &&
            raceCell.GetRaceInfo().State == (int)RaceInfo.Types.EnumRaceState.CLEAR)
        {
            // Only race 11 of zone 1 whose State equals CLEAR exactly finishes the first
            // information-race step.
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_INFORMATIONRACE);

            // 튜토리얼 스텝은 다음 단계부터 작동해야 하므로 통과 처리를 수동으로 1 로 세팅해줌.
            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_BEGINNER;
            GameData.Instance.tutorialState = 0;

            // 정보창 받고 난 후 액션이 없어도 완료 처리해줌.
            TextTutorialManager.GetInstance().ReleaseTutorial();
        }

        // Taps on races that are not cleared ordinary races fall through to selection below.
        if (raceCell != null)
        {
            RaceInfo selectedRaceInfo = raceCell.GetRaceInfo();

            // Reward path: the race is not a boss, not an instant race, and has the CLEAR bit set.
            // This test masks the bit, whereas the tutorial test above needs State to equal CLEAR.
            // The method returns early, so such a race is never selected.
            if ((selectedRaceInfo.HasBoss == false) &&
                (selectedRaceInfo.HasInstantRace == false) &&
                ((selectedRaceInfo.State & (int)RaceInfo.Types.EnumRaceState.CLEAR) != 0))
            {
                // A full garage (size at most the car count) shows a popup offering the garage
                // instead; for example, size 20 with 20 cars blocks the claim.
                if (GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount)
                {
                    PopupManager.GetInstance().AddCommonPopup(null,
                                                              CommonPopup.ICONTYPE.ALERT,
                                                              GameData.Instance.GetGameText("gametext046"),
                                                              GameData.Instance.GetGameText("popup_0002_btn_ok"),
                                                              GameData.Instance.GetGameText("popup_common_cancel"),
                                                              (confirmed) =>
                                                              {
                                                                  if (confirmed == true)
                                                                  {
                                                                      MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                                                                  }
                                                              });
                }
                else
                {
                    // Stored before the request is sent. The loading dialog times out after 10 and
                    // then calls NetworkTimeout.
                    rewardRaceInfoBackup = selectedRaceInfo;
                    Session.Instance.client.Send(MsgRaceRewardReq.CreateBuilder()
                                                        .SetZoneId(currentRaceZoneCell.GetRaceZoneInfo().ZoneId)
                                                        .SetRaceId(selectedRaceInfo.RaceId)
                                                        .Build());
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => { GameData.Instance.NetworkTimeout(false); });
                }
                // The clear sound plays on both paths, including when the garage is full.
                SoundManager.Instance.PlaySfx("se_ui_raceclear");

                return;
            }
        }

        currentRaceCell = raceCell;
        SetSelectRaceCell(currentRaceCell);

        // Each branch is one tutorial step. RACESTART points at the start button and FIRSTRACE
        // reports completion to the server. UNLOCKRACE moves state 2 to 3, and INFORMATIONBOSSRACE
        // sets state 3 for the final touch in Update.
        if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_RACESTART, 0))
        {
            if (raceCell.GetRaceInfo().IsTutorialRace == true)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();

                // Looks up the start button by object name, so the info panel shown just above has
                // to be active.
                GameObject button = GameObject.Find("StartButton");
                TextTutorialManager.GetInstance().SetButton(button);
                TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_3"),
                    GameData.Instance.GetContentText("Tutorial_RaceStart_Context_3"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_3"),
                    new Vector3(0, 0, 0));
                TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip,
                    TextTutorialManager.FocusActionType.Scaling, raceCell.gameObject.transform.localPosition, button.transform.localPosition);

                TextTutorialManager.GetInstance().PlayTutorial();

                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_RACESTART);
            }
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_FIRSTRACE, 0))
        {
            if (raceCell.GetRaceInfo().RaceIndex == 11)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();
                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_FIRSTRACE);
                Session.Instance.client.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((int)EnumCompletion.TUTORIAL_FIRSTRACE).Build()).Build());
            }
        }
        else if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_UNLOCKRACE && GameData.Instance.tutorialState == 2)
        {
            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_UNLOCKRACE;
            GameData.Instance.tutorialState = 3;

            TextTutorialManager.GetInstance().ReleaseTutorial();
            GameObject button = GameObject.Find("StartButton");
            TextTutorialManager.GetInstance().SetButton(button);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UnlockRace_Title_3"),
                GameData.Instance.GetContentText("Tutorial_UnlockRace_Context_3"), GameData.Instance.GetContentText("Tutorial_UnlockRace_Action_3"),
                new Vector3(0, 0, 0));
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip,
                TextTutorialManager.FocusActionType.Scaling, raceCell.gameObject.transform.localPosition, button.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE)
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
            GameData.Instance.tutorialState = 3;

            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationBossRace_Title_3"),
                GameData.Instance.GetContentText("Tutorial_InformationBossRace_Context_3"), GameData.Instance.GetContentText("Tutorial_InformationBossRace_Action_3"),
                new Vector3(0, -50, 0));
            TextTutorialManager.GetInstance().PlayTutorial();
        }
    }

    /// <summary>
    /// The single path by which a page becomes current.
    /// </summary>
    public void OnChangeScrollPage(GameObject pageObject)
    {
        StartCoroutine(SetRaceZone(pageObject.GetComponent<RaceZoneCell>()));
    }

    public void OnBattleStartAns(MsgBattleStartAns msg)
    {
        StartCoroutine(IOnBattleStartAns(msg));
    }

    /// <summary>
    /// Only sub-driver results are handled here; other results leave this scene unchanged.
    /// </summary>
    public void OnBattleResultAns(MsgBattleResultAns msg)
    {
        if (msg.IsSubDriver == true)
        {
            StartCoroutine(RunSubDriverEffect(msg));
        }
    }

    /// <summary>
    /// Places the effect at (-1000,-1000,-1000) and waits, with touches swallowed, until the effect
    /// object is destroyed and compares equal to null. Only then is battleResult stored and the
    /// scene replaced by the result scene.
    /// </summary>
    public IEnumerator RunSubDriverEffect(MsgBattleResultAns msg)
    {
        SoundManager.Instance.PlaySfx("se_ui_subdriver");

        GameObject effectObject = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/dman_prefab"), new Vector3(-1000, -1000, -1000), Quaternion.identity) as GameObject;
        GameObject upperCam = MainsceneUIManager.GetInstance().GetUpperUICamera();
        upperCam.SetActive(true);
        LoadingDialog.Instance.SetSwallowTouch(true);

        while (effectObject != null)
        {
            yield return null;
        }

        GameData.Instance.battleResult = msg;
        upperCam.SetActive(false);

        LoadingDialog.Instance.SetSwallowTouch(false);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
        MainsceneUIManager.GetInstance().ReplaceSubScene(SUB_SCENES.BS_RESULT, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    /// <summary>
    /// Runs each call script in order and waits while ScriptManager is processing. After the last
    /// one it shows the gauge loader and loads the battle scene.
    /// </summary>
    IEnumerator IOnBattleStartAns(MsgBattleStartAns msg)
    {
        for (int i = 0; i < msg.CallScriptCount; ++i)
        {
            // The top bar is hidden for each script; it stays hidden through the scene load.
            MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
            CallScript callScript = msg.CallScriptList[i];
            ScriptManager.Instance.LoadScript(callScript.Girlid, callScript.Name, callScript.FmLevel);
            ScriptManager.Instance.RunScript();
            ScriptManager.Instance.SetSwallowTouch(true);

            while (ScriptManager.Instance.IsProcessing)
            {
                yield return null;
            }
        }

        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0, () => { });
        SceneLoader.Instance.LoadDummyScene("Battle");
    }

    public void OnBattleClearAns(MsgBattleClearAns msg)
    {
        StartCoroutine(IOnBattleClearAns(msg));
    }

    /// <summary>
    /// Plays each clear script in turn. For names containing date_peevish_condition in any letter
    /// case, it first loads a background change and shows a notice popup, which is closed once the
    /// script ends. Reset runs after every script.
    /// </summary>
    IEnumerator IOnBattleClearAns(MsgBattleClearAns msg)
    {
        for (int i = 0; i < msg.CallScriptCount; ++i)
        {
            CallScript callScript = msg.CallScriptList[i];

            bool isPeevishCond = callScript.Name.ToLower().Contains("date_peevish_condition");
            if (isPeevishCond)
            {
                // 동네 배경은 서버에서 자동으로 재생되지 않으므로 골목길 배경으로 고정한다.
                ScriptManager.Instance.LoadScript("CHANGE", null,"RaceBG_UT_01", null, null, null, 1);
            }

            Popup peevishPopup = null;
            if (isPeevishCond)
            {
                peevishPopup = PopupManager.GetInstance().AddNoButtonCommonSPopup(NoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
                    GameData.Instance.GetGameText("peevish_girl_popup_title"),
                    GameData.Instance.GetGameText("peevish_girl_popup_notice"),
                    null,
                    new Vector3(250, 60, 0),
                    false);
            }

            // The server-given script runs after the background change, so the change is already
            // loaded when it plays.
            ScriptManager.Instance.LoadScript(callScript.Girlid, callScript.Name, callScript.FmLevel);
            ScriptManager.Instance.RunScript();
            ScriptManager.Instance.SetSwallowTouch(true);

            while (ScriptManager.Instance.IsProcessing)
            {
                yield return null;
            }

            if (peevishPopup != null)
            {
                peevishPopup.Close(true);
            }

            ScriptManager.Instance.Reset();
        }
    }
    
    public IEnumerator IShowCompleteEffect(RaceCell finishedRaceCell)
    {
        yield return null;
        yield return null;
    }

    /// <summary>
    /// Spawns the hit effect where the finish effect was, lowers its y scale by 1 and destroys the
    /// finish effect.
    /// </summary>
    void OnCompleteFinishEffect(GameObject finishEffect)
    {
        GameObject hitEffect = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/racecell_hit"), finishEffect.transform.position, Quaternion.identity) as GameObject;
        hitEffect.transform.localScale -= new Vector3(0, 1.0f, 0);

        Destroy(finishEffect);
    }

    /// <summary>
    /// Each frame, syncs the 3D map to the scroll position, runs a pending rebuild when allowed,
    /// then advances tutorial states on any touch or left click.
    /// </summary>
    void Update()
    {
        // For example, a scroll x of -2560 gives 2.0, the third page; a position halfway between
        // pages gives a fraction.
        float scrollTarget = -(scrollView.transform.localPosition.x/1280f);

        UI3DMap.Instance.SetMapPagePos(scrollTarget);

        if (refreshAvailable == true && needToRefresh == true)
        {
            RefreshProcess();
        }

        // The branches test step and state together. IShowTutorial sets state 1, and a touch here
        // moves it from 1 to 2. A race tap in OnClickRaceCell moves it from 2 to 3, and a touch in
        // state 3 completes the step.
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            // TUTORIAL_INFORMATIONRACE 세팅.
            if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_INFORMATIONRACE) == false && 
                GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INFORMATIONRACE && GameData.Instance.tutorialState == 1)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();
                RaceCell cell = null;
                List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
                foreach (RaceCell c in cellList)
                {
                    if (c.GetRaceInfo().RaceIndex == 11 &&
                        c.GetRaceInfo().ZoneId == 1 &&
                        c.GetRaceInfo().State == (int)RaceInfo.Types.EnumRaceState.CLEAR)
                    {
                        cell = c;
                        break;
                    }
                }

                // State 2 keeps this branch from running again on the next touch.
                GameData.Instance.tutorialState = 2;
                
				Vector3 popPos;
				// The popup goes to the side opposite the cell: a cell right of center (x > 0)
				// puts it at -320, and any other cell puts it at +320.
				if (cell.gameObject.transform.localPosition.x > 0)
				{
					popPos = new Vector3(-320, 0, 0);
				}
				else
				{
					popPos = new Vector3(320, 0, 0);
				}                
                TextTutorialManager.GetInstance().SetButton(cell.gameObject);
                TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationRace_Title_2"),
                    GameData.Instance.GetContentText("Tutorial_InformationRace_Context_2"), GameData.Instance.GetContentText("Tutorial_InformationRace_Action_2"), popPos);
                TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                    TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), cell.gameObject.transform.localPosition);

                TextTutorialManager.GetInstance().PlayTutorial();
            }
            // TUTORIAL_INFORMATIONFIRSTGIRL 세팅.
            else if (GameData.Instance.tutorialState == 3 && GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL)
            {
                // Completes INFORMATIONFIRSTGIRL and starts a story battle for the selected race.
                GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_BEGINNER;
                GameData.Instance.tutorialState = 0;

                // TUTORIAL_INFORMATIONFIRSTGIRL 가 재생되는 상황에는 currentRaceCell 가 null 이 되므로, 강제로 주입해줌.
                if (currentRaceCell == null)
                {
                    // The fallback is race 12 of zone 1 on the current page.
                    List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
                    foreach (RaceCell c in cellList)
                    {
                        if (c.GetRaceInfo().RaceIndex == 12 && c.GetRaceInfo().ZoneId == 1)
                        {
                            currentRaceCell = c;
                            break;
                        }
                    }
                }

                RaceInfo info = currentRaceCell.GetRaceInfo();

                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL);

                // Story battle request for the current zone and race; the zone is also remembered
                // as the last played one.
                Session.Instance.client.Send(MsgBattleStartReq.CreateBuilder()
                                                .SetRaceType((int)RaceInfo.Types.EnumRaceType.STORY)
                                                .SetZoneId(currentRaceZoneCell.GetRaceZoneInfo().ZoneId)
                                                .SetBattleId(info.RaceId)
                                                .Build());
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => { GameData.Instance.NetworkTimeout(false); });
                GameData.Instance.lastPlayedRaceZoneID = currentRaceZoneCell.GetRaceZoneInfo().ZoneId;
            }
            // TUTORIAL_UNLOCKRACE 세팅.
            else if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_UNLOCKRACE && GameData.Instance.tutorialState == 1)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();
                RaceCell cell = null;
                List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
                foreach (RaceCell c in cellList)
                {
                    // Takes the first zone 2 race that unlocks a girl.
                    if (c.GetRaceInfo().HasUnlockGirlInfo &&
                        c.GetRaceInfo().ZoneId == 2 &&
                        cell == null)
                    {
                        cell = c;
                        break;
                    }
                }

                GameData.Instance.tutorialState = 2;

				Vector3 popPos;
				if (cell.gameObject.transform.localPosition.x > 0)
				{
					popPos = new Vector3(-320, 0, 0);
				}
				else
				{
					popPos = new Vector3(320, 0, 0);
				}
                TextTutorialManager.GetInstance().SetButton(cell.gameObject);
                TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UnlockRace_Title_2"),
                    GameData.Instance.GetContentText("Tutorial_UnlockRace_Context_2"), GameData.Instance.GetContentText("Tutorial_UnlockRace_Action_2"), popPos);
                TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                    TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), cell.gameObject.transform.localPosition);

                TextTutorialManager.GetInstance().PlayTutorial();
            }
            // TUTORIAL_INFORMATIONBOSSRACE 세팅.
            else if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE && GameData.Instance.tutorialState == 1)
            {
                TextTutorialManager.GetInstance().ReleaseTutorial();
                RaceCell cell = null;
                List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
                foreach (RaceCell c in cellList)
                {
                    // Takes the first zone 1 boss race on the current page.
                    if (c.GetRaceInfo().HasBoss &&
                        c.GetRaceInfo().ZoneId == 1 &&
                        cell == null)
                    {
                        cell = c;
                        break;
                    }
                }

                GameData.Instance.tutorialState = 2;
                    

                TextTutorialManager.GetInstance().SetButton(cell.gameObject);
                TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationBossRace_Title_2"),
                    GameData.Instance.GetContentText("Tutorial_InformationBossRace_Context_2"), 
                    GameData.Instance.GetContentText("Tutorial_InformationBossRace_Action_2"), new Vector3(0, 100, 0));
                TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                    TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), cell.gameObject.transform.localPosition);

                TextTutorialManager.GetInstance().PlayTutorial();
            }
            // TUTORIAL_INFORMATIONBOSSRACE 최종 클리어.
            else if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE && GameData.Instance.tutorialState == 3)
            {
                // The final touch ends the boss-race tutorial, returns the step to BEGINNER and
                // tells the server the step is complete.
                TextTutorialManager.GetInstance().ReleaseTutorial();

                GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_BEGINNER;
                GameData.Instance.tutorialState = 0;

                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE);

                Session.Instance.client.Send(MsgUpdateCompletionReq.CreateBuilder()
                                                            .SetUserInfo(UserInfo.CreateBuilder()
                                                            .SetCompletion((int)EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE)
                                                            .Build())
                                                            .Build());
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => { GameData.Instance.NetworkTimeout(false); });
            }
        }
    }

    /// <summary>
    /// Shows a tip popup after a lost battle while the ZONE_HYDRA boss race is in BOSS state. The
    /// tip type from GetTipType is re-rolled to 1–5 when it equals the last one stored, and the
    /// re-roll can land on the same value. The popup appears when no LastToday is stored or when
    /// the stored day-of-year differs from today's.
    /// </summary>
    void LoseBattleCheck()
    {
        if (GameData.Instance.isLoseBattle && GameData.Instance.CheckRaceState((int)RaceInfo.Types.EnumRaceType.RACE_BOSS, (int)ID.ZONE_HYDRA, RaceInfo.Types.EnumRaceState.BOSS))
		{            
            int tipType = GetTipType();
            
            if (PlayerPrefs.GetInt("TipType", -1) == tipType)
            {
                tipType = UnityEngine.Random.Range(1, 6);
            }

            // The chosen type is stored even when no popup ends up shown.
            PlayerPrefs.SetInt("TipType", tipType);
            
            if (PlayerPrefs.HasKey("LastToday"))
            {
                int lastDate = PlayerPrefs.GetInt("LastToday");
                int currDate = DateTime.Now.DayOfYear;
                if (lastDate != currDate)
                {
                    PopupManager.GetInstance().AddTipPopup(tipType);
                }
            }
            else
            {
                PopupManager.GetInstance().AddTipPopup(tipType);
            }
		}
    }

    //출력되는 팁팝업을 결승팁 or 일반팁으로 분리
    int GetTipType()
    {
        // Returns TIP_3 when there is no stored result or start answer. Otherwise the first
        // matching condition in order 1 to 7 wins. If none match, Random.Range(2, 6) returns 2 to
        // 5, because the int upper bound is exclusive.
        MsgBattleResultAns result = GameData.Instance.battleResult;
        MsgBattleStartAns start = GameData.Instance.battleStart; 
        if(result == null || start == null)
        {
            return (int)GameDefine.TIP_TYPE.TIP_3;
        }
        else
        {
            if (IsTipCon1() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_1;
            }
            else if (IsTipCon2() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_2;
            }
            else if (IsTipCon3() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_3;
            }
            else if (IsTipCon4() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_4;
            }
            else if (IsTipCon5() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_5;
            }
            else if (IsTipCon6() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_6;
            }
            else if (IsTipCon7() == true)
            {
                return (int)GameDefine.TIP_TYPE.TIP_7;
            }
            else
            {
                return UnityEngine.Random.Range(2, 6);
            }
        }
    }

    //상대보다 승패지점이 많을시
    public bool IsTipCon1()
    {
        // True when lose and fail actions together make up at least 30% of all actions. For
        // example, 10 actions with 3 such actions give 3.0 <= 3, which is true; with 0 actions it
        // is 0 <= 0, also true.
        MsgBattleResultAns result = GameData.Instance.battleResult;
        if (result != null)
        {
            int howManyLoseAndFail = 0; // 이번 배틀에서의 승패지점 수.
            for (int i = 0; i < result.RaceAction.ActionCount; ++i)
            {
                RaceAction act = result.RaceAction.GetAction(i);
                if (act.Action == (int)ID.RACE_ACTION_LOSE)
                    howManyLoseAndFail += 1;
                else if (act.Action == (int)ID.RACE_ACTION_FAIL)
                    howManyLoseAndFail += 1;
            }

            if (result.RaceAction.ActionCount * 0.3f <= howManyLoseAndFail)
            {
                return true;                
            }
        }
        return false;
    }

    //내차 성능 < 상대차 성능
    public bool IsTipCon2()
    {
        // True when the player's performance trails the opponent's by more than 100 and
        // bSuitableTrack is false; for example, 450 against 560 gives -110.
        MsgBattleResultAns result = GameData.Instance.battleResult;
        if(result.MyCarInfo != null && result.OpponentCarInfo != null)
        {
            Decimal myCarPerformance = CommonFunction.CalculatePerformance(result.MyCarInfo.Attributes);
            Decimal enemyCarPerformance = CommonFunction.CalculatePerformance(result.OpponentCarInfo.Attributes);
            bool isConMismatch = GameData.Instance.bSuitableTrack;
            
            if (myCarPerformance - enemyCarPerformance < -100 && isConMismatch == false)
            {
                return true;
            }
        }
        return false;
    }

    //내차 리미트 5이하
    public bool IsTipCon3()
    {
        // True for upgrade level 6 or below.
        MsgBattleResultAns result = GameData.Instance.battleResult;
        if(result.MyCarInfo != null)
        {
            CarInfo myCarInfo = result.MyCarInfo;

            if (myCarInfo.UpgradeLevel <= 6)
            {
                return true;
            }
        }
        return false;
    }

    //동승자와 승차감 3이하
    public bool IsTipCon4()
    {
        // The result depends only on the passenger's familiarity level being 3 or less.
        MsgBattleResultAns result = GameData.Instance.battleResult;
        MyGirlInfo passengerGirlInfo = GameData.Instance.GetMyGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
        int passengerGirlGradeRate = GameData.Instance.GetFamiliarityLevel(GameData.Instance.user.UserInfo.PassengerGirl);
        if (passengerGirlGradeRate <= 3)
        {
            return true;
        }
        return false;
    }

    //차량의 숙련도가 꽉 찬차가 아닐시
    public bool IsTipCon5()
    {
        // True when the current car's mastery is below its capacity.
        CarInfo currentCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
        if (currentCar != null)
        {
            if (currentCar.Mastery < currentCar.MasteryCapacity)
            {
                return true;
            }
        }
        return false;
    }

    //리미트 꽉 찬차 309번 노튜닝 팁입니다.
    public bool IsTipCon6()
    {
        // True for a car of grade 5 or lower at upgrade level 10.
        CarInfo currentCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
        if (currentCar != null)
        {
            if ((currentCar.Grade <= 5 && currentCar.UpgradeLevel == 10))
            {
                return true;
            }
        }
        return false;
    }

    //부품 LV < 부품 Level max
    public bool IsTipCon7()
	{
        // True when any part fitted to the current car is below its LevelMax; false when the car
        // has no entry in partOfCar.
        CarInfo currentCar = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
        if (currentCar != null)
        {
            Dictionary<int, ItemInfo> carParts = null;
            bool result = GameData.Instance.partOfCar.TryGetValue(currentCar.Carid, out carParts);
            if (result)
            {
                foreach (KeyValuePair<int, ItemInfo> item in carParts)
                {
                    S_Part part = GameData.Instance.GetParts(item.Value.Itemtype);
                    if (part != null && part.LevelMax > item.Value.ItemLevel)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
	}

    /// <summary>
    /// Starts the first tutorial whose condition holds, in a fixed priority order, and sets
    /// tutorialStep and tutorialState so that Update and OnClickRaceCell can continue it. When none
    /// applies, it may show a review prompt at most twice, tracked by the MoveMarket preference.
    /// </summary>
    IEnumerator IShowTutorial()
    {
        if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_RACESTART, 0))
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
            RaceCell cell = null;
            // The loop leaves cell at the tutorial race, or at the last race when none is flagged.
            for (int i = 0; i < currentRaceZoneCell.GetRaceCellList().Count; ++i)
            {
                cell = currentRaceZoneCell.GetRaceCellList()[i];
                if (cell.GetRaceInfo().IsTutorialRace)
                    break;
            }

            if (cell == null)
                yield break;

            Vector3 popPos;
			if (cell.gameObject.transform.localPosition.x > 0)
			{
				popPos = new Vector3(-320, 0, 0);
			}
			else
			{
				popPos = new Vector3(320, 0, 0);
			}            
            TextTutorialManager.GetInstance().SetButton(cell.gameObject);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_2"),
                GameData.Instance.GetContentText("Tutorial_RaceStart_Context_2"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_2"), popPos);
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), cell.gameObject.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_INFORMATIONRACE, 0))
        {
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_INFORMATIONRACE);

            TextTutorialManager.GetInstance().ReleaseTutorial();
            RaceCell cell = null;
            List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
            foreach (RaceCell c in cellList)
            {
                if (c.GetRaceInfo().RaceIndex == 11 &&
                        c.GetRaceInfo().ZoneId == 1 &&
                        c.GetRaceInfo().State == (int)RaceInfo.Types.EnumRaceState.CLEAR)
                {
                    cell = c;
                    break;
                }
            }

            if (cell == null)
                yield break;

            // Setting step INFORMATIONRACE with state 1 arms the first Update touch branch.
            isInformationRace = true;

            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_INFORMATIONRACE;
            GameData.Instance.tutorialState = 1;

            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationRace_Title_1"),
                GameData.Instance.GetContentText("Tutorial_InformationRace_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationRace_Action_1"),
                new Vector3(0, 0, 0));

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_FIRSTRACE, 0))
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();
            RaceCell cell = null;
            for (int i = 0; i < currentRaceZoneCell.GetRaceCellList().Count; ++i)
            {
                cell = currentRaceZoneCell.GetRaceCellList()[i];
                if (cell.GetRaceInfo().RaceIndex == 11)
                    break;
            }

            if (cell == null)
                yield break;

			Vector3 popPos;
			if (cell.gameObject.transform.localPosition.x > 0)
			{
				popPos = new Vector3(-320, 0, 0);
			}
			else
			{
				popPos = new Vector3(320, 0, 0);
			}

            // Only the state is set here; OnClickRaceCell checks the FIRSTRACE condition itself.
            GameData.Instance.tutorialState = 1;

            TextTutorialManager.GetInstance().SetButton(cell.gameObject);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_RaceStart_Title_2"),
                GameData.Instance.GetContentText("Tutorial_RaceStart_Context_2"), GameData.Instance.GetContentText("Tutorial_RaceStart_Action_2"), popPos);
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), cell.gameObject.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_INVENTORYUSEMENU, 0))
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();

            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_INVENTORYUSEMENU;
            GameData.Instance.tutorialState = 1;

            // Points the player at the previous-scene button.
            GameObject button = GameObject.Find("PrevButton");
            TextTutorialManager.GetInstance().SetButton(button);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UseInventory_Title_1"),
                GameData.Instance.GetContentText("Tutorial_UseInventory_Context_1"), GameData.Instance.GetContentText("Tutorial_UseInventory_Action_1"), 
                new Vector3(0, 0, 0));
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), button.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL) == false &&
                    GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_FIRSTRACERESULT) == true)
        {
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL);
            GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL);
            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_INFORMATIONFIRSTGIRL;
            GameData.Instance.tutorialState = 1;

            GameObject button = GameObject.Find("SelectPassengerButton");
            TextTutorialManager.GetInstance().ReleaseTutorial();
            TextTutorialManager.GetInstance().SetButton(button, new Vector3(-447, -318, 0));
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Title_1"),
                GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Action_1"),
                new Vector3(0, 0, 0));
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip,
                TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), button.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_UNLOCKRACE, 0))
        {
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_UNLOCKRACE);

            TextTutorialManager.GetInstance().ReleaseTutorial();

            // This local flag shadows the field; the unlock-race tutorial starts only if a zone 2
            // race that unlocks a girl is on the current page.
            bool isTutorialStart = false;
            List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
            foreach (RaceCell c in cellList)
            {
                if (c.GetRaceInfo().HasUnlockGirlInfo &&
                        c.GetRaceInfo().ZoneId == 2)
                {
                    isTutorialStart = true;
                    break;
                }
            }

            if (!isTutorialStart)
                yield break;

            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_UNLOCKRACE;
            GameData.Instance.tutorialState = 1;

            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_UnlockRace_Title_1"),
                GameData.Instance.GetContentText("Tutorial_UnlockRace_Context_1"), GameData.Instance.GetContentText("Tutorial_UnlockRace_Action_1"),
                new Vector3(0, 0, 0));

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE, 0))
        {
            // The boss tutorial needs a zone 1 boss race on the current page.
            this.isTutorialStart = false;

            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE);
            GameData.Instance.ShowButtonUnlockAnimation(EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE);
            List<RaceCell> cellList = currentRaceZoneCell.GetRaceCellList();
            foreach (RaceCell c in cellList)
            {
                if (c.GetRaceInfo().HasBoss && c.GetRaceInfo().ZoneId == 1)
                {
                    this.isTutorialStart = true;
                    break;
                }
            }

            if (!this.isTutorialStart)
                yield break;

            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_INFORMATIONBOSSRACE;
            GameData.Instance.tutorialState = 1;


            TextTutorialManager.GetInstance().ReleaseTutorial();
                
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationBossRace_Title_1"),
                GameData.Instance.GetContentText("Tutorial_InformationBossRace_Context_1"), GameData.Instance.GetContentText("Tutorial_InformationBossRace_Action_1"),
                new Vector3(0, 100, 0));

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (TutorialData.GetIsTutorialCondition(EnumCompletion.TUTORIAL_CARMASTERY02, 0))
        {
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL", EnumCompletion.TUTORIAL_CARMASTERY02);
            GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_CARMASTERY02;
            GameData.Instance.tutorialState = 1;

            GameObject button = GameObject.Find ("Fuel_Credit_Gold_Panel/Car");
            TextTutorialManager.GetInstance().SetButton(button);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_CarPerformance_Title_1"),
                GameData.Instance.GetContentText("Tutorial_CarPerformance_Context_1"), GameData.Instance.GetContentText("Tutorial_CarPerformance_Action_1"),
                new Vector3(0, 0, 0));
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
                TextTutorialManager.FocusActionType.Scaling, new Vector3(0, 0, 0), button.transform.localPosition);

            TextTutorialManager.GetInstance().PlayTutorial();
        }
        else if (GameData.Instance.IsTutorialType(EnumCompletion.TUTORIAL_GIRLBGMCHANGE) == false &&
                    GameData.Instance.GetFamiliarityCount(2) > 1)
        {
            // Shown when the BGM-change tutorial is not done and GetFamiliarityCount(2) is above
            // 1.
            PopupManager.GetInstance().AddChangeGirlPopup();
        }
        else
        {
            TextTutorialManager.GetInstance().ReleaseTutorial();

            // 마켓으로 전환 유도 팝업.
            if (!PlayerPrefs.HasKey("MoveMarket") && 
                TutorialData.GetIsEventCondition("MoveMarket1"))
            {
                // The top bar is blocked until the popup callback unblocks it, and the script runs
                // behind the popup.
                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(true);

                ScriptManager.Instance.LoadScript(20503, "Event_Review_A");
                ScriptManager.Instance.SetSwallowTouch(true);
                ScriptManager.Instance.RunScript();

                PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.STAR_BAR, "5",
                    string.Format(GameData.Instance.GetGameText("popup_move_market"), name),
                    GameData.Instance.GetGameText("popup_common_move"),
                    GameData.Instance.GetGameText("popup_common_cancel"),
                    (isToMarket) =>
                    {
                        ScriptManager.Instance.Reset();

                        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(false);
                        PlayerPrefs.SetInt("MoveMarket", 0);

                        // Confirming opens the review page outside the app.
                        if (isToMarket)
                        {
                            Application.OpenURL("http://market.example/review");
                        }
                    },
                    new Vector3(250, 11, 0));
            }
            else if (PlayerPrefs.HasKey("MoveMarket") && PlayerPrefs.GetInt("MoveMarket") == 0 &&
                     TutorialData.GetIsEventCondition("MoveMarket2"))
            {
                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(true);

                ScriptManager.Instance.LoadScript(20503, "Event_Review_B");
                ScriptManager.Instance.SetSwallowTouch(true);
                ScriptManager.Instance.RunScript();

                PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.STAR_BAR, "5",
                    string.Format(GameData.Instance.GetGameText("popup_move_market"), name),
                    GameData.Instance.GetGameText("popup_common_move"),
                    GameData.Instance.GetGameText("popup_common_cancel"),
                    (isToMarket) =>
                    {
                        ScriptManager.Instance.Reset();

                        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(false);
                        PlayerPrefs.SetInt("MoveMarket", 1);

                        if (isToMarket)
                        {
                            Application.OpenURL("http://market.example/review");
                        }
                    },
                    new Vector3(250, 11, 0));
            }
        }
        // A single frame yield ends every branch that did not exit early.
        yield return null;
    }

    /// <summary>
    /// Builds the combo boxes once per instance.
    /// </summary>
    void Start()
    {
        GUIInit();
    }

    /// <summary>
    /// Creates three combo boxes at y 440, 380 and 320, each starting on entry 0. They hold 11
    /// theme entries (thema0 to thema10), 4 race modes and 2 lifetime options.
    /// </summary>
    void GUIInit()
    {
        themaList = new GUIContent[11];
        for (int i = 0; i < 11; ++i)
            themaList[i] = new GUIContent("thema" + i);

        modeList = new GUIContent[4];
        modeList[0] = new GUIContent("NormalBattle");
        modeList[1] = new GUIContent("TimeAttack");
        modeList[2] = new GUIContent("NitroRace");
        modeList[3] = new GUIContent("ChaseRace");

        lifeList = new GUIContent[2];
        lifeList[0] = new GUIContent("Once");
        lifeList[1] = new GUIContent("Expire");

        listStyle.normal.textColor = Color.white;
        // Hover and on-hover share one new 2x2 texture as their background.
        listStyle.onHover.background = listStyle.hover.background = new Texture2D(2, 2) ;
        listStyle.padding.left = listStyle.padding.right = listStyle.padding.top = listStyle.padding.bottom = 4;

        themaCB = new ComboBox(CommonFunction.MakeGUIRect(150, 440, 160, 30), themaList[0], themaList, "button", "box", listStyle);
        modeCB = new ComboBox(CommonFunction.MakeGUIRect(150, 380, 160, 30), modeList[0], modeList, "button", "box", listStyle);
        lifeCB = new ComboBox(CommonFunction.MakeGUIRect(150, 320, 160, 30), lifeList[0], lifeList, "button", "box", listStyle);
    }
}
