/*
 * Holds the client's shared game state as a singleton MonoBehaviour: the server's user data
 * message plus lookup tables and flags that screens read and write. Awake sets the static
 * instance, loads data, subscribes to user-data change events and sizes the device memory limit,
 * and OnDestroy undoes the subscription. Query methods scan the girl, car and race-zone lists
 * inside user for familiarity, unlock and clear state. The Apply methods take server messages and
 * merge them into user by rebuilding it through builders, then raise GameEvent notifications.
 * ApplyUpdateData fans one update out to most of the other Apply methods in a fixed order.
 */
using System;
using System.Collections.Generic;
using Toast.LogNCrash;
using UnityEngine;

public partial class GameData : MetaData
{
    private static GameData _instance;
    /// <summary>
    /// Created lazily on first read, so callers always get the same listener without any setup
    /// call.
    /// </summary>
    public NotifyListener notifyListener
    {
        get
        {
            if (_notifyListener == null)
            {
                _notifyListener = new NotifyListener();
            }
            return _notifyListener;
        }
    }

    private NotifyListener _notifyListener;

	public bool bDebug = false;
	public bool bShowScreenLog = false;
	public bool scriptDebug = false;
	public bool optionDebug = false;
	public bool networkDebug = false;
	
	public bool logDebug = false;
	public bool serverDebug = false;
	public string debugString = "";
	
	public bool ignoreBackButton = false;
	
	// gameEvent
	public bool mainGreetingOn= true;
	public bool isDuringDate = false;

	// login
	private HSPCallback.HSPUiCallback hspUiCallback;
	private HSPCallback.CallbackAfterLoginPauseListener afterLoginListenePause = new HSPCallback.CallbackAfterLoginPauseListener();
	public bool isfirstAttend = true;

	// AreaSelect
	public int selectedAreaID = -1;
	    
	// com~Select
	public int selectedPartnerID = -1;

	// PartsSelect
	public int carIDInPartsSubScene = -1;

	// CardMenu
    public int currentSelectedGirlInGirlMap = -1;

	public ScriptSet eventInMainSubsceneScriptSet;

	// optionMenu
	public DeviceSettingInfo deviceSetting;

	public int customizeCarID = -1;
	public int dateGirlID = -1;
	public int fittingRoomGirlID = -1;
	public int unlockGirlIDToChangeFirstPageInBattleMap = -1;
	public int lastPlayedRaceZoneID = -1;
	public MsgDateProposeReq dateProposeReq;

	public TutorialType tutorialType = TutorialType.Tutorial_None;
	public EnumCompletion tutorialStep = EnumCompletion.Complete_Modify;
	public int tutorialState;

	public bool isLogin = false;

	// scriptName
	public string type = string.Empty;

	public int dateGirlIDAfterUnlockBattle = -1;
	public MsgFriendListAns friendList;

	// match
	public MsgBattleMatchAns matchAns;
	public MsgBattleMatchResult matchResult;

	// buy item - continuous transaction handling
	public MsgBuyProductAns backupBuyProductAns;

    [System.NonSerialized]
    public PreDeviceSettingInfo preDeviceSetting;

	[HideInInspector]
	public bool ignoreCustomDirectionalLighting = false;

	public bool isLowDevice = false;
	/// <summary>
	/// Overwritten in Awake from the "androidDeviceLimitMem" constant, so this initial value only
	/// holds before Awake runs.
	/// </summary>
	public int deviceLimitMemory = 2048;
	public bool isLoseBattle = false;

	public bool isInitializeAnalytics = false;

	public HSPServiceProperties serviceProperties = null;

	public bool IsUseWGet { get; private set; }

	//MAT setting
	private string MAT_ADVERTISER_ID;
	private string MAT_CONVERSION_KEY;
	private string MAT_PACKAGE_NAME;

	public NewBadge newBadge;

	private int carGachaIndex;
	private RewardInfo carGachaReward;
	public double matchEndTime;
	public float notifiedTime;
	public int notifyReqChecker;

	public bool IsLowMemoryDevice { get; private set; }

    public bool IsFirstNoticePopup = true;
    private int FirstNoticePopupCount = 0;

    public bool firstLogin = true;
	public bool bSuitableTrack = true;
	public bool bUseBackupSpot = false;

	public List<SpotSaleInfo> spotSaleInfo = new List<SpotSaleInfo>();

	public bool timeSyncReceived = false;
	public bool userDataReceived = false;

    public bool bLoginChecker = false;

	/// <summary>
	/// Static, so it is shared by every GameData and readable before Awake runs.
	/// </summary>
	static public double ClientVersion = 0.140929d;
	/// <summary>
	/// The order matters: _instance is set before PreLoad and before the event subscription, so
	/// code reached from them can already use GameData.Instance.
	/// </summary>
	protected void Awake()
	{
		version = VersionInfo.CreateBuilder().SetMajor(1).SetMinor(0).SetRevision(44).Build();

		_instance = this;

		PreLoad();

		GameEvent.Instance.onUserdataChange	+= OnUserdataChange;

		MakeGiftKey();

		MAT_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
		MAT_CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";
		print ("Awake called: " + MAT_ADVERTISER_ID);
		MAT_PACKAGE_NAME = "com.example.driftgirls";

		// Falls back to 1024 when the constant is absent; the device counts as low memory when its
		// reported memory size in megabytes is at or below the limit, e.g. a limit of 1024 on a
		// 1024 MB device gives true, while a 3072 MB device gives false.
		deviceLimitMemory = (int)GetVConstNumber("androidDeviceLimitMem", 1024);
		IsLowMemoryDevice = (deviceLimitMemory >= SystemInfo.systemMemorySize);
	}

	/// <summary>
	/// Removes the handler that Awake added, so the GameEvent singleton keeps no reference to a
	/// destroyed object.
	/// </summary>
	void OnDestroy()
	{
		LogNCrash.Destroy();
		GameEvent.Instance.onUserdataChange	-= OnUserdataChange;
	}


	/// <summary>
	/// Set only in Awake, so it is null until the scene's GameData has woken up.
	/// </summary>
	public static GameData Instance { get { return _instance; } }
	public void RemoveAfterLoginListener()
	{
		HSPCore.GetInstance().RemoveAfterLoginListener( afterLoginListenePause );
	}

	public void DisableNavUI()
	{
	}

	/// <summary>
	/// Completion is a bit mask; this is true when any bit of the given step is set.
	/// </summary>
	public bool IsTutorialType(EnumCompletion type)
	{
		if ((user.UserInfo.Completion & (int)type) != 0)
			return true;
		return false;
	}

	/// <summary>
	/// True as soon as one girl sits at exactly this familiarity level and her date cooldown has
	/// run out (cooldown time at or before server time).
	/// </summary>
	public bool IsFamiliarityLevel(int level)
	{
		foreach ( MyGirlInfo one in user.MyGirls.MyGirlInfoList )
		{
			int familiarLevel = GetFamiliarityLevel(one.Girlid, one.Familiarity);
			double leftTime = one.DateCoolTime - Session.Instance.GetServerTime();
			if ( familiarLevel == level && leftTime <= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 at once whenever the "IsChangeGirlPopup" preference exists; otherwise it counts
	/// girls at or above the given level.
	/// </summary>
	public int GetFamiliarityCount(int familiarity)
	{
		if( PlayerPrefs.HasKey("IsChangeGirlPopup") )
			return 0;

		int count = 0;
		foreach ( MyGirlInfo one in user.MyGirls.MyGirlInfoList )
		{
			int familiarLevel = GetFamiliarityLevel(one.Girlid, one.Familiarity);
			if ( familiarLevel >= familiarity)
			{
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Looks only at girls with at least Dance familiarity who are not the current passenger,
	/// scores each one's passenger bonus on the current car, and keeps the highest score. On a tie
	/// the earlier girl in the list wins, and the result is 0 when no girl scores above 0.
	/// </summary>
	public int GetSecondGirl()
	{
		int girlID = 0;
		int bestPerformance = 0;
		foreach ( MyGirlInfo one in user.MyGirls.MyGirlInfoList )
		{
			if ( GetFamiliarityLevel(one.Girlid, one.Familiarity) >= (int)GirlFamiliarityLevel.Dance &&
				one.Girlid != user.UserInfo.PassengerGirl )
			{
				CarAttributes bonus = Instance.GetPassengerBonus(one.Girlid, user.UserInfo.Currentcar);
				if (bestPerformance < CommonFunction.CalculatePerformance(bonus))
				{
					bestPerformance = CommonFunction.CalculatePerformance(bonus);
					girlID = one.Girlid;
				}
			}
		}

		return girlID;
	}

	private static VersionInfo version;

	public static VersionInfo GetVersion()
	{
		return version;
	}
	/// <summary>
	/// Joins major, minor and revision with dots, which is "1.0.44" for the version built in Awake;
	/// it relies on Awake having set version.
	/// </summary>
	public static string GetVersionString()
	{
		string result = version.Major.ToString() + "." + version.Minor.ToString() 
			+ "." + version.Revision.ToString();
		return result;
	}


	public int GetHasGirlCount()
	{
		return user.MyGirls.MyGirlInfoCount;
	}

	public bool IsHaveCarGrade(int grade)
	{
		foreach ( CarInfo one in user.Cars.CarInfoList )
		{
			int recvGrade = CommonFunction.GetCarGrade(one);
			if ( grade == recvGrade)
				return true;
		}

		return false;
	}


	/// <summary>
	/// Returns the first girl in list order who either holds item 1_1 and is not the first girl, or
	/// holds item 2_1; returns 0 when none matches.
	/// </summary>
	public int GetChangeDressGirlId()
	{
		foreach ( MyGirlInfo one in user.MyGirls.MyGirlInfoList )
		{
			if ((one.ItemFlag & (int)GirlMemberFlag.HASE_ITEM_1_1) != 0 &&
				one.Girlid != user.UserInfo.FirstGirl)
			{
				return one.Girlid;
			}
			if ((one.ItemFlag & (int)GirlMemberFlag.HASE_ITEM_2_1) != 0)
			{
				return one.Girlid;
			}
		}

		return 0;
	}

	/// <summary>
	/// Walks the zones in list order and stops at the first locked one, so maxZoneInfo is the last
	/// unlocked zone before it; this expects the first zone to be unlocked. raceID is the highest
	/// index among cleared non-boss races there, or 0 when none is cleared.
	/// </summary>
	public void GetCurrentRaceInfo(out int zoneID, out int raceID)
	{
		RaceZoneInfo maxZoneInfo = null;
		foreach ( RaceZoneInfo one in Instance.user.RaceZones.RaceZoneList )
		{
			if (one.Locked)
			{
                break;
			}
		    maxZoneInfo = one;
		}

	    zoneID = maxZoneInfo.ZoneId;
		raceID = 0;
		foreach ( RaceInfo one in maxZoneInfo.RaceList )
		{
			if ( !one.HasBoss && one.HasClearRec && one.RaceIndex > raceID)
				raceID = one.RaceIndex;
		}
		return ;
	}

	/// <summary>
	/// Counts zones whose id is below the Epilogue map id, regardless of lock state.
	/// </summary>
	public int GetEpisodeRaceCount()
	{
		int count = 0;
		foreach ( RaceZoneInfo one in Instance.user.RaceZones.RaceZoneList )
		{
			if (one.ZoneId < (int)CommonIds.BattleMap.Epilogue)
				count ++;
		}

		return count;
	}

	/// <summary>
	/// Returns the race's raw state bit mask; a missing zone or race reports NotPlayed rather than
	/// failing.
	/// </summary>
	public Int32 GetRaceState(Int32 zone, Int32 raceIndex)
	{
		RaceZoneInfo zoneInfo = null;
		foreach ( RaceZoneInfo z in Instance.user.RaceZones.RaceZoneList )
		{
			if ( z.ZoneId == zone )
			{
				zoneInfo = z;
				break;
			}
		}
		if ( zoneInfo == null )
			return (int)RaceInfo.Types.EnumRaceState.NotPlayed;
		foreach ( RaceInfo race in zoneInfo.RaceList )
		{
			if ( race.RaceIndex == raceIndex )
				return race.State;
		}

		return (int)RaceInfo.Types.EnumRaceState.NotPlayed;
	}

	// 해당 레이스를 플레이한 적이 있는지.
	public bool GetRaceIsPlayed(int zoneID, int raceIndex)
	{
		// The literal is cast to the enum and used as a mask, so CheckRaceState reports true when
		// the stored state shares any bit with it.
		Int32 EnumRaceState_PLAY = 20;
		return CheckRaceState(zoneID, raceIndex, (RaceInfo.Types.EnumRaceState)(EnumRaceState_PLAY));
	}

	/// <summary>
	/// A bitwise test: any shared bit between the state and type gives true, and not every bit of
	/// type has to be set.
	/// </summary>
	public bool CheckRaceState(Int32 zoneID, Int32 raceIndex, RaceInfo.Types.EnumRaceState type)
	{
		if ( (GetRaceState(zoneID, raceIndex) & (Int32)type) == 0 )
			return false;
		return true;
	}

	public bool CheckBossRaceState(Int32 zoneID, RaceInfo.Types.EnumRaceState type)
	{
		if ( (GetRaceState(zoneID, (Int32)BattleMap.RaceIndex.Boss) & (Int32)type) == 0 )
			return false;
		return true;
	}

	/// <summary>
	/// Returns the clear record flag, or -1 when the zone or the race index is not found.
	/// </summary>
	public Int32 GetRaceClearRec(Int32 zone, Int32 raceIndex)
	{
		RaceZoneInfo zoneInfo = null;
		foreach ( RaceZoneInfo z in Instance.user.RaceZones.RaceZoneList )
		{
			if ( z.ZoneId == zone )
			{
				zoneInfo = z;
				break;
			}
		}
		if ( zoneInfo == null )
			return -1;
		foreach ( RaceInfo race in zoneInfo.RaceList )
		{
			if ( race.RaceIndex == raceIndex )
				return race.ClearRec.Flag;
		}

		return -1;
	}

	/// <summary>
	/// Walks the races by position, skipping Norace entries that have no clear flag, and accepts a
	/// match only in Normal race mode, so races in other modes return -1 even when their index
	/// matches.
	/// </summary>
	public Int32 GetRaceClearRecExceptTA(Int32 zone, Int32 raceIndex)
	{
		RaceZoneInfo zoneInfo = null;
		foreach ( RaceZoneInfo z in Instance.user.RaceZones.RaceZoneList )
		{
			if ( z.ZoneId == zone )
			{
				zoneInfo = z;
				break;
			}
		}
		if ( zoneInfo == null )
			return -1;
		for ( int i = 0; i < zoneInfo.RaceCount; ++i )
		{
			RaceInfo race = zoneInfo.GetRace(i);
			if ( race != null && race.RaceLifeType == (int)RaceInfo.Types.EnumRaceLifeType.Norace &&
				race.ClearRec.Flag == 0 )
				continue;

			if ( race.RaceMode == (int)RaceInfo.Types.EnumRaceMode.Normal &&
				race.RaceIndex == raceIndex )
				return race.ClearRec.Flag;
		}

		return -1;
	}

	/// <summary>
	/// Unlocked means the race's unlock girl has a graph node in the Marry state; a missing zone,
	/// race or node gives false.
	/// </summary>
	public bool CheckRaceUnlock(Int32 zone, Int32 raceIndex)
	{
		RaceZoneInfo zoneInfo = null;
		foreach ( RaceZoneInfo z in Instance.user.RaceZones.RaceZoneList )
		{
			if ( z.ZoneId == zone )
			{
				zoneInfo = z;
				break;
			}
		}
		if ( zoneInfo == null )
			return false;
		foreach ( RaceInfo race in zoneInfo.RaceList )
		{
			if ( race.RaceIndex == raceIndex )
			{
				Int32 girlid = race.UnlockGirlInfo.Girlid;

				GNode node = GetGirlGNode(girlid);
				if ( node != null )
				{
					if ((GNode.Types.EnumGNodeState)node.State != GNode.Types.EnumGNodeState.Marry)
						return false;
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// The cost is one cash per whole ten minutes left, truncated: 1800 s left gives 1800/60/10 =
	/// 3, and 599 s gives 0.998, which becomes 0.
	/// </summary>
	public Cost CalculateDateCoolTimeCost(MyGirlInfo gInfo)
	{
		float leftTime = (float)(gInfo.DateCoolTime - Session.Instance.GetServerTime());
		float timeBy10Min = leftTime/60f/10f;
		long cashCost = (long)(timeBy10Min * 1f);
		Cost cost = Cost.CreateBuilder().SetCash(cashCost).Build();

		return cost;
	}

	/// <summary>
	/// Same ten-minute pricing as the date cooldown cost, but it uses the race cooldown.
	/// </summary>
	public Cost CalculateRaceCoolTimeCost(MyGirlInfo gInfo)
	{
		float leftTime = (float)(gInfo.RaceCoolTime - Session.Instance.GetServerTime());
		float timeBy10Min = leftTime/60f/10f;
		long cashCost = (long)(timeBy10Min * 1f);
		Cost cost = Cost.CreateBuilder().SetCash(cashCost).Build();
		return cost;
	}

	/// <summary>
	/// Pushes onto a stack, so the most recent level-up is popped first.
	/// </summary>
	public void CheckLevelupInfo(UserInfo uinfo)
	{
		if(uinfo.HasLevelUp)
		{
			levelupStack.Push(uinfo.LevelUp);
		}
	}

	/// <summary>
	/// Both checks read the old user.UserInfo, so they must run before the merge; afterwards the
	/// old level and old completion bits are gone.
	/// </summary>
	public void ApplyUserInfo(UserInfo uinfo)
	{
		if ( user.UserInfo.Charlevel < uinfo.Charlevel )
		{
			TraceLevelUp(uinfo.Charlevel);
		}

		UserInfo.Builder userBuilder = user.UserInfo.ToBuilder();
		// The tutorial-complete event fires only on the update where the intro-battle bit goes
		// from clear to set, so it is not sent again later.
		if ( (userBuilder.Completion & (int)UserComplete.CompleteIntroBattle) == 0 &&
			(uinfo.Completion & (int)UserComplete.CompleteIntroBattle) != 0 )
		{ // 튜토리얼 완료
			MATSDK.MATEvent action = new MATSDK.MATEvent("tutorialcomplete");
			MATSDK.MATBinding.MeasureEvent(action);
		}
		// MergeFrom overwrites only the fields set in uinfo and keeps the rest of the stored user
		// info.
		userBuilder.MergeFrom(uinfo);
		user = user.ToBuilder().SetUserInfo(userBuilder.Build()).Build();

		// A zero main girl is not written, so the stored preference keeps the last nonzero choice.
		if ( user.UserInfo.MainGirl != 0 )
			PlayerPrefs.SetInt("MainGirl", user.UserInfo.MainGirl);
	}

	/// <summary>
	/// User info goes first and raises onUserdataChange right away; girl data from the plain list
	/// and from the graph patch both go through SetMyGirlInfo, and onGirldataChange then fires once
	/// if either had entries.
	/// </summary>
	public void ApplyUpdateData(UpdateData msg)
	{
		if ( msg.HasUserInfo )
		{
			ApplyUserInfo(msg.UserInfo);
			GameEvent.Instance.onUserdataChange();
		}
		for ( int i = 0; i < msg.MyGirlInfoCount; ++i )
		{
			SetMyGirlInfo(msg.GetMyGirlInfo(i));
		}

		if ( msg.HasGgraphPatch )
		{
			for ( int i = 0; i < msg.GgraphPatch.GnodeCount; ++i )
			{
				GNode gnode = msg.GgraphPatch.GetGnode(i);
				UpdateGraphNode(gnode.GirlInfo.Girlid, gnode.State);
				SetMyGirlInfo(gnode.GirlInfo);
			}
		}
		if ( msg.MyGirlInfoCount > 0 || (msg.HasGgraphPatch && msg.GgraphPatch.GnodeCount > 0) )
		{
			GameEvent.Instance.onGirldataChange();
		}

		if ( msg.CarInfoCount > 0 )
		{
			ApplyCarInfo(msg.CarInfoList);
		}
		// The item lookup is rebuilt right after the merge so it matches the new item list.
		if ( msg.ItemInfoCount > 0 )
		{
			ApplyItemInfo(msg.ItemInfoList);
			RehashItemInfo();
		}
		if ( msg.GirlItemInfoCount > 0 )
		{
			ApplyGirlItemInfo(msg.GirlItemInfoList, -1);
		}

		if ( msg.HasRewardInfo )
		{
			// The reward effect is started before ApplyReward stores the reward; onBattleMapChange
			// is raised from the effect's callback whether or not it was skipped.
			EffectReward(msg.RewardInfo,
				(isSkip) =>
				{
					GameEvent.Instance.onBattleMapChange();
				}, false, false, msg.RewardInfo.ContainerGrade );
			ApplyReward(msg.RewardInfo);
		}

		if ( msg.RaceZoneCount > 0 )
		{
			ApplyRaceZone(msg.RaceZoneList);
		}
	}

	/// <summary>
	/// Clearing first makes the stored event data equal to the incoming message instead of a merge,
	/// because merging into the old data would keep or append old entries under the same tags.
	/// </summary>
	public void ApplyEventData(EventDatas eventdata)
	{
		// 동일한 태그를 받으면 갱신이 안됨. fix.
		user = user.ToBuilder().ClearEventdata().Build();

		user = user.ToBuilder().SetEventdata(user.Eventdata.ToBuilder().MergeFrom(eventdata))
			.Build();
	}
	/// <summary>
	/// A plain merge: fields in notifyInfo replace the stored ones, and repeated fields are added
	/// to.
	/// </summary>
	public void ApplyNotifyInfo(NotifyInfo notifyInfo)
	{
		user = user.ToBuilder().SetNotifyInfo(user.NotifyInfo.ToBuilder().MergeFrom(notifyInfo))
			.Build();
	}
	/// <summary>
	/// A record without tour history keeps the stored history, so a partial update does not wipe
	/// it.
	/// </summary>
	public void ApplyMyWorldTour(WorldTourRecord record)
	{
		TourHistory tour = user.MyWorldTour.TourHistory;
		if ( !record.HasTourHistory )
		{
			record = record.ToBuilder().SetTourHistory(tour).Build();
		}
		user = user.ToBuilder().SetMyWorldTour(record).Build();
	}

	/// <summary>
	/// Only adds ids as true; ids are never removed here, so the map grows across calls.
	/// </summary>
	public void ApplyCollectionInfo(Collections c)
	{
		for ( int i = 0; i < c.CollectionCount; ++i )
		{
			collectionMap[c.GetCollection(i)] = true;
		}
	}

	/// <summary>
	/// Replaces the whole disabled set on each call; each index is stored as both key and value, so
	/// duplicate indexes collapse into one entry.
	/// </summary>
	public void ApplyStoreSet(StoreSet storeSet)
	{
		disabledStoreItem.Clear();
		for ( int i = 0; i < storeSet.DisabledCount; ++i ) {
			int index = storeSet.GetDisabled(i);
			disabledStoreItem[index] = index;
		}
	}

	/// <summary>
	/// Sets the whole completion mask rather than OR-ing bits in, so bits missing from the argument
	/// are cleared.
	/// </summary>
	public void ApplyTutorialStep(long completion)
	{
		// The tutorial steps the server keeps (it sets some on the answer to a step's last action)
		user = user.ToBuilder().SetUserInfo(user.UserInfo.ToBuilder().SetCompletion(completion).Build()).Build();
	}

	/// <summary>
	/// An entry with an explicit stack count of 0 that is not a decal is removed; other known items
	/// are merged by item id, and unknown ones are appended and recorded as new. Entries without an
	/// item id are ignored.
	/// </summary>
	public void ApplyItemInfo(IList<ItemInfo> itemList)
	{
		Items.Builder items = Instance.user.Items.ToBuilder();
		foreach( ItemInfo currentItemInfo in itemList ) {
			if ( !currentItemInfo.HasItemid ) continue;
			
			bool shouldRemoveItem = currentItemInfo.HasStackNum && currentItemInfo.StackNum == 0 && GetIsDecalItem(currentItemInfo) == false;
			bool existItemInfoInBuilder = false;
			for ( int i = 0; i < items.ItemInfoCount; i++ ) {
				if ( items.GetItemInfo(i).Itemid.CompareTo(currentItemInfo.Itemid) == 0 ) {
					if ( shouldRemoveItem ) {
						items.ItemInfoList.Remove(items.GetItemInfo(i));					
					}
					else {
						items.SetItemInfo(i, items.GetItemInfo(i).ToBuilder().MergeFrom(currentItemInfo).Build());
					}
					existItemInfoInBuilder = true;
					break;
				}
			}
			
			if ( !existItemInfoInBuilder && !shouldRemoveItem ) {
				items.AddItemInfo(currentItemInfo);
				AddItemToNewItemArray( currentItemInfo );
			}
		}
		
		Instance.user = Instance.user.ToBuilder().SetItems(items.Build()).Build();
	}

	/// <summary>
	/// Matches by car id: a known car has its car effects cleared before the merge, so the new
	/// message's effects replace the old ones instead of being added to them. A new car needs a car
	/// id; it is marked in collectionMap by car type and its id goes into the "NEW_CAR_ARRAY"
	/// preference.
	/// </summary>
	public void ApplyCarInfo(IList<CarInfo> carList)
	{
		Cars.Builder cars = Instance.user.Cars.ToBuilder();
		foreach( CarInfo currentCarInfo in carList ) {
			bool existCarInfoInBuilder = false;
			for ( int i = 0; i < cars.CarInfoCount; i++ ) {
				CarInfo storeCarInfo = cars.GetCarInfo(i);
				if ( storeCarInfo.Carid == currentCarInfo.Carid ) {
					existCarInfoInBuilder = true;
					CarInfo.Builder carBuilder = storeCarInfo.ToBuilder().ClearCarEffect();	// wasted effect is removed
					cars.SetCarInfo(i, carBuilder.MergeFrom(currentCarInfo).Build());
					break;
				}
			}
			
			if ( !existCarInfoInBuilder && currentCarInfo.HasCarid ) {
				collectionMap[currentCarInfo.Cartype] = true;
				cars.AddCarInfo(currentCarInfo);
				PlayerPrefs.SetString("NEW_CAR_ARRAY", CommonFunction.InsertIntToIntString(currentCarInfo.Carid, PlayerPrefs.GetString("NEW_CAR_ARRAY"), true));
			}
		}
		Instance.user = Instance.user.ToBuilder().SetCars(cars.Build()).Build();
	}

	/// <summary>
	/// Same merge as the list overload for one car, but a new car is added without the car-id check
	/// and without a collectionMap entry.
	/// </summary>
	public void ApplyCarInfo(CarInfo carInfo)
	{
		Cars.Builder cars = Instance.user.Cars.ToBuilder();
		bool existCarInfoInBuilder = false;
		for ( int i = 0; i < cars.CarInfoCount; i++ ) {
			CarInfo storeCarInfo = cars.GetCarInfo(i);
			if ( storeCarInfo.Carid == carInfo.Carid ) {
				existCarInfoInBuilder = true;
				CarInfo.Builder carBuilder = storeCarInfo.ToBuilder().ClearCarEffect();	// wasted effect is removed
				cars.SetCarInfo(i, carBuilder.MergeFrom(carInfo).Build());
				break;
			}
		}

		if ( !existCarInfoInBuilder ) {
			cars.AddCarInfo(carInfo);
			PlayerPrefs.SetString("NEW_CAR_ARRAY", CommonFunction.InsertIntToIntString(carInfo.Carid, PlayerPrefs.GetString("NEW_CAR_ARRAY"), true));
		}

		Instance.user = Instance.user.ToBuilder().SetCars(cars.Build()).Build();
	}

	/// <summary>
	/// Either box may be null, and a null box leaves the stored one unchanged.
	/// </summary>
	public void ApplyMailBox(MailBox mailBox, MailBox socialBox)
	{
		MsgUserData.Builder userBuilder = Instance.user.ToBuilder();
		if (mailBox != null) {
			userBuilder.SetMailBox(mailBox);	
		}
		if (socialBox != null) {
			userBuilder.SetSocialBox(socialBox);
		}
		Instance.user = userBuilder.Build();
	}

	/// <summary>
	/// A null set leaves the stored property set unchanged, though user is still rebuilt.
	/// </summary>
	public void ApplyProperty(CharPropertySet propertySet)
	{
		MsgUserData.Builder userBuilder = Instance.user.ToBuilder();
		if (propertySet != null) {
			userBuilder.SetPropertySet(propertySet);
		}
		Instance.user = userBuilder.Build();
	}

	/// <summary>
	/// Preset names are replaced only when the incoming set has them; presets are matched by
	/// PresetType and replaced in place, and unmatched types are appended. For example, stored
	/// types {1,2} plus incoming {2,3} gives 1, the new 2, then 3.
	/// </summary>
	public void ApplyRacePresetSet(RacePresetSet racePresetSet)
	{
		RacePresetSet.Builder presetBuilder = Instance.user.RacePresetSet.ToBuilder();
		if ( racePresetSet.HasRacePresetNormal1Name )
		{
			presetBuilder.SetRacePresetNormal1Name(racePresetSet.RacePresetNormal1Name);
		}
		if ( racePresetSet.HasRacePresetNormal2Name )
		{
			presetBuilder.SetRacePresetNormal2Name(racePresetSet.RacePresetNormal2Name);
		}
		if ( racePresetSet.HasRacePresetNormal3Name )
		{
			presetBuilder.SetRacePresetNormal3Name(racePresetSet.RacePresetNormal3Name);
		}

		for ( int i = 0; i < racePresetSet.RacePresetCount; ++i )
		{
			RacePreset preset = racePresetSet.GetRacePreset(i);
			RacePreset originalPreset = null;

			for ( int j = 0; j < presetBuilder.RacePresetCount; ++j )
			{
				if ( presetBuilder.GetRacePreset(j).PresetType == preset.PresetType )
				{
					originalPreset = presetBuilder.GetRacePreset(j);
					presetBuilder.SetRacePreset(j, preset);
					break;
				}
			}

			if ( originalPreset == null )
			{
				presetBuilder.AddRacePreset(preset);
			}
		}

		user = Instance.user.ToBuilder().SetRacePresetSet(presetBuilder.Build()).Build();
	}

	private List<bool> crazySerial_b2;
	private List<bool> crazySerial;
	/// <summary>
	/// The server user data the rest of GameData reads; the Apply methods replace this field with a
	/// newly built message instead of editing it in place.
	/// </summary>
	public MsgUserData user;
	public DayGifts daygift;
	public DayGifts packageReward;
	public Dictionary<int, MyGirlInfo> myGirls = new Dictionary<int, MyGirlInfo>();
	/// <summary>
	/// Not saved by Unity; filled at runtime from ApplyCollectionInfo and from new cars in the list
	/// overload of ApplyCarInfo.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<int, bool> collectionMap = new Dictionary<int, bool>();
	public Stack<LevelUpInfo> levelupStack = new Stack<LevelUpInfo>();
	/// <summary>
	/// Keyed by store index, with the value equal to the key; ApplyStoreSet fills it.
	/// </summary>
	public Dictionary<int, int> disabledStoreItem = new Dictionary<int, int>();
	public MsgCarListAns carList;
	private Dictionary<Int64, ItemInfo> partInfoHash = new Dictionary<Int64, ItemInfo>();
	private int maxPartPos = 0;
	public SortedDictionary<int, ItemInfo> itemArray = new SortedDictionary<int, ItemInfo>();

	/// <summary>
	/// girlid, memory
	/// </summary>
	Dictionary<int, Dictionary<int, MemoryState>> girlMemoryMap = new Dictionary<int, Dictionary<int, MemoryState>>();
	/// <summary>
	/// 현재 소녀의 모든 게임 완료 횟수
	/// 사진 모으기는 클리어 횟수가 아님.
	/// </summary>
	public Dictionary<int, int> girlMemoryCompleteCnt = new Dictionary<int, int>();

	Dictionary<int, List<int>> newGiftKeyDic = new Dictionary<int, List<int>>();
	public string newGiftArrayKey = "NEW_GIFT_ARRAY";
	
	// 레벨 맥스로 인해 주어지는
	public CarInfo levelMaxBonusCar;

	Dictionary<int, List<GirlDep>> linkOfGirl = new Dictionary<int, List<GirlDep>>();
	// PartPosition
	public Dictionary<Int32, Dictionary<Int32, ItemInfo> > partOfCar = new Dictionary<Int32, Dictionary<Int32, ItemInfo> >();

	Dictionary<Int64, GirlItemInfo> girlItemInfoDictionary = new Dictionary<Int64, GirlItemInfo>();
	Dictionary<Int32, List<GirlItemInfo> > girlItemInfoListDictionary = new Dictionary<Int32, List<GirlItemInfo> >();

	public MsgBattleStartAns battleStart;
	public MsgBattleGo battleGo;
	public MsgBattleResultAns _battleResult;
	public MsgBattleResultAns battleResult;

	public RaceActionList.Builder raceAction;

	public double[] PartGradeRate = {1.35, 1.4, 1.5, 1.7, 2.0};

	public Stack<RewardInfo> rewardStack = new Stack<RewardInfo>();

	bool fourTouchMoved = false;
	Rect optionWindow;
	private int line;
	private int culum;
	private int buttonHeight;
	private int buttonWidth;
	private int buttonOffset;
	private int windowPosX;
	private int windowPosY;
	private RESOLUTION_MODE resolutionMode;
	private List<RaceZoneInfo> deltaRaceZoneInfoList = new List<RaceZoneInfo>();

	public Cars backupCars;
	public Items backupItems;
	public bool btnOpenShowRoom;
	public bool btnOpenPartsInMyGarage;
	public bool btnOpenMail;
	public bool btnOpenFriend;
	public bool btnOpenUpgradeCar;

	private LinkedList<string> networkLogList = new LinkedList<string>();
	private LinkedList<string> logList = new LinkedList<string>();

	float lastTimeScale = 1.0f;
	private bool isAutoLogin;
	private bool isStartSdkFirst = true;
	[System.NonSerialized]
	public bool isDeliveryFailed;
	public int effectCount;

	int noticePopupIndex = 0;

	private GoogleProductInfoImpl productInfo;
	public Dictionary<string, string> productPriceMap = new Dictionary<string, string>();

	private List<Announce> announceList = new List<Announce>();
	float announceDuration = 7f;
	float announceDelay = 0.5f;

	Announce.Types.EnumPlace popPlaceFilter = Announce.Types.EnumPlace.MainMenu;

	/// <summary>
	/// An empty input leaves the current list untouched, so only a non-empty list replaces it.
	/// </summary>
	public void SetSpotSaleInfo(IList<SpotSaleInfo> _spotSaleInfo)
	{
		if ( _spotSaleInfo.Count > 0)
		{
			spotSaleInfo.Clear();
			for (int i = 0; i < _spotSaleInfo.Count; ++i)
			{
				spotSaleInfo.Add(_spotSaleInfo[i]);
			}
		}
	}

	/// <summary>
	/// Returns null when index is at or past the end of the list.
	/// </summary>
	public SpotSaleInfo GetSpotSaleInfo(int index)
	{
		if (spotSaleInfo.Count > index)
			{
			return spotSaleInfo[index];		
			}
		return null;
	}

	/// <summary>
	/// Does nothing when index is at or past the end of the list.
	/// </summary>
	public void RemoveSpotSaleInfo (int index)
	{
		if (spotSaleInfo.Count > index)
			{
			spotSaleInfo.Remove(spotSaleInfo[index]);
			}
	}

	public void ClearSpotSaleInfo()
	{
		spotSaleInfo.Clear();
	}

	/// <summary>
	/// Sends a notify request whose message type is the given value, through the session's sender.
	/// </summary>
	public void SendSpotSaleType(int type)
	{
		Session.Instance._.Send((MsgNotifyReq.CreateBuilder().SetMsgtype(type)).Build());
	}
}
