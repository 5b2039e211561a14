/*
 * Drives the event race battle map: Enter subscribes to game events, builds the zone cell for the
 * selected event zone under the centering scroll, focuses it, and starts the expiry timer and the
 * point-marker animation. Centering a page calls OnChangeScrollPage, which runs SetRaceZone to
 * refresh the title, score and achievement gauge and to play any pending delta changes for that
 * zone. Clicking a race cell either requests its reward from the server or opens the info window
 * and previews the gauge gain. Server answers for battle start, result and clear run girl scripts
 * or effects and then leave for the battle or result scene. Update runs refreshes that
 * OnBattleMapChange only flags, and shows section info while a marker is touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SSEventRaceBattleMap : SubScene
{
	[SerializeField]
	BattleMapGirlWindow girlWindow;
	[SerializeField]
	EventRaceBattleMapInfoWindow infoWindow;
	[SerializeField]
	UICenterOnChild centerOnChild;
	[SerializeField]
	public UIScrollView scrollView;

	[SerializeField]
	UILabel mapTitleLabel;
	[SerializeField]
	GameObject leftButton;
	[SerializeField]
	GameObject rightButton;
	[SerializeField]
	GameObject leftInstantRaceButton;
	[SerializeField]
	GameObject rightInstantRaceButton;

	[SerializeField]
	UISprite achieveGaugeSprite;
	[SerializeField]
	UISprite achieveGauge2Sprite;

	[SerializeField]
	UILabel achieveLabel;
	[SerializeField]
	UILabel progressiveLabel;
	[SerializeField]
	UILabel sectionInfoLabel;
	[SerializeField]
	UISprite sectionBGLabel;

	/// <summary>
	/// Filled only by SetData, which clears the list and then adds the one cell it builds; the
	/// lookups, left/right paging and instant-race searches below all walk this list in order.
	/// </summary>
	List<EventRaceZoneCell> cellList = new List<EventRaceZoneCell>();
	/// <summary>
	/// Page last applied by FocusCenterZone or SetRaceZone; IUpdateTimer, LoadCar,
	/// SetSelectRaceCell and the gauge code read it, so they depend on a zone having been focused
	/// in Enter.
	/// </summary>
	EventRaceZoneCell currentRaceZoneCell;
	RaceCell currentRaceCell;
	/// <summary>
	/// Set by OnBattleMapChange; Update calls RefreshProcess when this is true and refreshAvailable
	/// allows it.
	/// </summary>
	bool needToRefresh;
	/// <summary>
	/// Held false while IRaceZoneChangeApply animates, so a refresh flagged meanwhile waits until
	/// the delta animation ends instead of rebuilding the cell under it.
	/// </summary>
	bool refreshAvailable = true;
	bool isFirstTimeZoneEntering = false;
	bool isInformationRace = false;
	bool isTutorialStart = false;
	bool isEnterStartTutorial = false;

	[HideInInspector]
	int currentZoneID = 0;
	[HideInInspector]
	public GameObject bossEffect;

	[SerializeField]
	GameObject timerObject;
	[SerializeField]
	UISprite timerIconSprite;
	[SerializeField]
	UILabel timerLabel;
	[SerializeField]
	UISprite timerBGSprite;

	[SerializeField]
	UILabel ticketCountLabel;
	[SerializeField]
	UILabel scoreLabel;
	[SerializeField]
	UITexture mapBGTexture;

	[SerializeField]
	GameObject ticketHelpWindowObject;

	[SerializeField]
	GameObject[] markerList;

	double eventRemainSec;
	bool bEventExpired;

	float goalProgress = 0.0f;

	GameObject playerCar;
	GameObject enemyCar;

	/// <summary>
	/// Set to the race whose reward is requested in OnClickRaceCell, just before the request is
	/// sent.
	/// </summary>
	public RaceInfo rewardRaceInfoBackup;

	int touchCount = 0;

	private GUIContent[] themaList;
	private ComboBox themaCB;
	private GUIContent[] modeList;
	private ComboBox modeCB;
	private GUIContent[] lifeList;
	private ComboBox lifeCB;

	private GUIStyle listStyle = new GUIStyle();
	string track = "1";
	string area = "1";

	public override void OnClickAndroidBackButton()
	{
		// While a script is running, back opens the app-close popup instead of leaving the screen.
		if (ScriptManager.Instance.IsProcessing)
		{
			PopupManager.GetInstance().AddAppClosePopup();
			return;
		}

		// The girl window and then the info window may consume the press; only when neither is
		// active and handles it does the screen navigate back.
		if (this.girlWindow.gameObject.activeSelf && this.girlWindow.OnClickAndroidBackButton()) return;
		if (this.infoWindow.gameObject.activeSelf && this.infoWindow.OnClickAndroidBackButton()) return;

		OnClickBack();
	}

	public override IEnumerator InitSubScene()
	{
		// Subscribed once here; SetData removes and re-adds this handler around Recenter.
		centerOnChild.onCenter += OnChangeScrollPage;
		yield return null;
	}

	public override IEnumerator Enter (SubSceneParameter param = null)
	{
		TextTutorialManager.GetInstance().SetActiveTouch(true);
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		// The top bar's previous button reports back to this object by the method name
		// OnClickBack.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_prev"), FuelCreditGoldPanel.BARTYPE.DEFAULT, this.gameObject, "OnClickBack");

		UI3DMap.Instance.Show3DMap(true);

		// These three subscriptions are removed in Exit; both sides must stay in step or a later
		// Enter adds a second handler.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.Instance.onBattleMapChange += OnBattleMapChange;
		GameEvent.onRefreshEventRace += OnRefreshEventRace;

		needToRefresh = false;
		refreshAvailable = true;

		// -1 means no passenger; only a positive ID shows the girl window, lifted by 120.
		int passengerGirlID = GameData.Instance.user.UserInfo.HasPassengerGirl ? GameData.Instance.user.UserInfo.PassengerGirl : -1;
		if (passengerGirlID > 0) {
			this.girlWindow.ShowWindow(true);
			this.girlWindow.SetGirlPanelOffsetY(-120);
		}

		ticketHelpWindowObject.SetActive(false);

		// Must be set before SetData, which builds the cell from currentZoneID.
		currentZoneID = SSEventRace.selectedZoneId;

		yield return StartCoroutine(this.girlWindow.SetPassenger(passengerGirlID));

		SetData();

		// Pending level-up popups are shown before the zone is focused.
		yield return StartCoroutine(OnEnterBeforeGoToZone());
		// FocusCenterZone sets currentRaceZoneCell directly, and the timer coroutine started by
		// UpdateTime reads it on its first step.
		SelectEnterZone();
		UpdateTime();

		// Lays out the point markers for the zone's battle area; the gauges stay hidden until that
		// coroutine finishes.
		UpdateMarkerPosition(SSEventRace.GetEventBattleArea(currentZoneID));

		// Turns off the scroll view component, so pages are changed through the CenterOn calls in
		// this class.
		scrollView.enabled = false;

		RaceZoneInfo eventZoneInfo = SSEventRace.GetEventRaceZoneInfo(currentZoneID);

		// An expired zone asks the server for fresh event data; the answer reaches
		// OnRefreshEventRace through GameEvent.onRefreshEventRace, and the loading dialog calls
		// NetworkTimeout if it does not end within 10.
		if(SSEventRace.IsExpiredEventRace(currentZoneID)) {
			Session.Instance.Send(MsgRefreshEventRaceReq.CreateBuilder().Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
			                                 {
				GameData.Instance.NetworkTimeout();
			});
		}
		else if(SSEventRace.IsReadyEventRace(currentZoneID)) {
			// A ready zone with a received or package-clear reward entry shows the reward popup at
			// once.
			if(CheckRewardToReceive(currentZoneID)) {
				PopupManager.GetInstance().AddEventRaceRewardPopup(eventZoneInfo);
			}
		}

		TextTutorialManager.GetInstance().ReleaseTutorial();

		yield return null;
	}

	//Zone 로 보내기 전에 큰 팝업을 연출시킨다.
	IEnumerator OnEnterBeforeGoToZone()
	{
		//레벨업이 있을 경우 표시한다.
		yield return StartCoroutine("IShowLevelupEffect");
	}

	public BattleMapGirlWindow GetBattleMapGirlWindow()
	{
		return girlWindow;
	}

	//Zone 변경 연출 끝남
	void OnFinishRaceZoneSetting (bool isBossClear)
	{
		// 보스를 클리어한게 아니라면 이전 전투 결과를 지운다.
		if(isBossClear == false) {
			// Only a boss clear keeps the last battle result; any other zone setting drops it.
			if(GameData.Instance.battleResult != null) {
				GameData.Instance.battleResult = null;
			}
		}

		// Exit puts the filter back to NORMAL.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.EVENT);
	}

	public override void Exit ()
	{
		if (UI3DMap.Instance != null) {
			UI3DMap.Instance.Show3DMap(false);
		}

		// Removes exactly the handlers added in Enter.
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.Instance.onBattleMapChange -= OnBattleMapChange;
		GameEvent.onRefreshEventRace -= OnRefreshEventRace;
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.NORMAL);

		// Destroys the zone cells before the windows are shut.
		DestroyDynamicObject();
		this.girlWindow.Exit();
		this.infoWindow.Exit();
	}

	public void RaceCellExpired(RaceCell cell)
	{
		// Only the cell currently shown in the info window closes it; other expiring cells are
		// ignored.
		if(currentRaceCell == cell) {
			CloseInfoWindow();
		}
	}

	public void CloseInfoWindow()
	{
		this.girlWindow.ShowWindow(true);
		this.girlWindow.SetGirlPanelOffsetY(-120);
		this.infoWindow.ShowWindow(false);

		// Stops the blinking tween and empties the preview gauge, undoing what SetSelectRaceCell
		// set.
		achieveGauge2Sprite.GetComponent<TweenAlpha>().enabled = false;
		achieveGauge2Sprite.color = Color.white;
		achieveGauge2Sprite.alpha = 1.0f;
		achieveGauge2Sprite.fillAmount = 0f;
	}

	/// <summary>
	/// Shared by SetData and Exit to drop every built zone cell.
	/// </summary>
	void DestroyDynamicObject()
	{
		if(cellList != null) {
			foreach(EventRaceZoneCell cell in cellList) {
				if(cell != null && cell.gameObject != null) {
					Destroy(cell.gameObject);
				}
			}
		}

		// Destroy takes effect at the end of the frame, so unparenting bossEffect now keeps it out
		// of any hierarchy removed with the cells.
		if(bossEffect != null && bossEffect.transform != null) {
			bossEffect.transform.parent = null;
		}

		if(cellList != null) {
			// Emptied so later lookups cannot return cells that are being destroyed.
			cellList.Clear();
		}
	}

	void OnUserdataChange()
	{
		// Ends the loading dialog, then reloads the passenger and the ticket count from the
		// updated user data.
		LoadingDialog.Instance.EndLoad();
		int passengerGirlID = GameData.Instance.user.UserInfo.HasPassengerGirl ? GameData.Instance.user.UserInfo.PassengerGirl : -1;
		StartCoroutine(this.girlWindow.SetPassenger(passengerGirlID));
		SetTicketCount(GameData.Instance.user.UserInfo.EventRaceTicket);
	}

	void OnBattleMapChange()
	{
		// Only flags the change; Update performs the rebuild when refreshAvailable allows it.
		needToRefresh = true;
	}

	/// <summary>
	/// Returns true at the first entry in the Received or PackageClear state, and false when the
	/// zone has no reward entries or none match.
	/// </summary>
	bool CheckRewardToReceive(int zoneId) {
		RaceZoneInfo eventZoneInfo = SSEventRace.GetEventRaceZoneInfo(zoneId);

		for(int i = 0; i < eventZoneInfo.RewardToReceiveCount; i++) {
			if(eventZoneInfo.GetRewardToReceive(i).State == (int)RewardToReceiveInfo.Types.EnumState.RewardToReceive_Received) {
				return true;
			}
			if(eventZoneInfo.GetRewardToReceive(i).State == (int)RewardToReceiveInfo.Types.EnumState.RewardToReceive_PackageClear) {
				return true;
			}
		}
		return false;
	}

	void OnRefreshEventRace()
	{
		// Same reward check as in Enter, repeated once fresh zone data has arrived.
		if(SSEventRace.IsReadyEventRace(currentZoneID)) {
			if(CheckRewardToReceive(currentZoneID)) {
				PopupManager.GetInstance().AddEventRaceRewardPopup(SSEventRace.GetEventRaceZoneInfo(currentZoneID));
			}
		}

		RefreshProcess();
	}

	public void SetTicketCount(int count)
	{
		ticketCountLabel.text = count.ToString();
	}

	void RefreshProcess()
	{
		// -1 marks that no page was centered, which makes the lookup below fail and the fallback
		// pick the last unlocked zone.
		int scrollCenterZoneID = -1;
		if(currentRaceZoneCell != null) {
			scrollCenterZoneID = currentRaceZoneCell.GetRaceZoneInfo().ZoneId;
		}

		// SetData destroys and rebuilds the cell, so the same zone is found again by ID rather
		// than by reference.
		SetData();

		EventRaceZoneCell newCurRaceZoneCell = FindRaceZoneCell(scrollCenterZoneID);
		if(newCurRaceZoneCell == null) {
			// Falls back to the last cell in order that is unlocked before the first locked one.
			newCurRaceZoneCell = FindLastUnlockRaceZoneCell();
		}

		centerOnChild.CenterOn(newCurRaceZoneCell.transform, false);
		// Cleared here so Update does not rebuild again on the next frame.
		needToRefresh = false;
	}

	void SetData()
	{
		DestroyDynamicObject();

		// Pages are laid 1280 units apart along x; the single cell built here sits at 0.
		int scrollX = 0;

		RaceZoneInfo eventZoneInfo = SSEventRace.GetEventRaceZoneInfo(currentZoneID);

		GameObject eventZoneItemObject = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/EventRaceZoneCell")) as GameObject;
		eventZoneItemObject.transform.parent = centerOnChild.transform;
		eventZoneItemObject.transform.localScale = Vector3.one;
		eventZoneItemObject.transform.localPosition = new Vector3(scrollX, 0f, 0f);
		scrollX += 1280;
		
		EventRaceZoneCell eventRaceZoneCell = eventZoneItemObject.GetComponent<EventRaceZoneCell>();
		eventRaceZoneCell.SetData(this, eventZoneInfo);
		eventRaceZoneCell.target = this.gameObject;
		// A click on a race inside the cell is sent back to OnClickRaceCell by name.
		eventRaceZoneCell.functionName = "OnClickRaceCell";
		cellList.Add(eventRaceZoneCell);

		// Recenter fires onCenter; detaching the handler keeps SetRaceZone from running against
		// the half-rebuilt page, and it is reattached straight after.
		centerOnChild.onCenter -= OnChangeScrollPage;
		centerOnChild.Recenter();
		centerOnChild.onCenter += OnChangeScrollPage;

		SetTicketCount(GameData.Instance.user.UserInfo.EventRaceTicket);

		// Hidden here; IUpdateMarkerPosition decides later whether section info is shown.
		sectionInfoLabel.enabled = false;
	}

	//Zone 설정된 값에 따라 첫 페이지 Zone 을 설정한다.
	void SelectEnterZone()
	{
		//잠금해제된 GIRL 설정
		if (GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap > -1)
		{
			// The girl ID is a one-shot request: the zone holding a race that unlocks that girl is
			// centered and that race is clicked, then the ID is reset to -1 so the next entry
			// focuses normally.
			EventRaceZoneCell targetCell = FindUnlockRaceZoneCell (GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap);
			if (targetCell != null)
			{
				//셋팅해줌
				centerOnChild.CenterOn (targetCell.transform, false);

				List<RaceCell> raceCells = targetCell.GetRaceCellList ();
				foreach (RaceCell raceCell in raceCells)
				{
					if (raceCell.GetRaceInfo ().HasUnlockGirlInfo && raceCell.GetRaceInfo ().UnlockGirlInfo.Girlid == GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap)
					{
						raceCell.OnClickCell ();
						break;
					}
				}
			}

			GameData.Instance.unlockGirlIDToChangeFirstPageInBattleMap = -1;
		}
		else
		{
			// Without a pending girl unlock, the zone chosen on the event race screen is focused.
			FocusCenterZone(currentZoneID);
		}
	}

	public void FocusCenterZone(int zoneID)
	{
		// Centering does not animate; the cell must exist, as its transform is read unchecked.
		EventRaceZoneCell targetCell = FindRaceZoneCell(zoneID);
		centerOnChild.CenterOn(targetCell.transform, false);

		currentZoneID = zoneID;
		currentRaceZoneCell = targetCell;
		S_BattleArea eventArea = SSEventRace.GetEventBattleArea(zoneID);

		// The background is replaced only when the texture loads; otherwise the previous one
		// stays.
		Texture mapBG = ResourceManager.Instance.Load("Image/EventRace/" + eventArea.MapBGName) as Texture;
		if(mapBG != null) {
			mapBGTexture.mainTexture = mapBG;
		}
	}

	//Zone 에 따른 스투 값을 설정한다.
	IEnumerator SetRaceZone(EventRaceZoneCell cell)
	{
		// A null cell or the page already applied is ignored, so re-centering the same page does
		// not replay the zone setup.
		if(cell != null && cell != currentRaceZoneCell) {
			currentRaceZoneCell = cell;
			currentZoneID = currentRaceZoneCell.GetRaceZoneInfo().ZoneId;

			// Switching zones closes the info window and clears any selection left on the new
			// page.
			CloseInfoWindow();
			currentRaceZoneCell.UnselectAllCell();

			SideButtonCheck();

			RaceZoneInfo raceZoneInfo = cell.GetRaceZoneInfo();
			S_BattleArea area = SSEventRace.GetEventBattleArea(raceZoneInfo.ZoneId);
			mapTitleLabel.text = GameData.Instance.GetGameText(area.Name);
			scoreLabel.text = raceZoneInfo.CurrentPoint.ToString();
			// Delta info holds changes recorded for this zone since it was last shown; when
			// present, its animation runs to the end before the gauge is set below.
			RaceZoneInfo deltaZoneInfo = GameData.Instance.GetDeltaRaceZoneInfo(raceZoneInfo.ZoneId);
			bool bossClear = false;
			if(deltaZoneInfo != null) {
				bossClear = deltaZoneInfo.BossCleared;
				yield return StartCoroutine(IRaceZoneChangeApply(deltaZoneInfo));
			}

			// 데이터 서버의 저항 과정을 방지
			if(deltaZoneInfo == null || (deltaZoneInfo.DelRaceCount == 0 && deltaZoneInfo.ChangeRaceCount == 0)) {
				int curPoint = raceZoneInfo.CurrentPoint;
				int maxPoint = GameData.Instance.GetRaceZoneClearPoint(area, raceZoneInfo);
				float progress = Mathf.Min(1.0f, curPoint / (float)maxPoint);

				achieveLabel.text = Mathf.FloorToInt( progress * 100 ).ToString() + "%";
				achieveGaugeSprite.fillAmount = progress;
				achieveLabel.text = string.Format("{0}%", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * 100));
				progressiveLabel.text = string.Format("{0} / {1}", curPoint, maxPoint);
			}

			// Passes whether the delta marked a boss clear, so the last battle result survives
			// only in that case.
			OnFinishRaceZoneSetting(bossClear);
		}
	}

	void UpdateGauge(int currPoint, int nextPoint, int maxPoint, float duration = 0.0f, float delay = 0f)
	{
		StartCoroutine(IUpdateGauge (currPoint, nextPoint, maxPoint, duration, delay));
	}

	/// <summary>
	/// After the delay, the main gauge shows currPoint/maxPoint without clamping and the preview
	/// shows nextPoint/maxPoint clamped to 1. Example: 100, 160 and 400 give 0.25 and 0.4; duration
	/// is not used.
	/// </summary>
	IEnumerator IUpdateGauge(int currPoint, int nextPoint, int maxPoint, float duration, float delay)
	{
		yield return new WaitForSeconds(delay);

		achieveGaugeSprite.fillAmount = currPoint / (float)maxPoint;
		achieveGauge2Sprite.fillAmount = Mathf.Min(1.0f, nextPoint / (float)maxPoint);

		achieveLabel.text = string.Format("{0}%", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * 100));
		progressiveLabel.text = string.Format("{0} / {1}", currPoint, maxPoint);

		achieveGauge2Sprite.GetComponent<TweenAlpha>().enabled = true;
		achieveGauge2Sprite.GetComponent<TweenAlpha>().ResetToBeginning();
		achieveGauge2Sprite.color = new Color32(243, 255, 39, 255);

		yield return null;
	}

	void SideButtonCheck()
	{
	}

	IEnumerator IRaceZoneChangeApply(RaceZoneInfo deltaRaceZoneInfo)
	{
		// Blocks Update's refresh until the cell's delta animation below has finished.
		refreshAvailable = false;

		// With delta progress, the gauge animates from its current fill to the delta's point total
		// over 0.5 seconds, started without waiting for it to end.
		if(deltaRaceZoneInfo.HasDeltaProgress == true) {
			S_BattleArea area = SSEventRace.GetEventBattleArea(deltaRaceZoneInfo.ZoneId);
			float endProgress = Mathf.Min(1.0f, (float)deltaRaceZoneInfo.CurrentPoint / (float)GameData.Instance.GetRaceZoneClearPoint(area, deltaRaceZoneInfo));

			StartCoroutine(ShowZoneProgressAnimation(achieveGaugeSprite.fillAmount, endProgress, 0.5f));
		}
		else {
			// Without delta progress, the gauge is set at once from the current cell's zone info.
			RaceZoneInfo raceZoneInfo = currentRaceZoneCell.GetRaceZoneInfo();
			S_BattleArea area = SSEventRace.GetEventBattleArea(currentRaceZoneCell.GetRaceZoneInfo().ZoneId);

			int curPoint = raceZoneInfo.CurrentPoint;
			int maxPoint = GameData.Instance.GetRaceZoneClearPoint(area, raceZoneInfo);
			float progress = Mathf.Min(1.0f, currentRaceZoneCell.GetRaceZoneInfo().CurrentPoint / (float)GameData.Instance.GetRaceZoneClearPoint(area, deltaRaceZoneInfo));

			achieveLabel.text = Mathf.FloorToInt( progress * 100 ).ToString() + "%";
			achieveGaugeSprite.fillAmount = progress;
			achieveLabel.text = string.Format("{0}%", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * 100));
			progressiveLabel.text = string.Format("{0} / {1}", curPoint, maxPoint);
		}

		// Waits for the cell's own zone-change animation, then deletes the delta so it is not
		// replayed when the zone is shown again.
		yield return currentRaceZoneCell.StartCoroutine(currentRaceZoneCell.IZoneChangeApply(deltaRaceZoneInfo));
		GameData.Instance.DeleteDeltaRaceZoneInfoList(deltaRaceZoneInfo);

		refreshAvailable = true;
	}

	void SetSelectRaceCell(RaceCell raceCell)
	{
		// A null cell means deselect, which restores the girl window.
		if(raceCell == null) {
			CloseInfoWindow();
		}
		else {
			this.girlWindow.ShowWindow(false);
			this.infoWindow.ShowWindow(true);
			RaceInfo raceInfo = raceCell.GetRaceInfo();
			RaceZoneInfo raceZoneInfo = currentRaceZoneCell.GetRaceZoneInfo();
			this.infoWindow.SetMapInfo(raceZoneInfo.ZoneId, raceInfo);
			achieveGauge2Sprite.GetComponent<TweenAlpha>().enabled = true;
			achieveGauge2Sprite.GetComponent<TweenAlpha>().ResetToBeginning();
			achieveGauge2Sprite.color = new Color32(243, 255, 39, 255);

			int currPoint = raceZoneInfo.CurrentPoint;
			int winPoint = raceInfo.WinPoint;
			S_BattleArea eventZone = SSEventRace.GetEventBattleArea(currentZoneID);
			// Preview fill is the zone points plus the race's win points over the clear point,
			// clamped to 1. Example: 300 + 50 over 400 gives 0.875; 380 + 50 gives 1.
			achieveGauge2Sprite.fillAmount = Mathf.Min(1.0f, (currPoint + winPoint) / (float)GameData.Instance.GetRaceZoneClearPoint(eventZone, raceZoneInfo));
		}
	}

	/// <summary>
	/// Linear search by zone ID; returns null when no built cell matches.
	/// </summary>
	EventRaceZoneCell FindRaceZoneCell(int zoneID)
	{
		foreach(EventRaceZoneCell cell in cellList) {
			if(cell.GetRaceZoneInfo().ZoneId == zoneID) {
				return cell;
			}
		}

		return null;
	}

	/// <summary>
	/// Highest zone ID among unlocked cells, or 0 when none is unlocked.
	/// </summary>
	int FindLastUnlcokRaceZoneID()
	{
		int foundIndex = 0;
		foreach(EventRaceZoneCell cell in cellList) {
			if(!cell.GetRaceZoneInfo().Locked) {
				foundIndex = Mathf.Max(foundIndex, cell.GetRaceZoneInfo().ZoneId);
			}
		}

		return foundIndex;
	}

	/// <summary>
	/// Walks cells in order and stops at the first locked one; returns null when the list is empty
	/// or its first cell is locked.
	/// </summary>
	EventRaceZoneCell FindLastUnlockRaceZoneCell()
	{
		EventRaceZoneCell result = null;
		foreach(EventRaceZoneCell cell in cellList) {
			if(!cell.GetRaceZoneInfo().Locked) {
				result = cell;
			}
			else {
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the first cell holding any race whose unlock girl is unlockGirlID, or null.
	/// </summary>
	EventRaceZoneCell FindUnlockRaceZoneCell(int unlockGirlID)
	{
		foreach (EventRaceZoneCell cell in cellList)
		{
			List<RaceCell> raceCells = cell.GetRaceCellList ();
			foreach (RaceCell raceCell in raceCells)
			{
				RaceInfo raceInfo = raceCell.GetRaceInfo ();
				if (raceInfo.HasUnlockGirlInfo && raceInfo.UnlockGirlInfo.Girlid == unlockGirlID)
				{
					return cell;
				}
			}
		}

		return null;
	}

	bool FindLeftInstantRace(bool jumpToCell)
	{
		// IndexOf gives -1 when the current page is not in the list, which like index 0 leaves
		// nothing to the left.
		int currentZoneIndex = cellList.IndexOf(currentRaceZoneCell);

		if (currentZoneIndex <= 0)
		{
			return false;
		}
		else
		{
			// Nearer zones are searched first, and within a zone the first race with an instant
			// race wins; jumpToCell also centers that zone with animation and clicks the race.
			for (int i = currentZoneIndex - 1; i >= 0; --i)
			{
				List<RaceCell> raceCellList = cellList [i].GetRaceCellList ();
				foreach (RaceCell raceCell in raceCellList)
				{
					RaceInfo raceInfo = raceCell.GetRaceInfo ();
					if (raceInfo.HasInstantRace)
					{
						if (jumpToCell)
						{
							centerOnChild.CenterOn (cellList [i].transform, true);
							raceCell.OnClickCell ();
						}

						return true;
					}
				}
			}

			return false;
		}
	}

	bool FindRightInstantRace(bool jumpToCell)
	{
		// A current page missing from the list gives -1, so the search starts from index 0.
		int currentZoneIndex = cellList.IndexOf(currentRaceZoneCell);

		if (currentZoneIndex >= cellList.Count - 1)
		{
			return false;
		}
		else
		{
			for (int i = currentZoneIndex + 1; i < cellList.Count; ++i)
			{
				List<RaceCell> raceCellList = cellList [i].GetRaceCellList ();
				foreach (RaceCell raceCell in raceCellList)
				{
					RaceInfo raceInfo = raceCell.GetRaceInfo ();
					if (raceInfo.HasInstantRace)
					{
						if (jumpToCell)
						{
							centerOnChild.CenterOn (cellList [i].transform, true);
							raceCell.OnClickCell ();
						}

						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// With a positive duration, waits 1 second, then lerps the fill in real time. Example: 0.25 to
	/// 0.5 over 0.5 seconds is 0.375 at 0.25 seconds, shown with a clear point of 400 as "37%" and
	/// "150 / 400", the points being derived from the fill.
	/// </summary>
	IEnumerator ShowZoneProgressAnimation(float progressBeforeValue, float progressAfterValue, float progressDuration)
	{
		if(progressDuration > 0) {
			yield return new WaitForSeconds(1F);
		}

		float startTime = RealTime.time;
		float progress = 0.0f;
		RaceZoneInfo raceZoneInfo = currentRaceZoneCell.GetRaceZoneInfo();
		S_BattleArea area = SSEventRace.GetEventBattleArea(currentRaceZoneCell.GetRaceZoneInfo().ZoneId);
		int maxPoint = GameData.Instance.GetRaceZoneClearPoint(area, raceZoneInfo);

		if(progressDuration > 0) {
			while(RealTime.time - startTime <= progressDuration) {
				progress = Mathf.Lerp(progressBeforeValue, progressAfterValue, (RealTime.time - startTime) / progressDuration);
				
				achieveLabel.text = ((int)(progress * 100)).ToString() + "%";
				achieveGaugeSprite.fillAmount = progress;
				achieveLabel.text = string.Format("{0}%", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * 100));
				progressiveLabel.text = string.Format("{0} / {1}", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * maxPoint), maxPoint);

				yield return null;
			}
		}

		// Snaps to the end value, which also covers a zero duration that skips both the wait and
		// the loop, and clears the preview gauge.
		progress = progressAfterValue;
		
		achieveLabel.text = ((int)(progress * 100)).ToString() + "%";
		achieveGaugeSprite.fillAmount = progress;

		achieveGauge2Sprite.fillAmount = 0f;
		
		achieveLabel.text = string.Format("{0}%", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * 100));
		progressiveLabel.text = string.Format("{0} / {1}", Mathf.FloorToInt(achieveGaugeSprite.fillAmount * maxPoint), maxPoint);
	}

	IEnumerator IShowLevelupEffect()
	{
		while(GameData.Instance.levelupStack.Count > 0) {
			// The top entry is popped and shown, then Clear empties the stack, so one call shows
			// at most one popup and then waits 5 seconds.
			LevelUpInfo levelUpInfo = GameData.Instance.levelupStack.Pop();
			//show effect here.
			PopupManager.GetInstance().AddLevelUpPopup(levelUpInfo.Level, levelUpInfo.FuelMax, levelUpInfo.Cash);
			GameData.Instance.levelupStack.Clear();

			yield return new WaitForSeconds(5f);
		}
	}
	
	IEnumerator IShowBossClearEffect()
	{
		bool animationFinished = false;
		
		// Both cars must be loaded before the effect starts, since it receives their game objects.
		yield return StartCoroutine( LoadCar() );

		if(bossEffect != null) {
			Destroy(bossEffect);
		}
		
		// The completion callback destroys both cars and releases the touch block; the loop below
		// waits for it.
		EffectManager.Instance.AreaclearEffectStart(playerCar.gameObject, enemyCar.gameObject, delegate {
			Destroy(playerCar);
			Destroy(enemyCar);
			animationFinished = true;
			LoadingDialog.Instance.SetSwallowTouch(false);
		});
		
		while( !animationFinished )
		{
			yield return null;
		}
	}
	
	Color IntToColor(int d)
	{
		// Unpacks 0xRRGGBB into an opaque color. Example: 0x3366FF gives (0.2, 0.4, 1.0, 1).
		return new Color(((d >> 16) & 255) / 255f, ((d >> 8) & 255) / 255f, (d & 255) / 255f, 1.0f);
	}

	IEnumerator LoadCar()
	{
		CarInfo myCurrentCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		UnityEngine.Object playerPrefab = null;
		// Loads the current car's prefab asynchronously and dresses the instance with its color,
		// plate text and decal.
		yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(myCurrentCarInfo.MainPrefabPath(), (_obj, param) => playerPrefab = _obj, false, null, null));
		if(playerPrefab != null) {
			GameObject pc = Instantiate(playerPrefab) as GameObject;
			CarColor cc = pc.GetComponent<CarColor>();
			if(cc != null) {
				cc.SetColor(myCurrentCarInfo);
				cc.SetNumPlateText( GameData.Instance.GetCarPlateName(myCurrentCarInfo) );
				cc.SetDecal(myCurrentCarInfo);
			}
			this.playerCar = pc;
		}

		//보스클리어시 애니메이션에 표시될 적 차량은 해당 컨텐츠에 파견위치한 보스 차량이어야 한다
		CarInfo bossCarInfo = null;
		// If several races hold a boss, the last one in the list supplies the enemy car.
		List<RaceCell> raceCellList = currentRaceZoneCell.GetRaceCellList();
		foreach(RaceCell raceCell in raceCellList) {
			RaceInfo raceInfo = raceCell.GetRaceInfo();
			if(raceInfo.HasBoss) {
				bossCarInfo = raceInfo.OpponentCarInfo;
			}
		}
		
		UnityEngine.Object enemyPrefab = null;
		yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(bossCarInfo.MainPrefabPath(), (_obj, param) => enemyPrefab = _obj, false, null, null));
		if(enemyPrefab != null) {
			GameObject pc = Instantiate(enemyPrefab) as GameObject;
			CarColor cc = pc.GetComponent<CarColor>();
			if(cc != null) {
				cc.SetColor(bossCarInfo);
                // The boss car gets an empty number plate.
                cc.SetNumPlateText(string.Empty);
                cc.SetDecal(bossCarInfo);
            }
			this.enemyCar = pc;
		}
	}

	void OnClickBack()
	{
		TextTutorialManager.GetInstance().ReleaseTutorial();

		UXAudio.OnBack();

		// Releases any touch block so the event race screen is not left swallowing input.
		LoadingDialog.Instance.SetSwallowTouch(false);
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.EVENT_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	public void OnCloseInfoWindow()
	{
		// Clears the selection before closing, so a later expiry of that cell does not close the
		// window again.
		currentRaceCell = null;
		CloseInfoWindow();
		if(currentRaceZoneCell != null) {
			currentRaceZoneCell.UnselectAllCell();
		}
	}

	void OnClickLeft()
	{
		// The animated CenterOn fires onCenter, which runs SetRaceZone for the new page;
		// currentZoneID is updated at once.
		int currentIndex = cellList.IndexOf(currentRaceZoneCell);
		if (currentIndex > 0)
		{
			UXAudio.OnScroll();

			var cell = cellList[currentIndex - 1];
			centerOnChild.CenterOn(cell.transform, true);
			currentZoneID = cell.GetRaceZoneInfo().ZoneId;
		}
	}

	void OnClickRight()
	{
		// The right button is hidden before the bounds check; moving requires the current page to
		// be in the list and not last.
		rightButton.SetActive(false);
		int currentIndex = cellList.IndexOf(currentRaceZoneCell);
		if (currentIndex > -1 && currentIndex < cellList.Count - 1)
		{
			UXAudio.OnScroll();

			var cell = cellList[currentIndex + 1];
			centerOnChild.CenterOn(cell.transform, true);
			currentZoneID = cell.GetRaceZoneInfo().ZoneId;
		}
	}

	void OnClickLeftInstanceRace()
	{
		FindLeftInstantRace (true);
	}

	void OnClickRightInstanceRace()
	{
		FindRightInstantRace (true);
	}

	public void OnClickRaceCell(RaceCell raceCell)
	{
		if(raceCell != null) {
			RaceInfo raceInfo = raceCell.GetRaceInfo();
			// 보상 획득 가능하면 바로 보상 획득 수신
			if(raceInfo.HasBoss == false && raceInfo.HasInstantRace == false && (raceInfo.State & (int)RaceInfo.Types.EnumRaceState.RACE_BATTLED) != 0) {
				// 보상을 받을 수 없는 상황 표시
				if(GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount) {
					// A full garage, with GarageSize not above the car count, blocks the claim;
					// confirming the popup goes to the garage.
					PopupManager.GetInstance().AddCommonPopup(
						null, CommonPopup.ICONTYPE.ALERT,
						GameData.Instance.GetGameText("gametext046"),
						GameData.Instance.GetGameText("popup_0002_btn_ok"),
						GameData.Instance.GetGameText("popup_common_cancel"),
						delegate(bool bRet) {
							if(bRet) {
								MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
							}
						});
				}
				else {
					this.rewardRaceInfoBackup = raceInfo;
					// The reward request carries the zone and race IDs; the loading dialog calls
					// NetworkTimeout if it runs past 10.
					Session.Instance.Send(MsgRaceRewardReq.CreateBuilder().SetZoneId(currentRaceZoneCell.GetRaceZoneInfo().ZoneId).SetRaceId(raceInfo.RaceId).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
	                {
						GameData.Instance.NetworkTimeout();
					});
				}
				
				// The clear sound plays whether the claim was sent or blocked.
				SoundManager.Instance.PlaySfx("se_ui_raceclear");
				return;
			}
		}

		// Any other click, including a null cell, becomes the selection and updates the info
		// window.
		currentRaceCell = raceCell;
		SetSelectRaceCell(currentRaceCell);
	}

	public void OnChangeScrollPage(GameObject pageObject)
	{
		// The centered page's zone cell is applied in a coroutine, since delta animations may run
		// first.
		StartCoroutine(SetRaceZone(pageObject.GetComponent<EventRaceZoneCell>()));
	}

	public void OnBattleStartAns(MsgBattleStartAns msg)
	{
		// ALREADY_TODAY returns without a message, the two event-race results show a 1.5 second
		// notice, and any other result runs the battle start.
		if (msg.Result == (int)EnumResult.ALREADY_TODAY)
		{
			//오늘 한번 했어요.
			return;
		}
		else if (msg.Result == (int)EnumResult.EVENT_RACE_TODAY_END)
		{
			// 오늘치 진행을 모두 마치셨습니다. 내일 도전해 주세요.
			PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_TodayEnd"), 1.5f);
			return;
		}
		else if (msg.Result == (int)EnumResult.EVENT_RACE_NOT_ENOUGH_TICKET)
		{
			PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_NotEnoughTicket"), 1.5f);
			return;
		}
		else
		{
			StartCoroutine(IOnBattleStartAns(msg));
		}
	}

	public void OnBattleResultAns(MsgBattleResultAns msg)
	{
		//로딩씬으로 넘어가면 배틀 이펙트가 mainScene 에 추가되는 현상이 있기 때문에, 여기서 처리한다.
		StartCoroutine(IOnBattleResultAns(msg));
	}

	public IEnumerator IOnBattleResultAns(MsgBattleResultAns msg)
	{
		// The effect is spawned far from view at -1000 on each axis; the screen waits until the
		// object is gone before moving on.
		GameObject effectObject = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/dman_prefab"), new Vector3(-1000.0f, -1000.0f, -1000.0f), Quaternion.identity) as GameObject;
		GameObject upperCam = MainsceneUIManager.GetInstance().GetUpperUICamera();

		// The upper camera is on and touches are swallowed while the effect plays.
		upperCam.SetActive(true);
		LoadingDialog.Instance.SetSwallowTouch(true);

		while (effectObject != null)
			yield return null;

		// The result is stored only after the effect, right before the result sub-scene replaces
		// this one.
		GameData.Instance.battleResult = msg;

		upperCam.SetActive(false);
		LoadingDialog.Instance.SetSwallowTouch(false);

		//fuelPanel 을 내리지 않으면, 레벨업 팝업을 보여줄 때 fuelPanel 이 충돌을 일으킨다,
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

		MainsceneUIManager.GetInstance().ReplaceSubScene(SUB_SCENES.BS_RESULT, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	IEnumerator IOnBattleStartAns(MsgBattleStartAns msg)
	{
		// Each called script runs to completion in order, with the top bar hidden and touches
		// swallowed, before the next starts.
		for(int i = 0; i < msg.CallScriptCount; i++)
		{
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

			CallScript it = msg.GetCallScript(i);
			ScriptManager.Instance.LoadScript(it.Girlid, it.Name, it.FmLevel);
			ScriptManager.Instance.RunScript();
			ScriptManager.Instance.SetSwallowTouch(true);

			while(ScriptManager.Instance.IsProcessing)	{ yield return null; }
		}

		// The battle scene is loaded behind a gauge loading dialog once all scripts are done.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0.0f, delegate { } );
		SceneLoader.Instance.LoadDummyScene("Battle");
	}

	public void OnBattleClearAns(MsgBattleClearAns msg)
	{
		StartCoroutine(IOnBattleClearAns(msg));
	}

	IEnumerator IOnBattleClearAns(MsgBattleClearAns msg)
	{
		for(int i = 0; i < msg.CallScriptCount; i++) {
			CallScript it = msg.GetCallScript(i);

			// Case-insensitive match; a matching script first loads a background change and shows
			// a no-button notice that is closed when the script ends.
			bool isPeevishCond = it.Name.ToLower().Contains("date_peevish_condition");
			if(isPeevishCond) {
				ScriptManager.Instance.LoadScript("CHANGE", null, "RaceBG_UT_01", null, null, null);
			}

			Popup nmpopup = null;
			if(isPeevishCond) {
				nmpopup = PopupManager.GetInstance().AddNoButtonCommonSPopup(NoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert",
				                                                GameData.Instance.GetGameText("peevish_girl_popup_title"), GameData.Instance.GetGameText("peevish_girl_popup_notice"), null,
				                                                new Vector3(250, 60, 0), false);
			}

			ScriptManager.Instance.LoadScript(it.Girlid, it.Name, it.FmLevel);
			ScriptManager.Instance.RunScript();
			ScriptManager.Instance.SetSwallowTouch(true);

			while(ScriptManager.Instance.IsProcessing) { yield return null; }

			if(nmpopup != null) {
				nmpopup.Close(true);
			}

			// The script manager is reset after each script.
			ScriptManager.Instance.Reset();
		}
	}

	public IEnumerator IShowCompleteEffect(RaceCell finishedRaceCell)
	{
		Vector3 startPos = finishedRaceCell.transform.position;
		// The goal is the right end of the filled part of the gauge. Example: fill 0.5, width 600
		// and x scale 0.002 give a point 0.6 units right of the gauge.
		Vector3 goalPos = achieveGaugeSprite.transform.position + new Vector3(achieveGaugeSprite.fillAmount * achieveGaugeSprite.width * achieveGaugeSprite.transform.lossyScale.x, 0f, 0f);

		// Runs RaceIndex - 10 times. Example: RaceIndex 13 flies backgroundSprite 0 to 2; a
		// RaceIndex of 10 or less flies none.
		for (int i = 0; i < finishedRaceCell.GetRaceInfo().RaceIndex - 10; ++i)
		{
			GameObject star = finishedRaceCell.backgroundSprite[i].gameObject;
			GameObject effect = Instantiate(ResourceManager.Instance.Load("Effect/BattleMapFinishEffect", typeof(GameObject)), star.transform.position, Quaternion.identity) as GameObject;
			effect.GetComponent<BattleMapFinishEffect>().SetTarget(star);
			effect.AddComponent<SetRenderQueue>().renderQueue = 4000;

			List<Vector3> path = new List<Vector3>();
			startPos = star.transform.position;
			goalPos = achieveGaugeSprite.transform.position + new Vector3(achieveGaugeSprite.fillAmount * achieveGaugeSprite.width * achieveGaugeSprite.transform.lossyScale.x, 0f, 0f);
			path.Add(startPos);
			float width = UnityEngine.Random.Range(-0.5f, 0.5f);
			// The middle path point is 30% of the way with a random sideways offset of up to 0.5
			// perpendicular to the flight.
			path.Add(startPos + (goalPos - startPos) * 0.3f + Vector3.Cross((goalPos - startPos).normalized, Vector3.forward) * width);
			path.Add(goalPos);

			// Each star flies for 0.5 seconds; on arrival iTween calls OnCompleteFinishEffect with
			// that star, and stars start 0.2 seconds apart.
			iTween.MoveTo(star, iTween.Hash("islocal", false, "movetopath", true, "path", path.ToArray(), "position", goalPos, "time", 0.5f, "easetype", iTween.EaseType.easeInSine
			                            ,"oncomplete", "OnCompleteFinishEffect", "oncompletetarget", gameObject, "oncompleteparams", star));

			yield return new WaitForSeconds(0.2f);
		}

		yield return null;
	}

	void OnCompleteFinishEffect(GameObject finishEffect) {
		// A hit effect is spawned where the star arrived, and the star object itself is destroyed.
		GameObject hitEffect = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/racecell_hit", null), finishEffect.transform.position, Quaternion.identity) as GameObject;
		hitEffect.transform.localScale -= new Vector3(0, 1, 0); // 이펙트 상하길이 조절
		// 타겟에 도착한 후 이펙트는 삭제.
		Destroy(finishEffect);
	}

	void Update()
	{
		// Refreshes flagged by OnBattleMapChange run here once no delta animation holds
		// refreshAvailable false.
		if(refreshAvailable && needToRefresh) {
			RefreshProcess();
		}

		UpdateRaceSectionInfo();
	}

	void LoseBattleCheck()
	{
		// Applies only after a lost battle when the boss race check passes; the reinforce popup
		// shows when no day is stored under LastToday or the stored day of year differs from
		// today's.
		if(GameData.Instance.isLoseBattle == true && GameData.Instance.CheckRaceState((int)RaceInfo.Types.EnumRaceType.RACE_BOSS, (int)RaceInfo.Types.EnumRaceState.RACE_OPEN, RaceInfo.Types.EnumRaceState.RACE_UNLOCK_GIRL) == true) {
			//앱 launch의 last activiation day 찾기 작성한 시간의 년 월 일
			if (PlayerPrefs.HasKey("LastToday"))
			{
				int lastToday_checker = PlayerPrefs.GetInt("LastToday");
				int today_checker = System.DateTime.Now.DayOfYear;
				if (lastToday_checker != today_checker)
					PopupManager.GetInstance().AddReinforcePopup();
			}
			else
			{
				PopupManager.GetInstance().AddReinforcePopup();
			}
		}
	}

	void Start () {
		GUIInit();
	}

	/// <summary>
	/// Builds option lists for three combo boxes: eleven entries from thema0 to thema10, four
	/// battle modes and two lifetimes, each box starting on its first entry.
	/// </summary>
	void GUIInit()
	{
		themaList = new GUIContent[11];
		for (int i = 0; i < 11; i++)
		{
			themaList[i] = new GUIContent("thema" + i);
		}
		modeList = new GUIContent[4];
		modeList[0] = new GUIContent("NormalBattle");
		modeList[1] = new GUIContent("TimeAttack");
		modeList[2] = new GUIContent("NitroRace");
		modeList[3] = new GUIContent("ChaseRace");
		lifeList = new GUIContent[2];
		lifeList[0] = new GUIContent("Once");
		lifeList[1] = new GUIContent("Expire");

		listStyle.normal.textColor = Color.white;
		
		// A 2x2 texture serves as the hover background of the list items.
		var b = new Texture2D(2, 2);
		
		listStyle.hover.background = b;
		listStyle.onHover.background = b;
		listStyle.padding.left = 4;
		listStyle.padding.right = 4;
		listStyle.padding.top = 4;
		listStyle.padding.bottom = 4;

		themaCB = new ComboBox(CommonFunction.MakeGUIRect(150, 440, 160, 30), themaList[0], themaList, "button", "box", listStyle);
		modeCB = new ComboBox(CommonFunction.MakeGUIRect(150, 380, 160, 30), modeList[0], modeList, "button", "box", listStyle);
		lifeCB = new ComboBox(CommonFunction.MakeGUIRect(150, 320, 160, 30), lifeList[0], lifeList, "button", "box", listStyle);
	}

	public void OnMsgEventRaceRewardAns(MsgEventRaceRewardAns msg)
	{
	}

	void UpdateTime()
	{
		// Both calls use the method name, so a restart stops any timer still running and only one
		// remains.
		StopCoroutine ("IUpdateTimer");
		StartCoroutine ("IUpdateTimer");
	}
	
	IEnumerator IUpdateTimer()
	{	
		// The zone info is read once; the remaining time is recomputed each second from the server
		// clock, and the loop ends once it reaches zero.
		RaceZoneInfo raceZoneInfo = currentRaceZoneCell.GetRaceZoneInfo();
		if (SSEventRace.IsExpiredEventRace(raceZoneInfo.ZoneId) == false)
		{
			timerObject.SetActive(true);
			
			string timeMS = GameData.Instance.GetGameText("eventrace_expireday_min");
			string timeHM = GameData.Instance.GetGameText("eventrace_expireday_hour");
			string timeDH = GameData.Instance.GetGameText("eventrace_expireday_day");
			StartCoroutine (IShakeTimer ());
			while (true)
			{
				double remainSec = raceZoneInfo.ExpireTime - Session.Instance.GetServerTime();
				if (remainSec <= 0)
					break;

				// Example: 90061 seconds give 1 day, 1 hour, 1 minute and 1 second, shown in the
				// day-and-hour format.
				int dd = (int)(remainSec / (24 * 60 * 60));
				int hh = (int)((remainSec - dd * 24 * 60 * 60) / (60 * 60));
				int mm = (int)((remainSec - dd * 24 * 60 * 60 - hh * 60 * 60) / 60);
				int ss = (int)(remainSec - dd * 24 * 60 * 60 - hh * 60 * 60 - mm * 60);
				// Under one day left turns on the shaking warning in IShakeTimer.
				bShakeTimer = dd < 1;
				
				if (0 < dd)
					timerLabel.text = string.Format(timeDH, dd.ToString(), hh.ToString());
				else if (0 < hh)
					timerLabel.text = string.Format(timeHM, hh.ToString(), mm.ToString());
				else
					timerLabel.text = string.Format(timeMS, mm.ToString(), ss.ToString());
				
				yield return new WaitForSeconds(1);
			}
		}

		// Reached at once for an already expired zone, or when the countdown ends; hiding the
		// timer also stops the shake.
		timerObject.SetActive(false);
		bEventExpired = true;
		bShakeTimer = false;
	}

	bool bShakeTimer = false;
	IEnumerator IShakeTimer()
	{
		// 타이머 색상 초기
		timerIconSprite.color = Color.white;
		timerLabel.color = Color.white;
		timerBGSprite.color = Color.white;

		// Colors are reset first, then the coroutine idles until less than a day remains.
		while(bShakeTimer == false) { // 남은 시간이 하루 미만이 될 때까지 기다린다.
			yield return null;
		}

		// The resting position is saved so it can be restored when the shake stops.
		Vector3 localPos = timerIconSprite.transform.localPosition;

		Color warningTimerColor = new Color(1f, 0.32156864f, 0.2509804f, 1f);
		timerIconSprite.color = warningTimerColor;
		timerLabel.color = warningTimerColor;
		timerBGSprite.color = warningTimerColor;

		while(bShakeTimer == true) { // 남은 시간이 하루 미만인 동안 아이콘을 흔든다.
			// Jitters up to 2 units in x and 1 in y every 0.05 seconds while the flag stays set.
			timerIconSprite.transform.localPosition = localPos + new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-1f, 1f), 0f);
			yield return new WaitForSeconds(0.05f);
		}

		timerIconSprite.transform.localPosition = localPos;
    }

	public void OnClickBuyTicket()
	{
		PopupManager.GetInstance().AddStorePopup((int)StorePopup.PAGE_TYPE.TICKET);
	}

	public void OnClickRewardView()
	{
		PopupManager.GetInstance().AddEventRaceRewardPopup(SSEventRace.GetEventRaceZoneInfo(currentZoneID), true);
	}

	public void OnClickTicketHelp()
	{
		// Toggles the help window; its close button and Enter both hide it.
		ticketHelpWindowObject.SetActive(!ticketHelpWindowObject.activeSelf);
	}

	public void OnClickTicketHelpWindowClose()
	{
		ticketHelpWindowObject.SetActive(false);
	}

	void UpdateMarkerPosition(S_BattleArea s_battleArea)
	{
		StartCoroutine (IUpdateMarkerPosition (s_battleArea));
	}

	bool bInitMarker = true;
	IEnumerator IUpdateMarkerPosition(S_BattleArea s_battleArea)
	{
		// bInitMarker keeps UpdateRaceSectionInfo from touching the labels while the markers
		// animate.
		bInitMarker = true;
		achieveGaugeSprite.enabled = false;
		achieveGauge2Sprite.enabled = false;
		achieveLabel.enabled = false;
		progressiveLabel.enabled = false;
		sectionInfoLabel.enabled = false;

		RaceZoneInfo raceZoneInfo = SSEventRace.GetEventRaceZoneInfo(currentZoneID);
		int curPoint = raceZoneInfo.CurrentPoint;

		int raceCount = 0;
		// Only normal races count; the first one whose open point is above the zone's points
		// supplies the section text shown during the animation.
		for (int i = 0; i < s_battleArea.RaceCount; ++i)
		{
			S_Race race = s_battleArea.GetRace(i);

			// 포인트 획득처인 일반 레이스만 센다.
			if (race.RaceType != (int)RaceInfo.Types.EnumRaceType.RACE_NORMAL)
				continue;

			if (curPoint < race.OpenPoint)
			{
				// 가장 최신 단계 마커 아이콘을 흔들 때 하단 텍스트도 표시시킨다.
				sectionInfoLabel.text = GetSectionInfoString(race.RaceIndex);
				sectionInfoLabel.enabled = true;
				break;
			}

			raceCount++;
		}

		for (int i = 0; i < markerList.Length; ++i)
		{
			markerList[i].SetActive(false);
		}

		// Markers stay hidden for 1.5 seconds before they appear one by one.
		yield return new WaitForSeconds(1.5f);

		int clearPoint = GameData.Instance.GetRaceZoneClearPoint(s_battleArea, currentRaceZoneCell.GetRaceZoneInfo());
		float width = achieveGaugeSprite.width;
		Vector3 localPos = markerList[0].transform.localPosition;

		// The first normal race gets no marker; the k-th after it uses markerList[k], keeping y
		// and z of marker 0.
		for (int i = 0, raceCount2 = 0; i < s_battleArea.RaceCount; ++i)
		{
			S_Race race = s_battleArea.GetRace(i);

			// 포인트 획득처인 일반 레이스만 센다.
			if (race.RaceType != (int)RaceInfo.Types.EnumRaceType.RACE_NORMAL)
				continue;

			if (raceCount2 > 0)
			{
				markerList[raceCount2].SetActive(true);

				// Example: an open point of 100 with a clear point of 400 and a gauge width of 800
				// puts the marker at x 200.
				localPos.x = (race.OpenPoint / (float)clearPoint) * width;

				markerList[raceCount2].transform.localPosition = localPos;
				
				foreach(UITweener tweener in markerList[raceCount2].GetComponentsInChildren<UITweener>())
				{
					TweenPosition tweenPos = tweener as TweenPosition;
					if (tweenPos != null)
					{
						Vector3 from = tweenPos.from;
						Vector3 to = tweenPos.to;
						
						// The tween's x is pinned to the marker's new x, so the tween does not
						// pull it back along the gauge.
						from.x = markerList[raceCount2].transform.localPosition.x;
						to.x = from.x;
						
						tweenPos.from = from;
						tweenPos.to = to;
					}
					tweener.Play ();
					tweener.ResetToBeginning();	

				}
				
				yield return new WaitForSeconds(0.07f);
			}

			raceCount2 += 1;
		}

		// After a 1 second pause the gauges reappear and grow from empty to their stored fills.
		yield return new WaitForSeconds(1.0f);

		achieveGaugeSprite.enabled = true;
		achieveGauge2Sprite.enabled = true;
		achieveLabel.enabled = true;
		progressiveLabel.enabled = true;
		sectionInfoLabel.enabled = false;

		float gauge1 = achieveGaugeSprite.fillAmount;
		float gauge2 = achieveGauge2Sprite.fillAmount;
		float curTime = 0.0f;
		float endTime = 0.2f;
		// SmoothStep over 0.2 seconds using the smoothed frame time; the values are set exactly
		// after the loop.
		while (curTime < endTime)
		{
			achieveGaugeSprite.fillAmount = Mathf.SmoothStep(0.0f, gauge1, curTime / endTime);
			achieveGauge2Sprite.fillAmount = Mathf.SmoothStep(0.0f, gauge2, curTime / endTime);

			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		
		achieveGaugeSprite.fillAmount = gauge1;
		achieveGauge2Sprite.fillAmount = gauge2;

		bInitMarker = false;
	}

	void OnClickSelectCar()
	{
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	public void UpdateRaceSectionInfo() {
		// Called every frame from Update; it does nothing while the markers are animating.
		if (bInitMarker == true) {
			return;
		}

		var hoveredObj = UICamera.hoveredObject;
		// While touching an object with a UISprite, its section info is shown; otherwise the
		// normal progress label returns.
		if (UICamera.touchCount > 0 && hoveredObj != null) {
			UISprite info = UICamera.hoveredObject.GetComponent<UISprite>();
			if(info != null) {
				ShowRaceSectionInfo(UICamera.hoveredObject);
				return;
			}
		}

		HideRaceSectionInfo();
	}

	public static string ColorPrefixTag(Color color)
	{
		// Builds a color tag from rounded channels. Example: Color(1, 0.5, 0) gives 255, 128, 0
		// and "[FF8000]".
		string r = Mathf.RoundToInt(color.r * 255).ToString("X2");
		string g = Mathf.RoundToInt(color.g * 255).ToString("X2");
		string b = Mathf.RoundToInt(color.b * 255).ToString("X2");
		
		return "[" + r + g + b + "]";
	}

	string GetSectionInfoString(int index)
	{
		string levelString = string.Empty;
		string colorString = string.Empty;

		// Indexes 0 to 4 pick a difficulty text and color; any other index leaves both empty.
		switch (index)
		{
		case 0:
			levelString = GameData.Instance.GetGameText("EVENT_RACE_Level_VeryEasy");
			colorString = ColorPrefixTag(new Color32(255, 255, 255, 255));
			break;
		case 1:
			levelString = GameData.Instance.GetGameText("EVENT_RACE_Level_Easy");
			colorString = ColorPrefixTag(new Color32(172, 221, 255, 255));
			break;
		case 2:
			levelString = GameData.Instance.GetGameText("EVENT_RACE_Level_Normal");
			colorString = ColorPrefixTag(new Color32(182, 255, 172, 255));
			break;
		case 3:
			levelString = GameData.Instance.GetGameText("EVENT_RACE_Level_Hard");
			colorString = ColorPrefixTag(new Color32(255, 110, 68, 255));
			break;
		case 4:
			levelString = GameData.Instance.GetGameText("EVENT_RACE_Level_VeryHard");
			colorString = ColorPrefixTag(new Color32(225, 49, 82, 255));
			break;
		default:
			break;
		}

		// Looks up the race whose RaceIndex equals index in the current area and formats its open
		// and win points with the color and level; the closing tag "[-]" ends the colored part.
		// Returns empty when no race matches.
		S_BattleArea battleArea = SSEventRace.GetEventBattleArea(currentZoneID);
		if (battleArea != null)
		{
			S_Race race = null;
			for (int i = 0; i < battleArea.RaceCount; ++i)
			{
				S_Race pickedRace = battleArea.GetRace(i);
				if (pickedRace.RaceIndex == index)
				{
					race = pickedRace;
					break;
				}
			}

			if (race != null)
				return string.Format(GameData.Instance.GetGameText("EVENT_RACE_SectionInfo"), race.OpenPoint.ToString(), colorString, levelString, race.WinPoint.ToString(), "[-]");
		}

		return string.Empty;
	}
	
	public void ShowRaceSectionInfo(GameObject obj)
	{
		// Markers are named marker1 upward; marker i shows the race whose RaceIndex is i, swapping
		// the progress label for the section label.
		for (int i = 1; i < markerList.Length; ++i)
		{
            if (obj.name.Equals("marker" + i))
            {
				progressiveLabel.enabled = false;
				sectionInfoLabel.enabled = true;
				if(sectionBGLabel) {
					sectionBGLabel.enabled = true;
				}

				sectionInfoLabel.text = GetSectionInfoString(i);

				break;
			}
		}
	}

	public void HideRaceSectionInfo()
	{
		// Restores the progress label and hides the section label and its background.
		progressiveLabel.enabled = true;
		sectionInfoLabel.enabled = false;
		if(sectionBGLabel) {
			sectionBGLabel.enabled = false;
		}
	}
}
