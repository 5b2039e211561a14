/*
 * Keeps client-side indexes over the user's protobuf-style data and applies server results to it.
 * OnUserdataChange rebuilds the owned-girl map and the girl dependency graph, RehashItemInfo
 * rebuilds the part lookups, and MakeGirlItemInfoDictionary builds the gift-item lookups; most
 * getters read these indexes rather than the raw user message. Messages are immutable, so every
 * change is made on a builder and written back, either to user or into a RaceZones builder at the
 * same index. Battle results and rewards go through ApplyBattleResult and ApplyReward, which
 * update girls, cars, items and user info in a set order. Reward effects are played through
 * EffectManager, and multi-car gacha results are stepped through one car at a time by a
 * completion-callback chain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

#pragma warning disable 162

using System.Diagnostics;
public partial class GameData : MetaData
{                  
	/// <summary>
	/// Builds a reverse adjacency index: each graph link is stored under the girl at its To node,
	/// as a GirlDep holding the girl at its From node and the link type. For example, a link from
	/// node 5 (girl 100) to node 6 (girl 200) with type 1 adds GirlDep(100, 1) to linkOfGirl[200].
	/// A duplicate NodeId throws in Add, and a link to a node that is not in the graph throws
	/// KeyNotFoundException.
	/// </summary>
	void MakeIndexGraphNode()
	{
		linkOfGirl.Clear();
		Dictionary<int, int> nodeToGirl = new Dictionary<int, int>();
		
		GGraph ggraph = Instance.user.Ggraph;

		for (int i = 0; i < ggraph.GnodeCount; i++) {
			GNode node = ggraph.GetGnode(i);
			nodeToGirl.Add(node.NodeId, node.GirlInfo.Girlid);
		}
		
		for (int i = 0; i < ggraph.GlinkCount; i++) {
			GLink link = ggraph.GetGlink(i);
		  	int key = nodeToGirl[link.To];
			if (linkOfGirl.ContainsKey(key) == false) {
				linkOfGirl.Add(key, new List<GirlDep>());
		 	}
			linkOfGirl[key].Add(new GirlDep(nodeToGirl[link.From], link.Type));        
		}			 
	}
	
	/// <summary>
	/// Never returns null. A girl with no incoming links gets a fresh empty list, while a known
	/// girl gets the stored list itself, so any change to it also changes the index.
	/// </summary>
	public List<GirlDep> GetGirlDep(int girlid)
	{
		List<GirlDep> ret = null;
		if (linkOfGirl.TryGetValue(girlid, out ret) == false) {
			ret = new List<GirlDep>();
		}
		return ret;
	}
	
	/// <summary>
	/// Linear scan over the owned cars. Returns null both when user is not loaded yet and when no
	/// car has the id.
	/// </summary>
	public CarInfo GetCarInfo(int carid)
	{
		if (user == null) {
			return null;
		}		
		
		for (int i = 0; i < user.Cars.CarInfoCount; i++) {
			CarInfo c = user.Cars.GetCarInfo(i);
			if (c.Carid == carid) {
				return c;
			}
		}
		return null;
	}
	
	public List<CarInfo> GetExhibitedCars()
	{
		List<CarInfo> exhibitedCars = new List<CarInfo>();
		for (int i = 0; i < user.Cars.CarInfoCount; i++) {
			CarInfo c = user.Cars.GetCarInfo(i);
			if (c.IsExhibited) {
				exhibitedCars.Add(c);
			}
		}
		return exhibitedCars;
	}
	
	/// <summary>
	/// Rebuilds the owned-girl map before the graph index so both reflect the same user snapshot. A
	/// repeated Girlid in MyGirls would throw in Add.
	/// </summary>
	void OnUserdataChange()
	{	
		myGirls.Clear();
		for (int i = 0; i < user.MyGirls.MyGirlInfoCount; i++) {
			MyGirlInfo info = user.MyGirls.GetMyGirlInfo(i);
			myGirls.Add(info.Girlid, info);
		}
		MakeIndexGraphNode();
	}
	
	public QuestInfo GetGirlQuest(int girlID)
	{
		if (Instance.user == null)
			return null;
		
		for (int i = 0; i < Instance.user.QuestSet.QuestCount; i++)
		{
			QuestInfo info = Instance.user.QuestSet.GetQuest(i);
			if (info.Girlid == girlID){ return info; }
		}
		return null;
	}
		
	/// <summary>
	/// Checks ownership. Use this instead of testing GetMyGirlInfo for null, because that method
	/// never returns null.
	/// </summary>
	public bool IsMyGirlInfo(int girlid)
	{
		MyGirlInfo info;
		if (myGirls.TryGetValue(girlid, out info)) {
			return true;
		}		
		return false;
	}
	
	/// <summary>
	/// For an unowned girl, returns a new message with only Girlid set, so callers get default
	/// values for every other field.
	/// </summary>
	public MyGirlInfo GetMyGirlInfo(int girlid)
	{
		MyGirlInfo info;
		if (myGirls.TryGetValue(girlid, out info)) {
			return info;
		}
		
		return MyGirlInfo.CreateBuilder().SetGirlid(girlid).Build();
	}

	/// <summary>
	/// Picks the girl with the highest Familiarity. Because the comparison is strict, the earliest
	/// girl wins a tie: with familiarities 30, 50, 50 the second girl is chosen. Returns null when
	/// the user owns no girls.
	/// </summary>
	public MyGirlInfo GetMainGirl()
	{
		MyGirlInfo main_girl = null;
		
		for (int i = 0; i < Instance.user.MyGirls.MyGirlInfoCount; i++) {
			MyGirlInfo info = Instance.user.MyGirls.GetMyGirlInfo(i);
			if (main_girl == null || main_girl.Familiarity < info.Familiarity) {
				main_girl = info;
			}
		}
		return main_girl;		
	}

   
    
    /// <summary>
    /// Rebuilds three part indexes from user.Items. partInfoHash is keyed by item id, and a
    /// duplicate id throws. maxPartPos starts at 0, so it ends as the largest Pos, or 0 if no Pos
    /// is above 0. itemArray is keyed by Pos and keeps only the first item at each position.
    /// </summary>
    public void RehashItemInfo()
    {
         maxPartPos = 0;
         partInfoHash.Clear();
         for (int i = 0; i < user.Items.ItemInfoCount; i++) {
             ItemInfo pinfo = user.Items.GetItemInfo(i);
             partInfoHash.Add(pinfo.Itemid, pinfo);
             if (maxPartPos < pinfo.Pos) {
                 maxPartPos = pinfo.Pos;
             }
         }
         itemArray.Clear();
         for (int i = 0; i < user.Items.ItemInfoCount; i++) {
             ItemInfo pinfo = user.Items.GetItemInfo(i);
             if (!itemArray.ContainsKey(pinfo.Pos)) {
                 itemArray.Add(pinfo.Pos, pinfo);
             }
         }
         
         //----car division-----------------//
        partOfCar.Clear();
        // Every owned car gets an empty slot map first, so cars with no parts still have an entry
        // in partOfCar.
        for (int i = 0; i < user.Cars.CarInfoCount; i++) {
            partOfCar[user.Cars.GetCarInfo(i).Carid] = new Dictionary<int, ItemInfo>();
        }
        // Only items with Equipcarid above 0 count as equipped. A car id that is not in user.Cars
        // still gets a map. Within a car, only slots with Equipindex above 0 are filled, and the
        // first item for a slot wins.
        for (int i = 0; i < user.Items.ItemInfoCount; i++) {
            ItemInfo pinfo = user.Items.GetItemInfo(i);
            if (pinfo.Equipcarid > 0) {
                Dictionary<int, ItemInfo> carDictionary;
                if (!partOfCar.TryGetValue(pinfo.Equipcarid, out carDictionary)) {
                    carDictionary = new Dictionary<int, ItemInfo>();
                    partOfCar.Add(pinfo.Equipcarid, carDictionary);
                }
                ItemInfo prev;
                if (pinfo.Equipindex > 0 && !carDictionary.TryGetValue(pinfo.Equipindex, out prev)) {
                    carDictionary.Add(pinfo.Equipindex, pinfo);
                }
            }
        }
    }
    
    //==============================================
    // GirlItemInfoList 및 GirlItemInfoDictionary 생성. RehashItemInfo와 유사한 역할.
    //==============================================
    private void MakeGirlItemInfoDictionary()
    {
    	// Items whose ItemType has no S_GirlItemInfo definition are left out of both indexes. Girl
    	// items are grouped by the definition's GirlId, not by any field of the item itself. A
    	// repeated ItemId throws in Add.
    	girlItemInfoDictionary.Clear();
    	girlItemInfoListDictionary.Clear();
    	for (int i = 0; i < user.GirlItems.GirlItemInfoCount; i++) {
            GirlItemInfo girlItem = user.GirlItems.GetGirlItemInfo(i);
            S_GirlItemInfo sGirlInfo = GetSGirlItemInfo(girlItem.ItemType);
            
			if (girlItem != null && sGirlInfo != null) {
            	girlItemInfoDictionary.Add(girlItem.ItemId, girlItem);
					
            	if (girlItemInfoListDictionary.ContainsKey(sGirlInfo.GirlId) == false) {
					girlItemInfoListDictionary.Add(sGirlInfo.GirlId, new List<GirlItemInfo>());
            	}
				
				girlItemInfoListDictionary[sGirlInfo.GirlId].Add(girlItem);
			}
    	}
    }
	
	/// <summary>
	/// Works on a builder copy of user.GirlItems and replaces user only once at the end, while the
	/// two lookup dictionaries are updated in place as each item is processed. An incoming item
	/// with StackNum 0 that the user does not own is dropped, because it matches neither existing
	/// branch. The gift effect is queued for every non-null incoming item, including removals.
	/// </summary>
	public void ApplyGirlItemInfo(IList<GirlItemInfo> girlItemList, int _girlId = -1)
	{
		//가지고 있는 GirlItem들은 새로 받아오는 정보로 덮어쓰기.
		//0개라면? 인벤토리에서 삭제하기. 0개가 아니라면 해당 ItemID 찾아서 아이템 수량 정보만 변경
		//가지고 있지 않는 ItemID인 새로운 GirlItemInfo라면 인벤토리에 추가.
		
		GirlItems.Builder girlItemBuilder = user.GirlItems.ToBuilder();
		
		foreach (var girlItem in girlItemList) {
			if (girlItem == null) {
				continue;
			}
				
			var sGirlInfo = GetSGirlItemInfo(girlItem.ItemType);
			
			// 이펙트 재생후 사라지도록.
            Instance.AddGiftToNewGiftArray(_girlId, girlItem.ItemType);
		
			GirlItemInfo beforeGirlItem = null;
			int beforeGirlItemIndex = -1;
			// Linear search by ItemId in the builder, which already reflects any removal or update
			// made earlier in this same call.
			for (int i = 0; i < girlItemBuilder.GirlItemInfoCount; i++) {
                GirlItemInfo targetGirlItem = girlItemBuilder.GetGirlItemInfo(i);
                if (targetGirlItem.ItemId.CompareTo(girlItem.ItemId) == 0) {
                    //ID로 판단하여 이미 보유중인 GirlItem.
					beforeGirlItem = targetGirlItem;
					beforeGirlItemIndex = i;
                    break;
                }
            }
			
			// HasStackNum is checked first, so an item that leaves StackNum unset is treated as an
			// update or an addition, never as a removal.
			if (girlItem.HasStackNum && girlItem.StackNum == 0) {
				//인벤토리에서 아이템 삭제

				if (beforeGirlItem != null) {						
					//인벤토리에서 컨테이너 삭제						
					girlItemBuilder.GirlItemInfoList.Remove(beforeGirlItem);
						
					//Dictionary 참조를 가진 girlItemInfoDictionary는 Dictionary에서 참조 제거
					girlItemInfoDictionary.Remove(beforeGirlItem.ItemId);
						
					//GirlItemInfo를 GirlID로 관리하기 위해 오브젝트에 대한 참조를 가지고 있는 girlItemInfoListDictionary의 참조 리스트에서 객체 제거
					if (sGirlInfo != null) {
						List<GirlItemInfo> sGirlItemList = null;
						if (girlItemInfoListDictionary.TryGetValue(sGirlInfo.GirlId, out sGirlItemList)) {
							sGirlItemList.Remove(beforeGirlItem);							
						}
					}						
				}
			} else if (beforeGirlItem != null) {
				//기존에 가지고 있는 경우. GirlItemInfo의 수정
				GirlItemInfo modItemInfo = beforeGirlItem.ToBuilder().MergeFrom(girlItem).Build();
				// MergeFrom copies the fields set on the incoming item over the old ones. The
				// result then replaces the old entry at the same index in the builder and in both
				// lookups, so all three stay in step.
				girlItemBuilder.SetGirlItemInfo(beforeGirlItemIndex, modItemInfo);

				//Dictionary 참조를 가진 girlItemInfoDictionary는 Dictionary 업데이트
				girlItemInfoDictionary[beforeGirlItem.ItemId] = modItemInfo;
						
				//GirlItemInfo를 GirlID로 관리하기 위해 오브젝트에 대한 참조를 가지고 있는 girlItemInfoListDictionary의 객체 업데이트
				if (sGirlInfo != null) {
					List<GirlItemInfo> sGirlItemList = null;
					if (girlItemInfoListDictionary.TryGetValue(sGirlInfo.GirlId, out sGirlItemList)) {
						sGirlItemList[sGirlItemList.IndexOf(beforeGirlItem)] = modItemInfo;
					}					
				}
			} else {
				//새로 추가된 GirlItemInfo는 GirlItemInfoList에 추가
				girlItemBuilder.AddGirlItemInfo(girlItem);
			
				//Dictionary 참조를 가진 girlItemInfoDictionary에 참조 추가
				girlItemInfoDictionary[girlItem.ItemId] = girlItem;
				
				//GirlItemInfo를 GirlID로 관리하기 위해 오브젝트에 대한 참조를 가지고 있는 girlItemInfoListDictionary의 객체 업데이트				
				if (sGirlInfo != null) {
					if (girlItemInfoListDictionary.ContainsKey(sGirlInfo.GirlId) == false) {
						girlItemInfoListDictionary.Add(sGirlInfo.GirlId, new List<GirlItemInfo>());
					}
					
					girlItemInfoListDictionary[sGirlInfo.GirlId].Add(girlItem);
				}
			}
		}
				
		// The rebuilt user now holds the same GirlItemInfo objects that the dictionaries point to.
		user = user.ToBuilder().SetGirlItems(girlItemBuilder.Build()).Build();
	}			
	
	public GirlItemInfo GetGirlItemInfo(long girlItemID)
	{
		GirlItemInfo girlItem = null;
		girlItemInfoDictionary.TryGetValue(girlItemID, out girlItem);
		
		return girlItem;
	}	

	//항목별 능력치가 모두 0인 경우, Item으로 부여될 수 없으므로, 아이콘 선물로 도출할 수 있도록 함.
	public bool GetIsAttrAvailable(GirlItemInfo girlItemInfo)
	{
		if (girlItemInfo == null) {
			return false;
		}
		
		// An item counts as having attributes when any one of the four values is not zero.
		if (girlItemInfo.AttribAcc == 0 && girlItemInfo.AttribDrift == 0 && girlItemInfo.AttribMaxSpd == 0 && girlItemInfo.AttribStability == 0) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns -1 for null or for an item with all four attributes zero; otherwise returns their
	/// sum, for example 3 + 0 + 2 + 1 = 6.
	/// </summary>
	public int GetGirlItemTotalAttr(GirlItemInfo girlItemInfo)
	{
		if (girlItemInfo == null) {
			return -1;
		}
		
		int ret = -1;
		if (GetIsAttrAvailable(girlItemInfo)) {
			ret = girlItemInfo.AttribAcc + girlItemInfo.AttribDrift + girlItemInfo.AttribMaxSpd + girlItemInfo.AttribStability;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Follows the chain from item id to GirlItemInfo to ItemType to S_GirlItemInfo and returns -1
	/// if any step has no match.
	/// </summary>
	public int GetSGirlItemIdByGirlItemID(long girlItemID)
	{
		S_GirlItemInfo sGirlItem = GetSGirlItemInfoByGirlItemID(girlItemID);
		return sGirlItem == null ? -1 : sGirlItem.Id;
	}
	
	public S_GirlItemInfo GetSGirlItemInfoByGirlItemID(long girlItemID)
	{
		GirlItemInfo girlItem = GetGirlItemInfo(girlItemID);
		if (girlItem != null) {
			return GetSGirlItemInfo(girlItem.ItemType);
		}
		return null;	
	}	
	
	/// <summary>
	/// Never returns null. A girl with no items gets a fresh empty list; otherwise the shared index
	/// list is returned.
	/// </summary>
	public List<GirlItemInfo> GetGirlItemInfoList(int girlID)
	{
		List<GirlItemInfo> ret = null;
		girlItemInfoListDictionary.TryGetValue(girlID, out ret);
		if (ret == null) {
			ret = new List<GirlItemInfo>();
		}
		return ret;		
	}
	
	/// <summary>
	/// Builds the snapshot other players see. Main and passenger girls go through GetMyGirlInfo, so
	/// an unowned id still yields a message holding only that Girlid. The parts for each exhibited
	/// car come from partOfCar, so RehashItemInfo must have run since the last item change, and the
	/// parts follow the dictionary's enumeration order.
	/// </summary>
	public VisitInfo GetPlayerVisitInfo()
	{
		VisitInfo.Builder b = VisitInfo.CreateBuilder();
		b = b.SetUserInfo(Instance.user.UserInfo);
		b = b.SetWorldTourRec(Instance.user.MyWorldTour);		
		
		if (Instance.user.UserInfo.HasMainGirl) {
			MyGirlInfo mgi = Instance.GetMyGirlInfo(Instance.user.UserInfo.MainGirl);
			b = b.SetMainGirl(mgi);
		}
		if (Instance.user.UserInfo.HasPassengerGirl) {
			MyGirlInfo mgi = Instance.GetMyGirlInfo(Instance.user.UserInfo.PassengerGirl);
			b = b.SetPassengerGirl(mgi);
		}
		
		List<CarInfo> showEquipCars = Instance.GetExhibitedCars();
		foreach (CarInfo ci in showEquipCars) {
			CarInfo.Builder cb =  CarInfo.CreateBuilder(ci);
			
			Dictionary<int, ItemInfo> carDictionary;
			if (partOfCar.TryGetValue(ci.Carid, out carDictionary)) {
				foreach (var partNode in carDictionary) {
					ItemInfo pinfo = partNode.Value;
					if (pinfo != null) {
						cb.AddItemInfo(pinfo);
					}
				}
			}
		
			b.AddCarInfo(cb.Build());
		}
			
		return b.Build();
		
	}
	
	/// <summary>
	/// Looks the id up in partInfoHash, which holds every item, not just one per position.
	/// </summary>
	public ItemInfo GetItemInfo(long pid)
	{
		ItemInfo target = null;
		if (partInfoHash.TryGetValue (pid, out target)) {
			return target;
		}
		
		return null;
	}
	
#region Part Utils	
	//원하는 파츠 찾기
	public ItemInfo GetItemInfoByType(int itemType)
	{
		// Searches itemArray, which holds one item per Pos, so an item sharing a Pos with an
		// earlier item is never found here. The first match in enumeration order is returned.
		foreach (var pinfo in itemArray) {
			ItemInfo info = pinfo.Value;
			if (info.Itemtype == itemType) {//찾았다.
				return info;
			}
		}
		return null;
	}
  
	/// <summary>
	/// Returns the first girl whose Location is not zero, or null if none has one.
	/// </summary>
	public MyGirlInfo GetTracedGirl()
	{                               
		MyGirlInfo traced = null;
		int count = user.MyGirls.MyGirlInfoCount;
		for(int i = 0; i < count; i ++) {
			MyGirlInfo myGirl = Instance.user.MyGirls.GetMyGirlInfo(i);
			if(myGirl.Location != 0) {
				traced = myGirl;
				break;
			}
		}
		return traced;
	}
	
	public int GetCurrentFuel()
	{
		// Fueltime is compared with server time. While it is still ahead, fuel is still refilling
		// and each missing unit takes fuelFillTime; for example, 700 left with a fill time of 300
		// gives ceil(2.33) = 3 missing, so a maximum of 10 shows 7. The bonus is only added once
		// refilling is over.
		double time_fuel = user.UserInfo.Fueltime - Session.Instance.GetServerTime();
		int max_fuel = user.UserInfo.Fuelvalue;
		
		int current_fuel = 0;
		if(time_fuel > 0) {
			float time_of_one_fuel = (float)Instance.GetVConst("fuelFillTime",0, 0);
			int minus_fuel = (int)Mathf.Ceil((float)(time_fuel / time_of_one_fuel));
			current_fuel = Mathf.Max(max_fuel - minus_fuel,0);
		}else {
			current_fuel = max_fuel + Instance.user.UserInfo.Fuelbonus;
		}
		return current_fuel;
	}
	
	public int GetRefillCost()
	{
		// Charges for the gap up to Fuelvalue; for example 3 missing units at a unit price of 2
		// cost 6, with the fraction cut off by the int cast. When a bonus puts the fuel above the
		// maximum, the negative result is raised to 0.
		int cost = user.UserInfo.Fuelvalue - GetCurrentFuel();
		cost = (int)(cost * GetVConst("fuelUnitPrice", 0, 0));
		cost = Mathf.Max(0, cost);
		return cost;
	}
	
	public int GetCurrentEventRaceTicket()
	{
		return user.UserInfo.EventRaceTicket;
	}
	
	public int GetEventRaceTicketBuyCost()
	{
		return 1;
	}
	
	/// <summary>
	/// Ids of 21000 or more count as bosses, so 21000 returns true and 20999 returns false.
	/// </summary>
	public bool GetIsBossCharacter(int girlID)
	{
		return girlID >= 21000;
	}
	
	public string GetBossName(int girlID)
		
	{
		// Looks up the text key built from the id, for example "name_21005".
		return Instance.GetContentText("name_" + girlID);
	}	
#endregion

	public void ResetClientData()
	{
		// The two auth entries are read before DeleteAll and written back afterwards, so a reset
		// keeps the login while clearing every other saved preference. Volume info is reloaded
		// after the wipe.
		string AuthString = PlayerPrefs.GetString("AuthString");
		string AuthUser = PlayerPrefs.GetString("AuthUser");
		
		PlayerPrefs.DeleteAll();

        VolumeManager.LoadVolumeInfo();
		
		PlayerPrefs.SetString("AuthString", AuthString);
		PlayerPrefs.SetString("AuthUser", AuthUser);
	}
	
	/// <summary>
	/// Unity calls Start once before the first frame update; it registers the UI listener with the
	/// HSP launcher.
	/// </summary>
	void Start()
	{
		hspUiCallback = new HSPCallback.HSPUiCallback();
		HSPUiLauncher.GetInstance().AddUiEventListener(hspUiCallback);
	}
	
#region Battle
	
	/// <summary>
	/// NONE is recorded as a bad shift. Any grade not listed returns null and records nothing. The
	/// action is always added to raceAction, so a race recording must already be running.
	/// </summary>
	public RaceAction AddRaceAction(GRADE_TYPE grade, double offset, float boostCharge)
	{
		int actionType = (int)RaceActionType.RAT_NO_SHIFT;
		switch (grade) {
		case GRADE_TYPE.PERFECT:
			actionType = (int)RaceActionType.RAT_PERFECT_SHIFT;
			break;
		case GRADE_TYPE.GREAT:
			actionType = (int)RaceActionType.RAT_GREAT_SHIFT;
			break;
		case GRADE_TYPE.GOOD:
			actionType = (int)RaceActionType.RAT_GOOD_SHIFT;
			break;
		case GRADE_TYPE.BAD:
			actionType = (int)RaceActionType.RAT_BAD_SHIFT;
			break;
		case GRADE_TYPE.MISS:
			actionType = (int)RaceActionType.RAT_MISS_SHIFT;
			break;
		case GRADE_TYPE.NONE:
			actionType = (int)RaceActionType.RAT_BAD_SHIFT;
			break;
		default:
			return null;
		}
		
		RaceAction action = RaceAction.CreateBuilder()
			.SetAction(actionType)
			.SetOffset(offset)
			.SetCharge(boostCharge)
			.Build();
		
		raceAction.AddAction(action);       
		return action;
	}
	
	/// <summary>
	/// Unlike shift actions, boost actions carry a modifier instead of a charge. They are still
	/// returned when no recording is running.
	/// </summary>
	public RaceAction AddBoostRaceAction(double offset, float modifier)
	{
		RaceAction action = RaceAction.CreateBuilder()
			.SetAction((int)RaceActionType.RAT_USE_BOOST)
			.SetOffset(offset)
			.SetModifier(modifier)
			.Build();
		
		if (raceAction != null)
		{
			raceAction.AddAction(action);
		}
		return action;
	}
	
	public RaceAction AddStartBoostRaceAction()
	{
		RaceAction action = RaceAction.CreateBuilder()
			.SetAction((int)RaceActionType.RAT_START_BOOST)
			.SetOffset(0.0)
			.Build();
		
		if (raceAction != null)
		{
			raceAction.AddAction(action);
		}
		return action;
	}
	
	/// <summary>
	/// Optional ids are copied only when battleStart has them, so absent fields stay unset in the
	/// request. Left boost is sent only while a player car exists.
	/// </summary>
	public MsgBattleResultReq.Builder CreateBattleResultReq()
	{
		MsgBattleResultReq.Builder b = MsgBattleResultReq.CreateBuilder();
		b.SetRaceAction(raceAction.Build());
		b.SetRaceType(battleStart.RaceType);
		if (battleStart.HasZoneId) {
			b.SetZoneId(battleStart.ZoneId);
		}
		if (battleStart.HasBattleId) {
			b.SetBattleId(battleStart.BattleId);
		}
		if (battleStart.HasWRaceId) {
			b.SetWRaceId(battleStart.WRaceId);
		}

		b.SetNitroUseNum(BattleManager.Instance.nitroUseCount);
		
		if (BattleManager.Instance.playerCar!=null) {
			b.SetLeftBoost(BattleManager.Instance.playerCar.GetBCount());
		}
		
		return b;
	}
   
    /// <summary>
    /// Only a girl whose State equals 7 and who has a basic girl definition is stored; any other
    /// state is ignored.
    /// </summary>
    public void ApplyUnlockGirlInfo(MyGirlInfo girlinfo)
    {
        if (girlinfo.State == 7) {
            S_GirlInfo gi = GetBasicSGirlInfo(girlinfo.Girlid);
            if (gi == null) {
                return;
            }
            
            SetMyGirlInfo(girlinfo);
            UpdateGraphNode(girlinfo.Girlid, girlinfo.State);
        }
    }
    
	/// <summary>
	/// The order matters. Girl unlocks, appearances, passengers and graph patch nodes update the
	/// girl data first, then battle and clear rewards, then user info, and only then is the change
	/// event fired, so listeners see the complete result. The pending _battleResult then moves to
	/// battleResult. The elapsed time is ElapsedTicks divided by Stopwatch.Frequency, which gives
	/// seconds.
	/// </summary>
	public void ApplyBattleResult() {
        
		Stopwatch stopWatch = Stopwatch.StartNew();
		Trace("ApplyBattleResult");
		double ticks = Stopwatch.Frequency;

		MsgBattleResultAns br = _battleResult;
		

		// 미지의 소녀 해금처리!
		if(br.HasUnlockGirlInfo) {
			ApplyUnlockGirlInfo(br.UnlockGirlInfo);
		}
		
		if (br.HasAppeared)
		{
			SetMyGirlInfo(br.Appeared.GirlInfo);
		}

		if (br.HasPassenger)
		{
			SetMyGirlInfo(br.Passenger.GirlInfo);
		}
		
		for (int i = 0; i < br.GgraphPatch.GnodeCount; i++) {
			GNode gnode = br.GgraphPatch.GetGnode(i);
			UpdateGraphNode(gnode.GirlInfo.Girlid, gnode.State);
			SetMyGirlInfo(gnode.GirlInfo);
		}

		if (br.HasRewardInfo)
			ApplyReward(br.RewardInfo);

		if (br.HasClearRec && br.ClearRec.HasRewardInfo) {
   			ApplyReward(br.ClearRec.RewardInfo);
		}
        
        ApplyUserInfo(br.UserInfo);
        
        GameEvent.Instance.onUserdataChange();

		battleResult = _battleResult;
	  	_battleResult = null;
		
		Trace("ApplyBattleResult:Elapsed: " + stopWatch.ElapsedTicks / ticks + " sec.");
	}
		
#endregion
	
#region raceinfo & raceinfo utils
	
	/// <summary>
	/// Each index lookup below is a linear search that returns -1 when nothing matches.
	/// </summary>
	private int GetZoneIndex(RaceZones.Builder ub, int zoneId)
	{
		for (int i = 0; i < ub.RaceZoneCount; i++) {
			if (ub.GetRaceZone(i).ZoneId == zoneId) {
				return i;
			}
		}
		return -1;
	}
	
	private int GetRaceIndex(RaceZoneInfo zone, int raceId) {
		for (int i = 0; i < zone.RaceCount; i++) {
			if(zone.GetRace(i).RaceId == raceId) {
				return i;
			}
		}                 
		return -1;
	}

	private int GetEventRaceRewardIndex(RaceZoneInfo zone, int rewardId) {
		for (int i = 0; i < zone.RewardInfoCount; i++) {
			if(zone.GetRewardInfo(i).RewardId == rewardId) {
				return i;
			}
		}
		return -1;
	}
		
	/// <summary>
	/// Counts battle areas of the event race type in the SSEventRace table.
	/// </summary>
	public int GetEventRaceZoneCount()
	{
		S_BattleTable table = SSEventRace.GetBattleTable();
		int countOfTable = table.BattleAreaCount;
		int count = 0;
		for (int i = 0; i < countOfTable; i++) {
			S_BattleArea area = table.GetBattleArea(i);
			if (area.BattleType == (int)BATTLE_TYPE.BT_EVENT_RACE) {
				count++;
			}
		}
		
		return count;
	}
	
	
	//비긴과 보스만 등장하면 출력하도록 한다.
	public bool GetIsStartable(int zoneID)
	{
		// zoneID is passed to GetRaceZone as a position in RaceZones. A zone with its boss cleared
		// or with Progress 100 is always startable. Otherwise the zone is startable when some
		// non-tutorial race with a boss has no clear flag or is still coming soon.
		RaceZoneInfo zoneInfo = Instance.user.RaceZones.GetRaceZone(zoneID);
		if (zoneInfo.BossCleared || zoneInfo.Progress == 100) {
			return true;
		}

		for (int i = 0; i < zoneInfo.RaceCount; i++) {
			if (!zoneInfo.GetRace(i).HasBoss) {
				continue;
			}
			
			if (zoneInfo.GetRace(i).IsTutorialRace) {
				continue;
			}

			// 레이스 리스트는 나오도록 변경
			if (!zoneInfo.GetRace(i).ClearRec.HasFlag || 
				zoneInfo.GetRace(i).State == (int)RS_RACE_STATE.RSRACE_ST_COMING_SOON)
			{
				return true;
			}
		}
		return false;
	}
	
	public S_Race GetSRaceWithRaceIndex(int zoneID, int raceIndex)
	{
		// Battle areas are looked up by the zone id plus 50000, so zone 3 reads area 50003.
		// Returns null when no race has the index.
		S_BattleArea battleArea = GetBattleArea(zoneID+50000);
		for (int j = 0; j < battleArea.RaceCount; j++) {
			var race = battleArea.GetRace(j);
			if (race.RaceIndex == raceIndex)
				return race;
		}		
		return null;
	}
	
	public List<S_Race> GetSRaceTableWithRaceType(int zoneID, int raceType)
	{
		List<S_Race> returnList = new List<S_Race>();
		S_BattleArea battleArea = GetBattleArea(zoneID+50000);
		for (int j = 0; j < battleArea.RaceCount; j++) {
			var race = battleArea.GetRace(j);
			if (race.RaceType == raceType)
				returnList.Add(race);
		}		
		return returnList;
	}
	
	public long GetNumCore()
	{
		long numCore = 0L;
		
		// Sums StackNum over CELL-type items in itemArray, which holds only one item per Pos.
		foreach (var pinfo in itemArray) {
			ItemInfo info = pinfo.Value;
			if (info.Itemtype == (int)ITEM_ID_GENERATE_BASE.CELL) {
				numCore += info.StackNum;
			}
		}
		return numCore;
	}
	
	public TrackInfo GetRaceTrack(TrackInfo t)
	{
		// The theme, lighting and loop values come from t, then the stored track is merged on top,
		// so any of those fields the stored track sets overrides the ones from t.
		TrackInfo.Builder b = TrackInfo.CreateBuilder();
		b.SetThema(t.Thema).SetLightingIndex(t.LightingIndex).SetLooped(t.Looped);
		TrackInfo ti = GetTrack(t.TrackId);	
		return b.MergeFrom(ti).Build();
	}
	
	/// <summary>
	/// Messages are immutable, so every zone edit below copies the zone into a builder, changes it,
	/// and writes it back at the same index of the RaceZones builder.
	/// </summary>
	void DeleteRace(RaceZones.Builder ub, int zIdx, int rIdx)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.RaceList.Remove(b.GetRace(rIdx));
		ub.SetRaceZone(zIdx, b.Build());
	
	}
	
	void AddRace(RaceZones.Builder ub, int zIdx, RaceInfo raceInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.AddRace(raceInfo);
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	void SetRace(RaceZones.Builder ub, int zIdx, int rIdx, RaceInfo raceInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.SetRace(rIdx, raceInfo);
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	void MergeRace(RaceZones.Builder ub, int zIdx, int rIdx, RaceInfo raceInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		RaceInfo ri = b.GetRace(rIdx);
		// Fields set in raceInfo overwrite the stored race; repeated fields are appended rather
		// than replaced.
		b.SetRace(rIdx, ri.ToBuilder().MergeFrom(raceInfo).Build());
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	void MergeZone(RaceZones.Builder ub, int zIdx, RaceZoneInfo b)
	{
		// Protobuf merge appends repeated fields, so the reward lists are cleared first to be
		// replaced by b's lists. Locked is cleared too, so it ends up unset unless b sets it.
		RaceZoneInfo.Builder a = ub.GetRaceZone(zIdx).ToBuilder();
		a.ClearLocked();
		a.ClearRewardInfo();
		a.ClearRewardToReceive();
		a.MergeFrom(b);
		ub.SetRaceZone(zIdx, a.Build());
	}
	
	void DeleteEventRaceReward(RaceZones.Builder ub, int zIdx, int rIdx)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.RewardInfoList.Remove(b.GetRewardInfo(rIdx));
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	void AddEventRaceReward(RaceZones.Builder ub, int zIdx, EventRaceRewardInfo rewardInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.AddRewardInfo(rewardInfo);
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	void SetEventRaceReward(RaceZones.Builder ub, int zIdx, int rIdx, EventRaceRewardInfo rewardInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		b.SetRewardInfo(rIdx, rewardInfo);
		ub.SetRaceZone(zIdx, b.Build());
	}
	
	
	void MergeEventRaceReward(RaceZones.Builder ub, int zIdx, int rIdx, EventRaceRewardInfo rewardInfo)
	{
		RaceZoneInfo.Builder b = ub.GetRaceZone(zIdx).ToBuilder();
		EventRaceRewardInfo eri = b.GetRewardInfo(rIdx);
		b.SetRewardInfo(rIdx, eri.ToBuilder().MergeFrom(rewardInfo).Build());
		ub.SetRaceZone(zIdx, b.Build());
	}
	
#endregion

	/// <summary>
	/// The stack is cleared before the push, so it never holds more than this one reward.
	/// </summary>
	public void StackRewardForEffect(RewardInfo rewardInfo)
	{
		rewardStack.Clear();
		rewardStack.Push(rewardInfo);
	}
	
	// 그외에 받아오는 addRewardInfo는 모두 여기서 초기화됨.
	public void ApplyReward(RewardInfo rewardInfo)
	{		
		// Each rewarded car is stored and its id is added to the NEW_CAR_ARRAY preference string.
		for (int i = 0; i < rewardInfo.CarInfoCount; i++) {
			CarInfo newCarInfo = rewardInfo.GetCarInfo(i);
			SetCarInfo(newCarInfo, true);
            
            PlayerPrefs.SetString("NEW_CAR_ARRAY", CommonFunction.InsertIntToIntString(newCarInfo.Carid,PlayerPrefs.GetString("NEW_CAR_ARRAY"), true));            
		}

		if (rewardInfo.HasUserInfo) {
			ApplyUserInfo(rewardInfo.UserInfo);
		}
            
        for (int i = 0; i < rewardInfo.UpdateGirlInfoCount; i++) {
            Instance.SetMyGirlInfo(rewardInfo.GetUpdateGirlInfo(i));
        }
        
        // Items are applied first, and the part indexes are then rebuilt so later lookups include
        // the new items.
        ApplyItemInfo(rewardInfo.ItemInfoList);
        Instance.RehashItemInfo();
	}

	public void GachaEffectReward(Action<bool> onComplete, bool isResultPopupSkip, bool isShowContainer, int containerGrade)
	{
		// Plays the effect for the car at carGachaIndex, passing onComplete on as the effect's
		// completion callback.
		if (carGachaIndex < carGachaReward.CarInfoCount) {
			CarInfo newCarInfo = carGachaReward.GetCarInfo(carGachaIndex);
			if (newCarInfo != null) {
				StoreResultCellData cell = new StoreResultCellData(newCarInfo, 0);
				EffectManager.Instance.GachaEffectStart(cell, null, onComplete, true, true, containerGrade);
			}
		}
	}

	/// <summary>
	/// Completion step for multi-car gacha. Without a skip, it moves to the next car and plays it
	/// until every car has been shown; with 3 cars, indices 0, 1 and 2 play and index 3 stops. A
	/// skip instead shows one popup listing all the cars and sends the gacha notification when that
	/// popup closes.
	/// </summary>
	public void NextEffectReward(bool isSkip)
	{
		if (isSkip) {
			Trace ("SKIP");
			// 카 가챠인 경우, 결과 팝업 처리.
			List<StoreResultCellData> popCars = new List<StoreResultCellData> ();
			for (int i = 0; i < carGachaReward.CarInfoCount; i++) {
                popCars.Add(new StoreResultCellData(carGachaReward.GetCarInfo(i), 0));
			}
			PopupManager.GetInstance().AddStoreResultPopup(popCars, (bool s) => { Instance.notifyListener.SelectiveNotify((int)NTFID.NUID_GACHA); }, false);
		} else {
			// 카 가챠인 경우, 다음 카 배출 처리.
			carGachaIndex++;
			if (carGachaIndex < carGachaReward.CarInfoCount) {
				GachaEffectReward(NextEffectReward, true, true, carGachaReward.ContainerGrade);
			}
		}
	}
	
	public void EffectReward(RewardInfo reward, Action<bool> onComplete, bool isResultPopupSkip, bool isContainer, int containerGrade)
	{
		// More than one car starts the step-by-step chain, with NextEffectReward as the callback.
		// Otherwise at most one car cell is built, from the last car if there is one.
		if (reward.CarInfoCount > 1) {
			carGachaReward = reward;
			carGachaIndex = 0;
			GachaEffectReward(NextEffectReward, true, true, carGachaReward.ContainerGrade);
		} else {
			StoreResultCellData carCell = null;
			for (int i = 0; i < reward.CarInfoCount; i++) {
                carCell = new StoreResultCellData(reward.GetCarInfo(i), 0);
			}

			var itemCellList = new List<StoreResultCellData> ();
			for (int i = 0; i < reward.ItemInfoCount; i++) {
				var itemInfo = reward.GetItemInfo(i);
				var sPartInfo = GetParts(itemInfo.Itemtype);
				// An item with no part definition and a DeltaNum explicitly set to 0 is left out
				// of the effect.
				if (sPartInfo == null && reward.GetItemInfo(i).HasDeltaNum && reward.GetItemInfo(i).DeltaNum == 0) {
					continue;
				}
				if (itemInfo != null) {
					itemCellList.Add(new StoreResultCellData(itemInfo));
				}
			}	
			
			EffectManager.Instance.GachaEffectStart(carCell, itemCellList.ToArray(), onComplete, isResultPopupSkip, isContainer, containerGrade);
			itemCellList.Clear();
		}
	}

	public void EffectReward(IList<ItemInfo> itemList, Action<bool> onComplete, bool isResultPopupSkip, bool isContainer, int containerGrade)
	{
		// The array matches the list's length and order, so a null entry leaves a null slot at the
		// same position.
		StoreResultCellData[] itemCellArray = new StoreResultCellData[itemList.Count];

		int index = 0;
		foreach (var itemInfo in itemList) {
			if (itemInfo != null) {
				itemCellArray[index] = new StoreResultCellData(itemInfo);
			}
			
			index++;
		}
		
		EffectManager.Instance.GachaEffectStart(null, itemCellArray, onComplete, isResultPopupSkip, isContainer, containerGrade);
	}
}
