/*
 * Builds reward-presentation data and counts mailbox contents. Handles a four-finger debug toggle
 * and an IMGUI option window, and applies device settings to Unity quality, frame rate and screen
 * resolution. Keeps race, zone, dating and W-race state inside the user message, which is never
 * edited in place: each update takes user.ToBuilder(), changes the copy and reassigns user.
 * Tutorial helpers swap the user's cars or items for fixed sets, holding the originals in
 * backupCars and backupItems until the matching Pop call restores them. It also resolves display
 * names by id range, steps through stored true/false sequences whose position persists in
 * PlayerPrefs, and loads race background prefabs by theme.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class GameData : MetaData {
	
    // <summary>
    // テスト用引数付きのガチャ演出
    // </summary>
    // <param name="onComplete">演出が終了したときに呼ばれる</param>
	public void EffectReward(System.Collections.Generic.IList<ItemInfo> itemList, IList<CarInfo> carList, System.Action<bool> onComplete) {
		// cardata is reassigned for each car, so it holds whichever car came last; a null or empty
		// carList leaves it null when passed to the effect.
		StoreResultCellData cardata = null;
        if(carList != null){
		    foreach(var car in carList){
			    cardata = new StoreResultCellData(car);
		    }
        }
        // dataS is sized to itemList.Count, and count advances even for null items, so a null item
        // leaves a null slot in its own position rather than shifting later items: [A, null, B]
        // gives [cellA, null, cellB]. itemList itself must not be null.
        StoreResultCellData[] dataS = new StoreResultCellData[itemList.Count];
        int count = 0;
		foreach(ItemInfo item in itemList){
		    if(item != null){
			    dataS[count] = new StoreResultCellData(item);
            }
            count++;
        }

		EffectManager.Instance.GachaEffectStart(cardata, dataS, onComplete);
    }	
	
    /// <summary>
    /// Builds item cells the same way as the overload above but sends them to RewardPopup along
    /// with id and bShare; the car cell passed there is always null.
    /// </summary>
    public void EffectReward(System.Collections.Generic.IList<ItemInfo> itemList, IList<CarInfo> carList, System.Action<bool> onComplete, int id, bool bShare = false) {
        StoreResultCellData cardata = null;
        StoreResultCellData[] dataS = new StoreResultCellData[itemList.Count];
        int count = 0;
        foreach (ItemInfo item in itemList) {
            if (item != null) {
                dataS[count] = new StoreResultCellData(item);
            }
            count++;
        }
        EffectManager.Instance.RewardPopup(cardata, dataS, id, bShare);
    }

    public void NewEffectReward(RewardInfo reward, System.Action<bool> onComplete, bool isResultPopupSkip, bool isContainer, int containerGrade) {
        // Every car in the reward gets a cell, kept in reward order.
        StoreResultCellData[] carData = new StoreResultCellData[reward.CarInfoCount];
        for (int i = 0; i < reward.CarInfoCount; i++) {
            carData[i] = new StoreResultCellData(reward.GetCarInfo(i));
        }

        // The first pass counts the items to show so itemData can be sized exactly. An item is
        // dropped when GetParts finds no part for its type, it has DeltaNum set and that delta is
        // zero. For example, [part, non-part with delta 0, non-part with delta 3] gives itemCount
        // 2.
        int itemCount = 0;
        for (int i = 0; i < reward.ItemInfoCount; i++) {
            var iteminfo = reward.GetItemInfo(i);
            var parts = GetParts (iteminfo.Itemtype);
            if (null == parts && reward.GetItemInfo (i).HasDeltaNum && 0 == reward.GetItemInfo (i).DeltaNum) {
                continue;
            }
            itemCount++;
        }

        StoreResultCellData[] itemData = new StoreResultCellData[itemCount];
        int count = 0;
        int iitemCount = 0;
        // The second pass applies the same skip rule and fills itemData in order. The iitemCount
        // guard stops the loop once every counted slot is filled, which keeps the index inside the
        // array. A null item still takes a slot and leaves it null.
        for (; count < reward.ItemInfoCount; ++count) {
            if (iitemCount >= itemCount) {
                break;
            }
            var item = reward.GetItemInfo(count);
            if (item != null && null == GetParts(item.Itemtype) && item.HasDeltaNum && 0 == item.DeltaNum) {
                continue;
            }
            if (item != null) {
                itemData[iitemCount] = new StoreResultCellData(item);
            }
            iitemCount++;
        }

        EffectManager.Instance.NewGachaEffectStart(carData, itemData, onComplete, isResultPopupSkip, isContainer, containerGrade);
    }

    
    /// <summary>
    /// Counts mail entries whose Itemtype is below 20000, the band GetName resolves through
    /// GetCarType.
    /// </summary>
    public int GetMailBoxCarCount()
    {
        int count = 0;

        foreach(var MailInfo in user.MailBox.MailList)
        {
            if(MailInfo.Itemtype < 20000) count++;
        }

        return count;
    }

    /// <summary>
    /// Counts mail entries with Itemtype from 20000 up to but not including 40000. GetName splits
    /// this range into GetGirlInfo ids (below 30000) and GetParts ids.
    /// </summary>
    public int GetMailBoxPartsCount()
    {
        int count = 0;

        foreach(var MailInfo in user.MailBox.MailList)
        {
            if(MailInfo.Itemtype >= 20000 && MailInfo.Itemtype < 40000) 
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts mail entries from 20000 upward that would each take a separate slot. Entries whose
    /// item info is missing or has no StackNum count one each. Stackable types are first tallied
    /// per type and then count once only if the held StackNum plus the mailed count goes over 99.
    /// </summary>
    public int GetMailBoxItemCount()
    {
        int MaxCount = 0;

        Dictionary<int, int> ItemTypeList = new Dictionary<int, int>();

        foreach(var MailInfo in user.MailBox.MailList)
        {
            if(MailInfo.Itemtype >= 20000)
            {
                // GetItemInfoByType decides stackability here: the held item's HasStackNum, not
                // the mail entry, selects the branch.
                var item = GetItemInfoByType(MailInfo.Itemtype);
                // スタック数アイテム。
                if(null != item && item.HasStackNum)
                {
                    if (ItemTypeList.ContainsKey(MailInfo.Itemtype) == false) 
                    {
                        ItemTypeList.Add(MailInfo.Itemtype, 1);
                    }else
                    {
                        ItemTypeList[MailInfo.Itemtype]++;
                    }

                }else
                {
                    MaxCount++;
                }
            }
        }


        // With no stackable entries, the per-entry tally is already the result.
        if(ItemTypeList.IsNullOrEmpty()) return MaxCount;

        foreach(var Itemdata in ItemTypeList)
        {
            var item = GetItemInfoByType(Itemdata.Key);

            // Example: held StackNum 97 plus 3 mails of that type is 100, which is over 99 and
            // adds 1. With 2 mails the total is 99, which is not over the cap and adds nothing. A
            // type adds at most one however far it exceeds the cap.
            if(item.StackNum + Itemdata.Value > 99)
            {
                MaxCount++;
            }

        }

        return MaxCount;
    }

    /// <summary>
    /// Unity calls Update once per frame, so the debug gesture is sampled every frame.
    /// </summary>
    void Update() {
        DebugModeCheck();
    }

    #region Debug
    /// <summary>
    /// A frame with exactly four moving touches arms fourTouchMoved. The first later frame with
    /// fewer than four moving touches disarms it and flips bDebug, so one gesture toggles once. The
    /// check is skipped only when deviceSetting explicitly carries FourFingerCheat set to false; a
    /// null deviceSetting or an unset flag leaves it active.
    /// </summary>
    private void DebugModeCheck() {
        if (deviceSetting != null && deviceSetting.HasFourFingerCheat && deviceSetting.FourFingerCheat == false)
            return;
        int touchCnt = 0;
        for (int i = 0, cnt = Input.touches.Length; i < cnt; i++) {
            if (Input.touches[i].phase == TouchPhase.Moved)
                touchCnt++;
        }

        if (touchCnt == 4)
            fourTouchMoved = true;

        if (fourTouchMoved && touchCnt < 4) {
            fourTouchMoved = false;
            bDebug = !bDebug;
        }
    }

    /// <summary>
    /// Rows are buttonHeight tall and separated by buttonOffset: row k sits at y = buttonOffset +
    /// (buttonOffset + buttonHeight) * k. Rows 0 to 7 hold the title, option selector, value, value
    /// arrows, full, three-quarter and half resolution, and the occlusion-culling toggle.
    /// </summary>
    void DrawOptionWindow(int windowID) {
        int i;
        i = OptionManager.omIndex;
        string title = OptionManager.optionNames[i];

        GUI.Box(new Rect(buttonOffset, buttonOffset, buttonWidth * 2 + buttonOffset, buttonHeight), title);

        // Both arrows keep omIndex within 0..omMaxCount-1 by wrapping: left from 0 goes to
        // omMaxCount-1, and right from the last index goes back to 0.
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight), buttonWidth, buttonHeight), "<")) {
            OptionManager.omIndex--;
            if (OptionManager.omIndex < 0) {
                OptionManager.omIndex = OptionManager.omMaxCount - 1;
            }
        }
        if (GUI.Button(new Rect(buttonOffset + (buttonOffset + buttonWidth), buttonOffset + (buttonOffset + buttonHeight), buttonWidth, buttonHeight), ">")) {
            OptionManager.omIndex++;
            if (OptionManager.omMaxCount <= OptionManager.omIndex) {
                OptionManager.omIndex = 0;
            }
        }

        GUI.Box(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 2, buttonWidth * 2 + buttonOffset, buttonHeight),
            "Value: " + OptionManager.GetOptionValue(0));

        // The value arrows call GetOptionValue with -1 or 1 and then OptionChanged. The label
        // above shows the result of calling GetOptionValue with 0.
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 3, buttonWidth, buttonHeight), "<")) {
            OptionManager.GetOptionValue(-1);
            OptionManager.OptionChanged();
        }
        if (GUI.Button(new Rect(buttonOffset + (buttonOffset + buttonWidth), buttonOffset + (buttonOffset + buttonHeight) * 3, buttonWidth, buttonHeight), ">")) {
            OptionManager.GetOptionValue(1);
            OptionManager.OptionChanged();
        }
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 4, buttonWidth * 2 + buttonOffset, buttonHeight), "FullResolution")) {
            SetResolution(RESOLUTION_MODE.FULL);
        }
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 6, buttonWidth * 2 + buttonOffset, buttonHeight), "HalfResolution")) {
            SetResolution(RESOLUTION_MODE.HALF);
        }
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 5, buttonWidth * 2 + buttonOffset, buttonHeight), "3QuarterResolution")) {
            SetResolution(RESOLUTION_MODE.QUARTER);
        }
        // GUI.color tints the toggle green when culling is on and red when off. It is restored
        // afterwards so later GUI calls draw in the previous color.
        Color c = GUI.color;
        GUI.color = GameInfo.UseOcclusionCulling ? Color.green : Color.red;
        if (GUI.Button(new Rect(buttonOffset, buttonOffset + (buttonOffset + buttonHeight) * 7, buttonWidth * 2 + buttonOffset, buttonHeight), GameInfo.UseOcclusionCulling ? "Occlusion Culling ON" : "Occlusion Culling OFF")) {
            GameInfo.UseOcclusionCulling = !GameInfo.UseOcclusionCulling;
        }
        GUI.color = c;
    }
    #endregion

    #region DeviceSetting
    /// <summary>
    /// AntiAliasing is doubled before being written: a setting of 2 gives
    /// QualitySettings.antiAliasing 4. With no deviceSetting the current value is left alone.
    /// </summary>
    public void SetAntialiasing() {
        if (deviceSetting != null)
            QualitySettings.antiAliasing = deviceSetting.AntiAliasing*2;
    }

    /// <summary>
    /// The choice is kept only as the PlayerPrefs key "RGBM": it is stored as 1 when enabled and
    /// deleted otherwise.
    /// </summary>
    public void SetRGBM() {
        bool rgbm = false;
        rgbm = deviceSetting.RGBM;
        if (rgbm)
            PlayerPrefs.SetInt("RGBM", 1);
        else
            PlayerPrefs.DeleteKey("RGBM");
    }

    public void SetMotionBlur() {
        BattleManager.UseMotionBlur = deviceSetting.EnableMotionBlur;
        MotionBlurRenderer.BlurRate = deviceSetting.MotionBlurRate;
        BattleManager.UseMotionBlur = false;

    }

    /// <summary>
    /// MaxFPS becomes Application.targetFrameRate; with no deviceSetting the current target is
    /// kept.
    /// </summary>
    public void SetTargetFrameRate() {
        if (deviceSetting != null)
            Application.targetFrameRate = deviceSetting.MaxFPS;
    }

    /// <summary>
    /// Maps deviceSetting.Resolution values 1, 2 and 3 to full, half and three-quarter mode. Any
    /// other value keeps the current resolution.
    /// </summary>
    public void SetResolution() {

        switch (deviceSetting.Resolution) {
            case 1:
                SetResolution(RESOLUTION_MODE.FULL);
                break;
            case 2:
                SetResolution(RESOLUTION_MODE.HALF);
                break;
            case 3:
                SetResolution(RESOLUTION_MODE.QUARTER);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Calls Screen.SetResolution only when the requested mode differs from the cached
    /// resolutionMode, so repeated requests don't reapply the size. Sizes are scaled from
    /// GameInfo.screenData, truncated to int and always set full-screen. For a 1920x1080 base, HALF
    /// gives 960x540 and QUARTER gives 1440x810.
    /// </summary>
    private void SetResolution(RESOLUTION_MODE mode) {
        switch (mode) {
            case RESOLUTION_MODE.FULL:
                if (resolutionMode != RESOLUTION_MODE.FULL) {
                    Screen.SetResolution(GameInfo.screenData.width, GameInfo.screenData.height, true);
                    resolutionMode = RESOLUTION_MODE.FULL;
                }
                break;
            case RESOLUTION_MODE.HALF:
                if (resolutionMode != RESOLUTION_MODE.HALF) {
                    Screen.SetResolution((int)(GameInfo.screenData.width * 0.5f), (int)(GameInfo.screenData.height * 0.5f), true);
                    resolutionMode = RESOLUTION_MODE.HALF;
                }
                break;
            case RESOLUTION_MODE.QUARTER:
                if (resolutionMode != RESOLUTION_MODE.QUARTER) {
                    Screen.SetResolution((int)(GameInfo.screenData.width * 0.75f), (int)(GameInfo.screenData.height * 0.75f), true);
                    resolutionMode = RESOLUTION_MODE.QUARTER;
                }
                break;
        }
    }
    #endregion


    #region MsgData管理用関数
    #region route_select用(デルタ値をアプリで残す用)
    /// <summary>
    /// Folds incoming zone deltas into deltaRaceZoneInfoList, keyed by ZoneId. A zone not yet held
    /// is appended as is. A held zone is replaced by the old message merged with the new one, where
    /// fields set in the new message override and repeated fields are appended. The merged entry
    /// moves to the end of the list, and duplicate ZoneIds within one batch merge into each other
    /// in order.
    /// </summary>
    public void AddDeltaRaceZoneInfoList(IList<RaceZoneInfo> addDeltaRaceZoneInfoList) {
        foreach(var newData in addDeltaRaceZoneInfoList) {
            RaceZoneInfo matchData = null;
            foreach(var oldData in deltaRaceZoneInfoList) {
                //プリミティブなゾーンID同士で比較する
                if(oldData.ZoneId == newData.ZoneId) {
                    matchData = oldData;
                    break;
                }
            }
            //何も一致なし
            if(matchData == null) {
                deltaRaceZoneInfoList.Add(newData);
            }
            //同じZoneIDが存在した場合はマージする
            else {
                deltaRaceZoneInfoList.Remove(matchData);
                var newMessage = matchData.ToBuilder().MergeFrom(newData).Build();
                deltaRaceZoneInfoList.Add(newMessage);
            }
        }
    }
	
	public void ClearDeltaRaceZoneInfoList() {
		if(null != deltaRaceZoneInfoList) {
			deltaRaceZoneInfoList.Clear();
		}
	}
	
	/// <summary>
	/// Removes the first entry that List.Remove treats as equal to the argument; nothing changes if
	/// none matches.
	/// </summary>
	public void DeleteDeltaRaceZoneInfoList(RaceZoneInfo raceZoneInfoToDelete) {
		if(null != deltaRaceZoneInfoList) {
			deltaRaceZoneInfoList.Remove(raceZoneInfoToDelete);
		}
	}
	
	/// <summary>
	/// Returns the first entry with the given ZoneId, or null when none matches or the list is
	/// null.
	/// </summary>
	public RaceZoneInfo GetDeltaRaceZoneInfo(int zoneID) {
		if(null != deltaRaceZoneInfoList) {
			foreach(var zoneInfo in deltaRaceZoneInfoList) {
				if(zoneInfo.ZoneId == zoneID) {
					return zoneInfo;
				}
			}
		}
		
		return null;
	}
    #endregion
    #region デートステートの適用用
    /// <summary>
    /// Replaces the date zone on a rebuilt copy of user.
    /// </summary>
    public void ApplyDateZone(DatingZoneInfo dateZone) {
        var newMsgUserData = user.ToBuilder();
        newMsgUserData.SetDateZone(dateZone);
        user = newMsgUserData.Build();
    }
    #endregion
    #region RaceState(レースごとの情報)の適用用
    /// <summary>
    /// Finds a race by ZoneId and then RaceId and reports its zone and race positions; both outputs
    /// are -1 when nothing matches. Every zone with the matching ZoneId is searched, so a race is
    /// found even if an earlier zone shares the id without holding it.
    /// </summary>
    public bool GetRaceIndex(RaceInfo race, out int zIdx, out int rIdx) {
        var raceZones = user.RaceZones;
        for(int i = 0; i < raceZones.RaceZoneCount; i++) {
            var raceZone = raceZones.GetRaceZone(i);
            if(raceZone.ZoneId == race.ZoneId) {
                for(int j = 0; j < raceZone.RaceCount; j++) {
                    var raceData = raceZone.GetRace(j);
                    if(raceData.RaceId == race.RaceId) {
                        zIdx = i;
                        rIdx = j;
                        return true;
                    }
                }
            }
        }
        zIdx = -1;
        rIdx = -1;
        return false;
    }

    /// <summary>
    /// Merges race into the race held at the found position. When the race is not found, user is
    /// still rebuilt with its zones unchanged.
    /// </summary>
    public void ApplyRaceState(RaceInfo race) {
        var raceZonesBuilder = user.RaceZones.ToBuilder();
        int zIdx, rIdx;
        if(GetRaceIndex(race, out zIdx, out rIdx)) {
            MergeRace(raceZonesBuilder, zIdx, rIdx, race);
        }
        user = user.ToBuilder().SetRaceZones(raceZonesBuilder.Build()).Build();
    }
    #endregion
    #region ゾーンレース情報の適用
    /// <summary>
    /// A zone unknown to the user is added whole, with all its lists. For a known zone the steps
    /// run in a fixed order. DelRace removals come first. NewRace and Race entries are then added
    /// or overwritten by RaceId, and ChangeRace entries are merged only into races already present.
    /// Last, the zone's remaining fields are merged. user is reassigned once, after every zone is
    /// processed.
    /// </summary>
    public void ApplyRaceZone(IList<RaceZoneInfo> raceZones) {
        var raceZonesBuilder = user.RaceZones.ToBuilder();

        foreach(var zone in raceZones) {
            int zIdx = GetZoneIndex(raceZonesBuilder, zone.ZoneId);

            if(zIdx < 0)
                raceZonesBuilder.AddRaceZone(zone);
            else {

                if(zone.DelRaceCount > 0) {
                    //ゾーンの削除レースリストで捜査
                    for(int delRaceIdx = 0; delRaceIdx < zone.DelRaceCount; delRaceIdx++) {
                        // The zone is re-read on each pass because DeleteRace shifts later races
                        // down, so each index must come from the current list. A RaceId that is
                        // not present is skipped.
                        var raceZone = raceZonesBuilder.GetRaceZone(zIdx);
                        int rIdx = GetRaceIndex(raceZone, zone.GetDelRace(delRaceIdx).RaceId);

                        if(rIdx < 0)
                            continue;

                        DeleteRace(raceZonesBuilder, zIdx, rIdx);
                    }
                }

                if(zone.NewRaceCount > 0) {
                    // Lookups here use the zone as read before the loop; AddRace and SetRace
                    // change the builder, not this copy.
                    var raceZone = raceZonesBuilder.GetRaceZone(zIdx);
                    //ゾーンの新規レースリスト捜査
                    for(int newRaceIdx = 0; newRaceIdx < zone.NewRaceCount; newRaceIdx++) {
                        int rIdx = GetRaceIndex(raceZone, zone.GetNewRace(newRaceIdx).RaceId);
                        if(rIdx < 0)
                            AddRace(raceZonesBuilder, zIdx, zone.GetNewRace(newRaceIdx));
                        else
                            SetRace(raceZonesBuilder, zIdx, rIdx, zone.GetNewRace(newRaceIdx));
                    }
                }
                if(zone.ChangeRaceCount > 0) {
                    var raceZone = raceZonesBuilder.GetRaceZone(zIdx);
                    //ゾーンの変更レースリスト捜査
                    for(int changeRaceIdx = 0; changeRaceIdx < zone.ChangeRaceCount; changeRaceIdx++) {
                        int rIdx = GetRaceIndex(raceZone, zone.GetChangeRace(changeRaceIdx).RaceId);
                        if(rIdx >= 0)
                            MergeRace(raceZonesBuilder, zIdx, rIdx, zone.GetChangeRace(changeRaceIdx));
                    }
                }
                // Race entries behave like NewRace: added when the RaceId is missing and replaced
                // when present.
                if(zone.RaceCount > 0) {
                    var raceZone = raceZonesBuilder.GetRaceZone(zIdx);
                    //ゾーンのレースリスト捜査
                    for(int raceIdx = 0; raceIdx < zone.RaceCount; raceIdx++) {
                        int rIdx = GetRaceIndex(raceZone, zone.GetRace(raceIdx).RaceId);
                        //レースリストにない
                        if(rIdx < 0)
                            AddRace(raceZonesBuilder, zIdx, zone.GetRace(raceIdx));
                        else
                            SetRace(raceZonesBuilder, zIdx, rIdx, zone.GetRace(raceIdx));
                    }
                }

                //変更点をマージして削除する
                var pureZone = RaceZoneInfo.CreateBuilder(zone).ClearDelRace().ClearNewRace().ClearRace()
                    .ClearIsNew().ClearDeltaProgress().ClearBossCleared().Build();
                // The DelRace, NewRace and Race lists and the IsNew, DeltaProgress and BossCleared
                // fields are cleared from a copy of the update before merging. MergeZone therefore
                // carries over only the zone's other fields, since those lists were applied above.
                MergeZone(raceZonesBuilder, zIdx, pureZone);
            }
        }
        user = user.ToBuilder().SetRaceZones(raceZonesBuilder.Build()).Build();
    }

    #endregion
    #region お嬢様との出会いステータス更新用
    /// <summary>
    /// Replaces WraceSet on a rebuilt copy of user.
    /// </summary>
    public void ApplyWRaceSet(WRaceSet wraceSet) {
        var builder = user.ToBuilder();
        builder.SetWraceSet(wraceSet);
        user = builder.Build();
    }
    /// <summary>
    /// Scans linearly, matching WRaceId against the enum's int value. Returns null when user is
    /// null, has no WraceSet or holds no match. The three lookups below follow the same pattern
    /// over MyWRaceRec, WraceResult and MyWRaceResult.
    /// </summary>
    public WRace GetWRace(WRace.Types.EnumWRaceType wRaceType) {
        if(user != null && user.HasWraceSet) {
            int size = user.WraceSet.WRaceCount;
            for(int i = 0; i < size; ++i) {
                WRace wRace = user.WraceSet.GetWRace(i);
                if(wRace.WRaceId == (int)wRaceType)
                    return wRace;
            }
        }
        return null;
    }
    public MyWRank GetMyWRank(WRace.Types.EnumWRaceType wRaceType) {
        if(user != null && user.HasMyWRaceRec) {
            int size = user.MyWRaceRec.MyRankCount;
            for(int i = 0; i < size; ++i) {
                MyWRank myRank = user.MyWRaceRec.GetMyRank(i);
                if(myRank.WRaceId == (int)wRaceType)
                    return myRank;
            }
        }
        return null;
    }
    public WRace GetResultWRace(WRace.Types.EnumWRaceType wRaceType) {
        if(user != null && user.HasWraceResult) {
            int size = user.WraceResult.WRaceCount;
            for(int i = 0; i < size; ++i) {
                WRace wRace = user.WraceResult.GetWRace(i);
                if(wRace.WRaceId == (int)wRaceType)
                    return wRace;
            }
        }
        return null;
    }
    public MyWRank GetResultMyWRank(WRace.Types.EnumWRaceType wRaceType) {
        if(user != null && user.HasMyWRaceResult) {
            int size = user.MyWRaceResult.MyRankCount;
            for(int i = 0; i < size; ++i) {
                MyWRank myRank = user.MyWRaceResult.GetMyRank(i);
                if(myRank.WRaceId == (int)wRaceType)
                    return myRank;
            }
        }
        return null;
    }


    /// <summary>
    /// Counts rounds that have a recorded time. Ids below 4 have a single record under their own
    /// id, giving 0 or 1. Larger ids read WRaceData.Cnt rounds stored under id * 10 + round + 1.
    /// For id 5 with Cnt 3 the ids checked are 51, 52 and 53, and the result is how many of those
    /// have HasTimeRecord.
    /// </summary>
    public int GetWRaceRoundInfo(WRace.Types.EnumWRaceType wRaceID) {
        var WRaceData = GetWRace(wRaceID);
        // ラウンド数取得
        int currentRoundCount = 0;
        if((int)wRaceID < 4) {

            var myWRank = GetMyWRank(wRaceID);

            if(myWRank != null && myWRank.HasTimeRecord)
                currentRoundCount++;

        }else {
            for(int Round = 0; Round < WRaceData.Cnt; ++Round) {
                int id = (int)wRaceID * 10 + Round + 1;

                var myWRank = GetMyWRank((WRace.Types.EnumWRaceType)id);
                if(myWRank != null && myWRank.HasTimeRecord) {
                    ++currentRoundCount;
                }
            }
        }
        return currentRoundCount;
    }
    #endregion
    #endregion
    
    #region  名前のアクセス
    /// <summary>
    /// Resolves a display name by id range: below 20000 through GetCarType and GetCarName, below
    /// 30000 GetGirlInfo, below 40000 GetParts, 60000 to 69999 GetItemType, and 70000 to 79999
    /// GetStoreItem. All but cars go through GetContentText. Ids from 40000 to 59999 and from 80000
    /// up get a fixed placeholder without any lookup, and a failed lookup returns a placeholder
    /// naming its category. Negative ids fall into the car band.
    /// </summary>
    public static string GetName(int id) {
        
        if(id < 20000) {
            var car = Instance.GetCarType(id);
            if(car == null) return "unknown car";
            
            return Instance.GetCarName(car.Name);
        }
        if(id < 30000) {
            var girl = Instance.GetGirlInfo(id);
            if(girl == null) return "unknown girl";
            
            return Instance.GetContentText(girl.Name);
        }
        if(id < 40000) {
            var parts = Instance.GetParts(id);
            if(parts == null) return "unknown part";
            
            return Instance.GetContentText(parts.Name);
        }
        if(id < 60000) {
            return "unkonwn item";
        }
        if(id < 70000) {
            var itemType = Instance.GetItemType(id);
            if(itemType == null) return "unknown item";
            
            return Instance.GetContentText(itemType.Name);
        }
        if(id < 80000) {
            var storeItem = Instance.GetStoreItem(id);
            if(storeItem == null) return "unknown storeItem";
            
            return Instance.GetContentText(storeItem.Name);
        }
        return "unkonwn item";
    }
    
    #endregion
    
    #region 表示用文字列取得

    /// <summary>
    /// Appends a space and the "car_postfix_N" text when ExpansionLevel is above zero; level 2
    /// appends the text for "car_postfix_2". When a label is given, unique cars get a white-to-gold
    /// gradient with a 2-pixel brown outline, and others a plain 1-pixel black outline. The label
    /// text is set even when carInfo or its type is missing, in which case both the label and the
    /// return value are empty.
    /// </summary>
    public string GetCarNameWithPostfix(CarInfo carInfo, UILabel carNameLabelToChangeColor = null) {
        var carName = string.Empty;

        if(carInfo != null) {
            var carData = GetCarType(carInfo.Cartype);
            if(carData != null) {
                carName = GetCarName(carData.Name);
                //車種の色を変更するオプション対応ver
                if(carInfo.HasExpansionLevel && carInfo.ExpansionLevel > 0) {
                    var postFixState = GetContentText("car_postfix_" + carInfo.ExpansionLevel);
                    carName = carName + " " + postFixState;
                }
                if(carNameLabelToChangeColor != null)
                {
                    if(carData.UniqueCar) {
                        carNameLabelToChangeColor.applyGradient = true;
                        carNameLabelToChangeColor.gradientBottom = Color.white;
                        carNameLabelToChangeColor.gradientTop = new Color(255 / 255f, 210 / 255f, 0, 255 / 255f);
                        carNameLabelToChangeColor.effectStyle = UILabel.Effect.Outline;
                        carNameLabelToChangeColor.effectColor = new Color(150 / 255f, 86 / 255f, 0, 255 / 255f);
                        carNameLabelToChangeColor.effectDistance = new Vector2(2, 2);
                    } else {
                        carNameLabelToChangeColor.applyGradient = false;
                        carNameLabelToChangeColor.effectStyle = UILabel.Effect.Outline;
                        carNameLabelToChangeColor.effectColor = Color.black;
                        carNameLabelToChangeColor.effectDistance = new Vector2(1, 1);
                    }
                }
            }
        }
        if(carNameLabelToChangeColor != null) carNameLabelToChangeColor.text = carName;
        return carName;
    }

    /// <summary>
    /// Falls back in order: the car's PlateName, then altName, then the user's Charname. The
    /// default altName of "" selects Charname, while a null altName is not string.Empty and is
    /// returned as null.
    /// </summary>
    public string GetCarPlateName(CarInfo carInfo, string altName = "") {
        if(carInfo != null && carInfo.HasPlateName)
            return carInfo.PlateName;

        if(altName != string.Empty)
            return altName;

        return user.UserInfo.Charname;
    }

    /// <summary>
    /// Uses the plate name if set, otherwise the display name with postfix and no label styling.
    /// Returns an empty string when the car type is absent or GetCarType finds nothing.
    /// </summary>
    public string GetOtherCarPlateName(CarInfo carInfo) {
        if(carInfo.HasPlateName)
            return carInfo.PlateName;
        if(carInfo.HasCartype) {
            var carData = GetCarType(carInfo.Cartype);
            if(carData != null) {
                return GetCarNameWithPostfix(carInfo);
            }
        }
        return string.Empty;
    }
    #endregion

    #region Battle Result チュートリアル

    /// <summary>
    /// Does nothing while a backup is already held, so a second push cannot overwrite the saved
    /// cars. Keeps the current car and adds a second car with id 0 of the same type, carrying that
    /// type's default Attributes. backupCars is shared with PushCombinePartsTutorialCarSetting, so
    /// PopTutorialCarSetting undoes either push.
    /// </summary>
    public void PushTutorialCarSetting() {

        if(backupCars == null) {
            // Backup
            var userBuilder = user.ToBuilder();
            backupCars = userBuilder.Cars;

            // Make init data
            var currentCar = GetCarInfo(user.UserInfo.Currentcar);
            S_Car type = GetCarType(currentCar.Cartype);

            var carInfoBuilder = CarInfo.CreateBuilder().SetCarid(0).SetCartype(currentCar.Cartype).SetAttributes(type.Attributes);
            userBuilder.SetCars(Cars.CreateBuilder().AddCarInfo(currentCar).AddCarInfo(carInfoBuilder.Build()).Build());

            user = userBuilder.Build();
        }
    }

    /// <summary>
    /// Before restoring, the current car's entry in the backup is replaced with its live tutorial
    /// state. Changes made to that car during the tutorial therefore persist, while the
    /// tutorial-only cars are dropped. Clearing backupCars allows the next push.
    /// </summary>
    public void PopTutorialCarSetting() {
        if(backupCars != null) {
            // 車種のデフォルト属性に戻ったら困るんでオリジナルデータはいかす
            for(int i = 0; i < backupCars.CarInfoCount; i++) {
                if(backupCars.GetCarInfo(i).Carid == user.UserInfo.Currentcar) {
                    backupCars = backupCars.ToBuilder().SetCarInfo(i, GetCarInfo(user.UserInfo.Currentcar).ToBuilder()).Build();
                    break;
                }
            }

            var userBuilder = user.ToBuilder();
            userBuilder.SetCars(backupCars);
            user = userBuilder.Build();
            backupCars = null;
        }
    }
    #endregion

    //勝ち勝ちランダムコントローラー
    #region a List<bool> holds the path or true / false values of a txt
	private void InitCrazySerial(){
		//serial data path
        crazySerial_b2 = new List<bool>();
        crazySerial = new List<bool>();

        // Each character of the two text assets becomes one entry, true only for '1', so line
        // breaks or other characters also produce false entries. Both lists are rebuilt from
        // scratch on every call.
        TextAsset b2SerialText = Resources.Load ("GameData/CrazySerial_B2") as TextAsset;
		TextAsset serialText = Resources.Load ("GameData/CrazySerial") as TextAsset;

		for(int i = 0; i < b2SerialText.text.Length; i++) {
            crazySerial_b2.Add(b2SerialText.text[i] == '1');
        }
		for(int i = 0; i < serialText.text.Length; i++) {
            crazySerial.Add(serialText.text[i] == '1');
        }
    }
    #endregion

    #region this function holds an PlayerPref int(currentIndex) & sums +1 so the Next time can evaluate a new true or false
    /// <summary>
    /// Returns the next value of a stored sequence whose position is kept in PlayerPrefs across
    /// sessions. On the first call (step 0) it starts at a random position in the B2 list and sets
    /// step to 1. While the stored step is below 3 the B2 list is read, otherwise the main list,
    /// and both share one index key. The index advances before reading and wraps to 0: with 10
    /// entries and a stored index of 9, entry 0 is returned.
    /// </summary>
    public bool IsEasyCrazyBattle() {
        if(crazySerial == null)
            InitCrazySerial();

        bool isFirst = PlayerPrefs.GetInt("CrazySerial_Step", 0) == 0;
        if(isFirst) {
            int randomIndex = UnityEngine.Random.Range(0, crazySerial_b2.Count);
            PlayerPrefs.SetInt("CrazySerial_Index", randomIndex);
            PlayerPrefs.SetInt("CrazySerial_Step", 1);
        }
        bool isTutorial = PlayerPrefs.GetInt("CrazySerial_Step", 0) < 3;
        List<bool> currentSerial = isTutorial ? crazySerial_b2 : crazySerial;

        int curIdx = PlayerPrefs.GetInt("CrazySerial_Index", 0);
        curIdx++;
        if(curIdx >= currentSerial.Count) {
            curIdx = 0;
        }
        PlayerPrefs.SetInt("CrazySerial_Index", curIdx);

        return currentSerial[curIdx];
    }
    #endregion


    #region backup userdata for tutorial part11
    const int backupTutorialSettingCarPart = 10102;
    /// <summary>
    /// Saves the cars once into backupCars, skipping the swap if a backup already exists. Replaces
    /// them with one car that keeps the current car id but takes type backupTutorialSettingCarPart,
    /// that type's default attributes and a SlotNum of 1.
    /// </summary>
    public void PushCombinePartsTutorialCarSetting() {
        if(backupCars == null) {
            var userBuilder = user.ToBuilder();
            backupCars = userBuilder.Cars;
            S_Car type = GetCarType(backupTutorialSettingCarPart);

            userBuilder.SetCars(Cars.CreateBuilder()
                .AddCarInfo(
                    CarInfo.CreateBuilder().SetCarid(user.UserInfo.Currentcar)
                        .SetCartype(type.Id).SetAttributes(GameData.Instance.GetCarType(type.Id).Attributes).SetSlotNum(1)
                        .Build()
                ).Build());

            user = userBuilder.Build();
        }
    }
    #endregion


    #region backup userdata for tutorial part 12
    /// <summary>
    /// Saves the items once into backupItems. Replaces them with four level-1 items with ids 1 to 4
    /// at positions 1 to 4: two of type 32101 and two of type 32001, all given the attributes of
    /// part 32101.
    /// </summary>
    public void PushTutorialItemSetting1() {
        if(backupItems == null) {
            var userBuilder = user.ToBuilder();
            backupItems = userBuilder.Items;
            S_Part data = GetParts(32101);
            userBuilder.SetItems(Items.CreateBuilder()
                                                .AddItemInfo(ItemInfo.CreateBuilder().SetItemid(1).SetItemtype(32101).SetPos(1).SetItemLevel(1).SetAttributes(data.Attributes).Build())
                                                .AddItemInfo(ItemInfo.CreateBuilder().SetItemid(2).SetItemtype(32101).SetPos(2).SetItemLevel(1).SetAttributes(data.Attributes).Build())
                                                .AddItemInfo(ItemInfo.CreateBuilder().SetItemid(3).SetItemtype(32001).SetPos(3).SetItemLevel(1).SetAttributes(data.Attributes).Build())
                                                .AddItemInfo(ItemInfo.CreateBuilder().SetItemid(4).SetItemtype(32001).SetPos(4).SetItemLevel(1).SetAttributes(data.Attributes).Build()));

            user = userBuilder.Build();
        }
    }

    /// <summary>
    /// Acts only while backupItems holds a backup, replacing the item list with one level-2 item of
    /// type 32101 under the given itemid and returning it. Otherwise it returns null and leaves the
    /// items unchanged. backupItems is kept so PopTutorialItemSetting can still restore.
    /// </summary>
    public ItemInfo PushTutorialItemSetting2(long itemid) {
        if(backupItems != null) {
            var userBuilder = user.ToBuilder();
            S_Part data = GetParts(32101);
            ItemInfo item = ItemInfo.CreateBuilder().SetItemid(itemid).SetItemtype(32101).SetPos(1).SetItemLevel(2).SetItemExp(211).SetAttributes(data.Attributes).Build();
            userBuilder.SetItems(Items.CreateBuilder()
                                                .AddItemInfo(item));

            user = userBuilder.Build();
            return item;
        }
        return null;
    }

    /// <summary>
    /// Restores the saved items and clears backupItems; without a held backup nothing changes.
    /// </summary>
    public void PopTutorialItemSetting() {
        if(backupItems != null) {

            var userBuilder = user.ToBuilder();
            userBuilder.SetItems(backupItems);
            user = userBuilder.Build();
            backupItems = null;
        }
    }
    #endregion

    #region RaceBG
    /// <summary>
    /// A coroutine that must be started on this component, since it waits through StartCoroutine.
    /// It loads the theme's prefab from Prefabs/Background/RaceBG/, instantiates it once the load
    /// finishes and passes the new object to callback. An unmapped theme gives an empty name, so
    /// the path ends at the folder.
    /// </summary>
    public IEnumerator IGetRaceBGObject(int thema, System.Action<GameObject> callback) {
        GameObject bgGameObject = null;


        string resourceString = GetRaceBGString(thema);
        UnityEngine.Object bgPrefab = null;

        // bgPrefab stays null if the load gives nothing, and the callback then receives null.
        yield return StartCoroutine(ResourceManager.Instance.ILoadAsync("Prefabs/Background/RaceBG/" + resourceString, (loaded, param) => { bgPrefab = loaded; }));

        if(bgPrefab != null) {
            bgGameObject = ResourceManager.Instantiate(bgPrefab) as GameObject;
        }

        if(callback != null) callback(bgGameObject);
    }

    /// <summary>
    /// Maps theme values to background prefab names, with some themes sharing one prefab. Values
    /// not listed return string.Empty.
    /// </summary>
    public string GetRaceBGString(int thema) {
        string resourceString = string.Empty;

        switch(thema) {
            case (int)Thema.CA_01:
                resourceString = "RaceBG_CA_01";
                break;
            case (int)Thema.CA_02:
                resourceString = "RaceBG_CA_02";
                break;
            case (int)Thema.CA_03:
                resourceString = "RaceBG_CA_03";
                break;
            case (int)Thema.UT_01:
                resourceString = "RaceBG_UT_01";
                break;
            case (int)Thema.UT_02:
                resourceString = "RaceBG_UT_02";
                break;
            case (int)Thema.UT_03:
                resourceString = "RaceBG_UT_03";
                break;
            case (int)Thema.SV_01:
                resourceString = "RaceBG_SV_01";
                break;
            case (int)Thema.SV_02:
                resourceString = "RaceBG_SV_02";
                break;
            case (int)Thema.SV_03:
                resourceString = "RaceBG_SV_03";
                break;
            case (int)Thema.CI_01:
                resourceString = "RaceBG_CI_01";
                break;
            case (int)Thema.HW_02:
                resourceString = "RaceBG_HW_02";
                break;
            case (int)Thema.HW_01:
                resourceString = "RaceBG_HW_01";
                break;
            case (int)Thema.HW_03:
                resourceString = "RaceBG_HW_03";
                break;
            case (int)Thema.HW_04:
                resourceString = "RaceBG_HW_04";
                break;
            case (int)Thema.CA_04:
                resourceString = "RaceBG_HW_04";
                break;
            case (int)Thema.CA_05:
                resourceString = "RaceBG_HW_04";
                break;
            case (int)Thema.CA_06:
                resourceString = "RaceBG_CA_04";
                break;
        }
        return resourceString;
    }
    #endregion
}
