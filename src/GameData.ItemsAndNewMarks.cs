/*
 * Answers queries on the player's data and updates it. That data lives in `user`, a
 * protocol-buffer message that is never edited in place: each change builds a modified copy
 * through ToBuilder and assigns it back to `user`. ApplyGirlMemory copies girl memories into
 * `girlMemoryMap` and `girlMemoryCompleteCnt`, which the memory lookups and progress figures read,
 * while UpdateGirlMemory only sends a request to the server. Item helpers classify items by type
 * range, table category or part-table lookup, and choose icon paths from that classification.
 * "New" marks for items, parts, cars and girls are kept as id lists in PlayerPrefs, and new gifts
 * live in `newGiftKeyDic`, which MakeGiftKey loads and SaveGiftKey writes back.
 */
using System;
using Google.ProtocolBuffers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class GameData : MetaData {
		
	/// <summary>
	/// Scans the user's property set in order and returns the first entry whose name matches
	/// exactly, or null when none does.
	/// </summary>
	public CharProperty GetProperty(string name) {
		for (int i = 0; i < this.user.PropertySet.PropertyCount; i++) {
			CharProperty ret = this.user.PropertySet.GetProperty(i);
			if (ret.PropertyName.Equals(name)) {
				return ret;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The three typed getters share GetProperty and return the caller's default only when no
	/// property has that name; otherwise they return that property's field for the requested type
	/// as stored.
	/// </summary>
	public int GetPropertyInt(string name, int def = 0) {
		CharProperty ret = GetProperty(name);
		return ret != null ? ret.Nvalue : def;
	}
	
	public double GetPropertyTime(string name, double def = 0) {
		CharProperty ret = GetProperty(name);
		return ret != null ? ret.Tvalue : def;
	}
		
	public string GetPropertyString(string name, string def = null) {
		CharProperty ret = GetProperty(name);
		return ret != null ? ret.Svalue : def;
	}
			
	#region GirlMemory
	/// <summary>
	/// Looks up the cache built by ApplyGirlMemory in two steps, girl id then memory id. It returns
	/// null when either step misses, so callers cannot tell an unknown girl from a memory with no
	/// state.
	/// </summary>
	public MemoryState GetGirlMemoryState(int girlid, int memid) {
		// < girlid, <memid, flag>>
		if (!girlMemoryMap.ContainsKey(girlid))
			return null;

		if (!girlMemoryMap[girlid].ContainsKey(memid))
			return null;
		
		return girlMemoryMap[girlid][memid];
	}
	
	public void ApplyGirlMemory(GirlMemorySet memorySet) {
		// Replaces the whole memory set on the user message, then rebuilds the cache from the
		// stored copy rather than from the argument.
		MsgUserData.Builder builder = GameData.Instance.user.ToBuilder();
		builder.SetGirlMemorySet(memorySet);
		GameData.Instance.user = builder.Build();
		
		
		// girlMemoryMap is rebuilt from scratch, while girlMemoryCompleteCnt is only overwritten
		// for each girl present in the new set.
		girlMemoryMap.Clear();
		memorySet = GameData.Instance.user.GirlMemorySet;
		for ( int n = 0; n < memorySet.GirlMemoryCount ; ++n ) {
		    GirlMemory gm = memorySet.GetGirlMemory ( n );
		    Dictionary<int, MemoryState> girlmemMap = new Dictionary<int, MemoryState>();
		    int count = 0;
		    for ( int i = 0; i < gm.MemoryCount ; ++i ) {
		        MemoryState ms = gm.GetMemory( i );
				// Only ids up to 80000 count toward completion; higher ids are still cached.
				// Example: ids 10001, 10002 and 90001 give a count of 2 and three cached states.
				if ( ms.Id <=80000 ) 
					count++;
		        // Dictionary.Add throws if a girl lists the same memory id twice, and the Add
		        // below throws if the set repeats a girl id.
		        girlmemMap.Add ( ms.Id, ms );
		    }
		    girlMemoryMap.Add ( gm.Girlid, girlmemMap );
			girlMemoryCompleteCnt[gm.Girlid] = count;
		}
	}
	
	/// <summary>
	/// Completion ratio: the cached completed count divided by the combined sizes of the Greeting,
	/// Dating and Occasion memory sets. Example: 6 completed against 4 + 5 + 3 = 12 gives 0.5. A
	/// girl with no cache entry gets 0.
	/// </summary>
	public float GetGirlMemoryProgress(int girlid) {
		if (!girlMemoryCompleteCnt.ContainsKey(girlid))
			return (0.0f);
		// The slot bounds are required out arguments but are not used here; each call overwrites
		// them.
		int startGslot, endGslot;
		int countA = GetMemorySet(girlid, "Greeting",	out startGslot, out endGslot);
		int countB = GetMemorySet(girlid, "Dating",		out startGslot, out endGslot);
		int countC = GetMemorySet(girlid, "Occasion",	out startGslot, out endGslot);

		
		int total = countA + countB + countC;
		
		int current = girlMemoryCompleteCnt[girlid];
		
		// The cast makes this a float division, so a total of zero yields infinity or NaN instead
		// of throwing.
		return (float)current/total;
	}
	
	/// <summary>
	/// The first slot of the girl's "Complete" set holds the reward definition; an empty set gives
	/// null.
	/// </summary>
	public S_GirlMemory GetGirlMemoryCompleteReward(int girlid) {
		int start, end;
		
		int count = GetMemorySet(girlid, "Complete", out start, out end);
		if (count <= 0)
			return null;//no reward
		
		return girlMemoryTable.GetGirlMemory(start);
	}

	
	/// <summary>
	/// Returns the player's state for the completion reward, or null when there is no reward or no
	/// state for it yet.
	/// </summary>
	public MemoryState GetGirlMemoryCompleteRewardState(int girlid) {
		S_GirlMemory sreward = GetGirlMemoryCompleteReward(girlid);
		if (sreward == null)
			return null;
		return GetGirlMemoryState(girlid, sreward.Id);
	}
	
	/// <summary>
	/// Records that memory scene girlScript was seen under mode fm by sending the combined flag to
	/// the server; the local cache is not touched here. A request goes out only when the memory has
	/// no state yet or the flag gains a new bit.
	/// </summary>
	public void UpdateGirlMemory
	( int girlid
	, string girlScript
	, int fm
	) {
		int FmMask = 0;
		// Values 1 to 6 map to bit 1 << (fm - 1); any other value adds no bit.
		switch( fm ) {
		  case 1:  FmMask = 1;		break;
		  case 2:  FmMask = 2;		break;
		  case 3:  FmMask = 4;		break;
		  case 4:  FmMask = 8;		break;
		  case 5:  FmMask = 16;		break;
		  case 6:  FmMask = 32;		break;
		}
		
		int gMemoryID = GetGirlMemoryId(girlid, girlScript);
		// Zero means the script has no memory id, so nothing is recorded.
		if ( gMemoryID == 0 ) return;
		
		MemoryState ms = GetGirlMemoryState(girlid, gMemoryID);
		// Keeps the bits already stored. Example: a stored flag of 5 with fm 2 gives 7, which
		// differs, so it is sent; with fm 3 the mask 4 leaves 5, so no request is made.
		FmMask = (ms == null ? 0 : ms.FmFlag) | FmMask;
		
		if (	   ms == null
		   || FmMask != ms.FmFlag
		   ) {
		
			// The request carries only this girl and this single memory, with the merged flag and
			// the script name.
			Session.Instance._.Send ( 
				 MsgUpdateGirlMemoryReq.CreateBuilder()
				 	. SetGirlMemorySet
				 	( GirlMemorySet.CreateBuilder()
				 	  .AddGirlMemory ( GirlMemory.CreateBuilder()
				 	                   . SetGirlid(girlid)
				 	                   . AddMemory ( MemoryState.CreateBuilder()
				 	                                 . SetId(gMemoryID)
				 	                                 . SetFmFlag(FmMask)
													 .SetMemoryName(girlScript)
				 	                               )
				 	                 )
				 	 ).Build()
			);
			// Shows a network loading dialog for up to 10 seconds and calls NetworkTimeout(false)
			// if it expires.
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate{NetworkTimeout(false);});
		}
	}
		
	/// <summary>
	/// True when any memory in the slot range GetMemorySet returns for a null set name has
	/// RewardState 2; the range is scanned from start inclusive to end exclusive.
	/// </summary>
	public bool IsGift(int _girlId) {		
		int startGSlot, endGSlot;		
		Instance.GetMemorySet (_girlId, null, out startGSlot, out endGSlot);
		
		for ( int i = startGSlot; i < endGSlot; i++ ) {
			S_GirlMemory sMemory = Instance.girlMemoryTable.GetGirlMemory (i);
			MemoryState memState = Instance.GetGirlMemoryState (_girlId, sMemory.Id); // memory id
			
			if ( memState != null && memState.RewardState == 2)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// True as soon as any girl node in the graph passes IsGift; a missing graph gives false.
	/// </summary>
	public bool IsGiftAllGirl()
	{
		GGraph gGraph = Instance.user.Ggraph;

		if(gGraph == null) return false;
		
		for(int i = 0; i < gGraph.GnodeCount; i++)
		{
			if(IsGift(gGraph.GetGnode(i).GirlInfo.Girlid)) return true;
		}

		return false;
	}
	#endregion
	
	public bool GetIsCarItem(ItemInfo itemInfo)
	{
		// Car items are recognised by item type alone, from 10000 to 19999.
		if (itemInfo.Itemtype >= 10000 && itemInfo.Itemtype < 20000) 
			return true;
		return false;
	}
	
	public bool GetIsPartsItem(ItemInfo itemInfo)
	{
		// An item counts as a part when the part table has an entry for its type; itemInfo must
		// not be null here.
		return (GetParts(itemInfo.Itemtype) != null);
	}	
	
	public bool GetIsDecalItem(ItemInfo itemInfo)
	{
		if (itemInfo == null)
			return false;
		
		// Resolves the item's table definition and classifies it by category through the S_Item
		// overload.
		S_Item sItem = GetItemType (itemInfo.Itemtype);
		return GetIsDecalItem (sItem);
	}
	
	/// <summary>
	/// Gifts are the items of category 613; a null item is not a gift.
	/// </summary>
	public bool GetIsGift(S_Item sItem)
	{
		if (sItem != null)
			return sItem.Category == 613;
		return false;
	}

	public bool GetIsDecalItem(S_Item sItem)
	{
		if (sItem == null)
			return false;
		// Decals are categories 621 through 625 inclusive.
		return sItem.Category >= 621 && sItem.Category <= 625;
	}	

	public bool GetIsGirl(int girlID)
	{
		// Girl ids run from 20101 up to 29999.
		if ( 20101 <= girlID && girlID < 30000 )
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Gets the item texture.
	/// </summary>
	/// <returns>The item texture.</returns>
	public Texture GetItemTexture(ItemInfo itemInfo)
	{
		// The order of the checks decides the icon. Cars get no texture; parts use the part
		// table's icon under Image/PartsIcons; decals use "decal_" plus the item's Resources under
		// Image/DecalUI; everything else goes to the S_Item overload. A null item gives null.
		Texture itemTexture = null;
		if (itemInfo != null)
		{
			if (GetIsCarItem(itemInfo))
				return null;
			else if (GetIsPartsItem(itemInfo))
			{
				S_Part sPart = GetParts(itemInfo.Itemtype);
				if (sPart != null)
					itemTexture = ResourceManager.Instance.Load("Image/PartsIcons/" + sPart.IconImg) as Texture;
			}
			else if (GetIsDecalItem(itemInfo))
			{
				S_Item sItem = GetItemType (itemInfo.Itemtype);
				if (sItem != null)
					itemTexture = ResourceManager.Instance.Load("Image/DecalUI/decal_" + sItem.Resources) as Texture;
			}
			else
			{
				S_Item sItem = GetItemType (itemInfo.Itemtype);
				itemTexture = GetItemTexture(sItem);
			}
		}
		
		return itemTexture;
	}

	public Texture GetItemTexture(S_Item sItem)
	{
		Texture itemTexture = null;
		if (sItem != null)
		{
			// Categories 612 to 616 are girl items whose Resources field holds a girl-item type
			// number, so their icon comes from the girl-item table; int.Parse throws if Resources
			// is not numeric.
			if(sItem.Category == 612||
			   sItem.Category == 615||
			   sItem.Category == 613||
			   sItem.Category == 616||
			   sItem.Category == 614)
			{
				S_GirlItemInfo sGirlItemInfo = GetSGirlItemInfo(int.Parse(sItem.Resources));
				itemTexture = GetGirlItemTexture(sGirlItemInfo);
			}
			else
				itemTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sItem.ItemIcon) as Texture;
		}
				
		return itemTexture;
	}
	
	/// <summary>
	/// Resolves the owned girl item's table entry by ItemType and passes it to the S_GirlItemInfo
	/// overload; a null argument gives null.
	/// </summary>
	public Texture GetGirlItemTexture(GirlItemInfo girlItemInfo)
	{
		Texture itemTexture = null;
		
		if(girlItemInfo != null)
		{
			S_GirlItemInfo sGirlItemInfo = GetSGirlItemInfo (girlItemInfo.ItemType);
			itemTexture = GetGirlItemTexture(sGirlItemInfo);
		}
			
		return itemTexture;
	}
	
	public Texture GetGirlItemTexture(S_GirlItemInfo sGirlItemInfo)
	{
		Texture itemTexture = null;
		
		if(sGirlItemInfo != null)
		{
			// Icons load from Image/GirlItemIcon using the table entry's Icon name.
			itemTexture = ResourceManager.Instance.Load("Image/GirlItemIcon/" + sGirlItemInfo.Icon) as Texture;
		}
				
		return itemTexture;
	}
	
	/// <summary>
	/// An owned girl item is equipped when its ItemId sits in any of the owning girl's six slots:
	/// dress, special dress, or accessory 1 to 4. The owner comes from the table entry's GirlId.
	/// Items without an ItemId, unknown types and unowned girls all return false.
	/// </summary>
	public bool GetIsGirlItemEquipped(GirlItemInfo girlItemInfo)
	{
		if(girlItemInfo != null)
		{
			S_GirlItemInfo sGirlItemInfo = GetSGirlItemInfo (girlItemInfo.ItemType);
			
			if(sGirlItemInfo != null)
			{
				int girlId = sGirlItemInfo.GirlId;
				MyGirlInfo myGirlInfo = GetMyGirlInfo(girlId);
				
				if(myGirlInfo != null)
				{
					if (girlItemInfo.HasItemId && myGirlInfo.DressSlot == girlItemInfo.ItemId)
						return true;
					if (girlItemInfo.HasItemId && myGirlInfo.SpecialDressSlot == girlItemInfo.ItemId)
						return true;
					if (girlItemInfo.HasItemId && myGirlInfo.AccessorySlot1 == girlItemInfo.ItemId)
						return true;
					if (girlItemInfo.HasItemId && myGirlInfo.AccessorySlot2 == girlItemInfo.ItemId)
						return true;
					if (girlItemInfo.HasItemId && myGirlInfo.AccessorySlot3 == girlItemInfo.ItemId)
						return true;
					if (girlItemInfo.HasItemId && myGirlInfo.AccessorySlot4 == girlItemInfo.ItemId)
						return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// True when any item the player owns for this girl has a table slot listed in slotArray,
	/// comparing enum values to Slot as ints. An unowned girl returns false.
	/// </summary>
	public bool GetGirlHasSpecificSlotInGirlItem(int girlID, params S_GirlItemInfo.Types.GIRLITEM_SLOT[] slotArray)
	{
		MyGirlInfo myGirlInfo = GetMyGirlInfo (girlID);
		if (myGirlInfo != null)
		{
			List<GirlItemInfo> girlItemList = GetGirlItemInfoList (girlID);
			foreach (GirlItemInfo girlItemInfo in girlItemList)
			{
				S_GirlItemInfo sGirlItemInfo = GetSGirlItemInfo(girlItemInfo.ItemType);
				
				if (sGirlItemInfo != null)
				{
					foreach (var item in slotArray) 
					{
						if ((int)item == sGirlItemInfo.Slot)
							return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Runs the same slot test against every item the table defines for the girl, owned or not, and
	/// does not check that the player has the girl.
	/// </summary>
	public bool GetGirlHasSpecificSlotInSGirlItem(int girlID, params S_GirlItemInfo.Types.GIRLITEM_SLOT[] slotArray)
	{
		List<S_GirlItemInfo> sGirlItemInfoList = GetSGirlItemInfoList (girlID);
		
		foreach (S_GirlItemInfo sGirlItemInfo in sGirlItemInfoList)
		{			
			foreach (var item in slotArray) 
			{
				if ((int)item == sGirlItemInfo.Slot)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Splits a cumulative experience total into a level, the leftover experience and the fraction
	/// of the next level. Each pass subtracts the current level's requirement while the remainder
	/// covers it, so every requirement must be positive for the loop to end. Example with
	/// requirements 100, 150, 200: a total of 300 becomes 200 at level 2, then 50 at level 3, and
	/// stops because 50 &lt; 200, giving level 3, exp 50, percent 0.25. A null part gives level 1
	/// and zeros.
	/// </summary>
	public void PartsTotalExpToLevelAndCurrentExp(S_Part sPart, int totalExp, out int level, out int exp, out float expPercent)
	{
		level = 1;
		exp = 0;
		expPercent = 0f;
		if (sPart != null)
		{
			S_PartLevel sPartLevel = Instance.GetPartLevel (sPart, level);
			for (;
					(totalExp >= sPartLevel.Exp);
					sPartLevel = Instance.GetPartLevel (sPart, level))
			{
				totalExp -= sPartLevel.Exp;
				level++;
			}
			exp = totalExp;
			expPercent = (float)exp / sPartLevel.Exp;  
		}
	}
	
	/// <summary>
	/// The inverse of the method above: sums the requirements of levels 1 to level minus 1 and adds
	/// exp. Example: level 3 with exp 50 and requirements 100 and 150 gives 300. A null part gives
	/// 0.
	/// </summary>
	public int PartsLevelAndCurrentExpToTotalExp(S_Part sPart, int level, int exp)
	{
		int totalExp = 0;
		if (sPart != null)
		{
			for (int i = 1; i < level; i++)
			{
				S_PartLevel sPartLevel = Instance.GetPartLevel(sPart, i);
				totalExp += sPartLevel.Exp;
			}
			totalExp += exp;
		}
		
		return totalExp;
	}

	public void SaveSortType(string sortID, int sortType)
	{
		// Stores the sort type as its decimal string under the caller's key.
		PlayerPrefs.SetString(sortID, sortType.ToString());
	}
	
	public int GetNumGarageEmptySlot()
	{
		// Garage capacity minus owned cars; the result is negative when more cars are held than
		// the garage size.
		return Instance.user.UserInfo.GarageSize - Instance.user.Cars.CarInfoCount;
	}

	public int GetNumPartsInventoryEmptySlot()
	{
		int partsInventoryMaxNum = Instance.user.UserInfo.PartsSlotNum;
		int partsItemNum = 0;
		
		foreach (KeyValuePair< int, ItemInfo > entry in Instance.itemArray) 
		{
			ItemInfo itemInfo = entry.Value;
			// Only unequipped parts (Equipindex 0 or less) take up parts-inventory space.
			if (Instance.GetIsPartsItem(itemInfo) && itemInfo.Equipindex <= 0) 
			{
				partsItemNum ++;
			}
		}

		return partsInventoryMaxNum - partsItemNum;
	}

	public int GetNumItemInventoryEmptySlot()
	{
		int itemInventoryMaxNum = Instance.user.UserInfo.ItemSlotNum;
		int itemInventoryNum = 0;

		foreach (KeyValuePair< int, ItemInfo > entry in Instance.itemArray) 
		{
			ItemInfo itemInfo = entry.Value;
			// Everything in itemArray that is neither a part nor a decal counts against the item
			// inventory.
			if (!Instance.GetIsPartsItem (itemInfo) && !Instance.GetIsDecalItem(itemInfo))
			{
				itemInventoryNum ++;
			}
		}
		
		return itemInventoryMaxNum - itemInventoryNum;
	}
	
	/// <summary>
	/// Free girl-item slots: capacity minus the owned items that are not equipped, where each
	/// filled slot removes one item from the count. Example: 8 owned with the dress and two
	/// accessories equipped leaves 5 unequipped, so 10 slots give 5. An unowned girl gives 0.
	/// </summary>
	public int GetNumGirlItemInventoryEmptySlot(int girlID)
	{
		MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
		List<GirlItemInfo> myGirlItemInfoList = GetGirlItemInfoList(girlID);
		
		if (myGirlInfo != null)
		{
			int girlItemCnt = myGirlItemInfoList.Count;
			if (myGirlInfo.DressSlot > 0)
				girlItemCnt--;
			if (myGirlInfo.SpecialDressSlot > 0)
				girlItemCnt--;
			if (myGirlInfo.AccessorySlot1 > 0)
				girlItemCnt--;
			if (myGirlInfo.AccessorySlot2 > 0)
				girlItemCnt--;
			if (myGirlInfo.AccessorySlot3 > 0)
				girlItemCnt--;
			if (myGirlInfo.AccessorySlot4 > 0)
				girlItemCnt--;
			
			return myGirlInfo.GirlItemSlotNum - girlItemCnt;			
		}
		
		return 0;
	}

	/// <summary>
	/// Counts this item plus every item reached by following Group links. Example: A groups to B, B
	/// to C, and C has no group, giving 3. The chain must end, since a loop would recurse without
	/// limit.
	/// </summary>
	public int GetGirlItemCountIncludeGrouped(S_GirlItemInfo sGirlItemInfo)
	{
		int itemCnt = 0;
		if (sGirlItemInfo != null)
		{
			itemCnt = 1; // Self
			if (sGirlItemInfo.HasGroup && sGirlItemInfo.Group > 0)
			{
				itemCnt += GetGirlItemCountIncludeGrouped(GetSGirlItemInfo(sGirlItemInfo.Group));
			}
		}
		return itemCnt;
	}

	/// <summary>
	/// Prunes the three stored new-mark lists so they hold only ids the player still has: items
	/// that are neither parts nor decals, cars, and parts.
	/// </summary>
	public void OnNewItemChange()
	{
		int[] newItemArray = CommonFunction.StringToIntArray (PlayerPrefs.GetString ("NEW_ITEM_ARRAY"));
		foreach (var val in newItemArray) 
		{
			if (!CheckNewItemInItemArray(val)) 
			{
				// Each deletion rereads the stored string, so removals made in one pass build on
				// each other.
				PlayerPrefs.SetString("NEW_ITEM_ARRAY", CommonFunction.DeleteIntFromIntString(val, PlayerPrefs.GetString ("NEW_ITEM_ARRAY")));
			}
		}
		
		int[] newCarArray = CommonFunction.StringToIntArray (PlayerPrefs.GetString ("NEW_CAR_ARRAY"));
		foreach (var val in newCarArray) {
			if (!CheckNewCar(val)) 
			{
				PlayerPrefs.SetString("NEW_CAR_ARRAY", CommonFunction.DeleteIntFromIntString (val, PlayerPrefs.GetString ("NEW_CAR_ARRAY")));
			}
		}
		
		int[] newPartsArray = CommonFunction.StringToIntArray (PlayerPrefs.GetString ("NEW_PARTS_ARRAY"));
		foreach (var val in newPartsArray) {
			if (!CheckNewParts(val)) {
				PlayerPrefs.SetString("NEW_PARTS_ARRAY", CommonFunction.DeleteIntFromIntString (val, PlayerPrefs.GetString ("NEW_PARTS_ARRAY")));
			}
		}
	}	

	/// <summary>
	/// Matches ids against Itemid, not item type, and skips parts and decals.
	/// </summary>
	bool CheckNewItemInItemArray(int val)
	{
		foreach (KeyValuePair< int, ItemInfo > entry in Instance.itemArray) 
		{
			ItemInfo itemInfo = entry.Value;
			if (!Instance.GetIsPartsItem(itemInfo) && !Instance.GetIsDecalItem(itemInfo) && val == itemInfo.Itemid)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Cars match by Carid in the user's car list.
	/// </summary>
	bool CheckNewCar(int val)
	{
		foreach (CarInfo car in Instance.user.Cars.CarInfoList) 
		{
			if (car.Carid == val)
				return true;
		}
		return false;
	}
	
	bool CheckNewParts(int val)
	{
		foreach (KeyValuePair< int, ItemInfo > entry in Instance.itemArray) 
		{
			ItemInfo item = entry.Value;
			if (Instance.GetIsPartsItem(item) && val == item.Itemid)
				return true;
		}
		return false;
	}
		
	/// <summary>
	/// Loads new-gift marks from PlayerPrefs into newGiftKeyDic, then deletes the stored key, so
	/// the dictionary is the live copy until SaveGiftKey writes it back. The format is "girlId
	/// giftId giftId /girlId giftId /": within each entry split on '/', the first space-separated
	/// number is the girl and the rest are gifts.
	/// </summary>
	public void MakeGiftKey() 
	{
		if (!PlayerPrefs.HasKey(newGiftArrayKey) ) 
			 return;		
		
		string arrayString = PlayerPrefs.GetString( newGiftArrayKey );
		string girlSeparator = "/";
		string idSeparator = " ";
		
		string [] girlEntries = arrayString.Split ( girlSeparator.ToCharArray() );
		foreach ( string girlEntry in girlEntries ) {
			// Parsing stops at the first empty entry, which the trailing '/' written by
			// SaveGiftKey produces; an empty entry earlier in the string also ends parsing.
			if ( girlEntry == string.Empty ) break;
			
			string [] idStrings = girlEntry.Split ( idSeparator.ToCharArray() );
			
			List<int> itemList = new List<int> ();
			int key = -1;
			foreach ( string idString in idStrings ) {
				// In the same way, the trailing space ends each entry; int.Parse throws on any
				// token that is not a number.
				if ( idString == string.Empty ) break;
				
				if ( key == -1 ) key = int.Parse( idString );
				else itemList.Add ( int.Parse(idString) );
			}
			
			// A girl already in the dictionary keeps her existing list, and the stored list is
			// dropped.
			if ( !newGiftKeyDic.ContainsKey(key) )
				newGiftKeyDic.Add ( key, itemList );
		}
		
		PlayerPrefs.DeleteKey ( newGiftArrayKey );
	}
	
	/// <summary>
	/// Reads only the in-memory marks, so MakeGiftKey must have loaded them first.
	/// </summary>
	public bool GetIsNewGift(int girlID, int giftID)
	{
		List<int> itemList = null;
		if (newGiftKeyDic.TryGetValue(girlID, out itemList))
		{
			if (itemList.Contains(giftID)) return true;
		}
		return false;
	}
	
	/// <summary>
	/// True only when the girl has an entry holding at least one gift.
	/// </summary>
	public bool DoesGirlHaveNew(int girlID)
	{
		List<int> itemList = null;
		if (newGiftKeyDic.TryGetValue(girlID, out itemList))
		{
			if (itemList.IsNullOrEmpty()) return false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Writes newGiftKeyDic in the format MakeGiftKey reads, and deletes the key when the
	/// dictionary is empty. Example: {20101: [5, 7]} produces "20101 5 7 /".
	/// </summary>
	public void SaveGiftKey()
	{
		if (newGiftKeyDic.IsNullOrEmpty()) { PlayerPrefs.DeleteKey( newGiftArrayKey ); return; }
		
		string saveString = null;
		// A null value is written first; the full string replaces it below.
		PlayerPrefs.SetString( newGiftArrayKey, saveString );
		
		foreach ( KeyValuePair<int, List<int> > pair in newGiftKeyDic )
		{
			saveString += pair.Key.ToString() +" ";
			
			foreach ( int value in pair.Value )
				saveString += value.ToString()+" ";
			saveString += "/";
		}
		
		PlayerPrefs.SetString( newGiftArrayKey, saveString );
	}
	
	/// <summary>
	/// Adds one gift mark without duplicates and saves the whole dictionary immediately.
	/// </summary>
	public void AddGiftToNewGiftArray(int girlID, int giftID)
	{
		List<int> giftList = null; 
		if (newGiftKeyDic.TryGetValue(girlID, out giftList))
		{
			if (!giftList.Contains(giftID))
			{	
				giftList.Add(giftID);
				// Assigns back the same list instance already held in the dictionary.
				newGiftKeyDic[girlID] = giftList;
				
			}
		}
		else
		{
			List<int> newGiftList = new List<int>();
			newGiftList.Add(giftID);
			newGiftKeyDic.Add(girlID, newGiftList);
		}
		
		SaveGiftKey();
	} 
	
	/// <summary>
	/// TryGetValue replaces the placeholder list. A girl left with no gifts is removed, so
	/// DoesGirlHaveNew turns false. The dictionary is saved whether or not anything changed.
	/// </summary>
	public void RemoveItemFromNewGiftArray(int girlID, int giftID)
	{
		List<int> giftList = new List<int>();
		if (newGiftKeyDic.TryGetValue(girlID, out giftList))
		{
			giftList.Remove(giftID);
			if(giftList.IsNullOrEmpty()) 
				newGiftKeyDic.Remove(girlID);
		}
		SaveGiftKey();
	}
	
	/// <summary>
	/// Reads the id's last character as a one-digit rarity, so an id ending in 3 gives 3. A null id
	/// gives -1; an empty id or a last character that is not a digit throws.
	/// </summary>
	public int GetRarityAtGirlUpgradeItem(string itemID)
	{
		if (itemID == null)
			return -1;
		string lastChar = itemID[itemID.Length-1].ToString();
		return int.Parse(lastChar);
	}
	
	/// <summary>
	/// Reads the raw PlayerPrefs string under the gift key instead of newGiftKeyDic, and matches
	/// giftID against the ints CommonFunction.StringToIntArray returns for it.
	/// </summary>
	public bool GetIsNewGift(int giftID)
	{
		int[] itemArray = CommonFunction.StringToIntArray( PlayerPrefs.GetString(newGiftArrayKey) );
		
		foreach (int value in itemArray)
		{
			if (giftID == value) return true;
		}
		
		return false;
	}
	
	public void AddItemToNewItemArray(ItemInfo itemInfo )	
	{		
		// Decals never get a new mark; parts and other items go to separate lists.
		if (GetIsDecalItem(itemInfo))
			return;
		
		string stringID = GetIsPartsItem(itemInfo) ? "NEW_PARTS_ARRAY" : "NEW_ITEM_ARRAY";
		
		PlayerPrefs.SetString(stringID, 
		                      CommonFunction.InsertIntToIntString((int)itemInfo.Itemid, PlayerPrefs.GetString(stringID), true)); 
	}
	
	public void RemoveItemFromNewItemArray(ItemInfo itemInfo )
	{
		// Chooses the list with the same parts test as AddItemToNewItemArray.
		string stringID = GetIsPartsItem(itemInfo) ? "NEW_PARTS_ARRAY" : "NEW_ITEM_ARRAY";
		
		PlayerPrefs.SetString(stringID, 
		                      CommonFunction.DeleteIntFromIntString((int)itemInfo.Itemid, PlayerPrefs.GetString(stringID)));
	} 
	public bool CheckShopShow(S_StoreItem sitem)
	{
		// Store items with ShopRelease 0 always show; others show only when their id is listed in
		// the "shopRelease" constant.
		if(sitem.ShopRelease == 0)return true;
		if(Instance.GetVConstIncludeNumber("shopRelease", sitem.Id) )return true;
		return false;
	}
	
	public bool GetItemIsNewItem(ItemInfo itemInfo)
	{
		// True when the item's Itemid appears in the list for its kind.
		string stringID = GetIsPartsItem(itemInfo) ? "NEW_PARTS_ARRAY" : "NEW_ITEM_ARRAY";
		
		int[] newItemArray = CommonFunction.StringToIntArray (PlayerPrefs.GetString (stringID));
		
		foreach (var val in newItemArray) 
		{
			if (val == itemInfo.Itemid)
				return true;
		}
		return false;
	}
		
	/// <summary>
	/// Number of parts recorded for the car in partOfCar; 0 for a null car or one with no entry.
	/// </summary>
	public int GetNumPartsOnCar(CarInfo carInfo)
	{
		if (carInfo == null)
			return 0;
		
		int count = 0;
		Dictionary<int, ItemInfo> slotDataMap = null;
		if (Instance.partOfCar.TryGetValue(carInfo.Carid, out slotDataMap))
		{
			count = slotDataMap.Count;
		}
		
		return count;
	}
	
	public void AddNewGirl(int girlID)
	{
		// Marks a girl as new in NEW_GIRL_ARRAY; GetIsNewGirl reads that list and DeleteNewGirl
		// removes the mark.
		PlayerPrefs.SetString("NEW_GIRL_ARRAY",
		                      CommonFunction.InsertIntToIntString(girlID, PlayerPrefs.GetString("NEW_GIRL_ARRAY"), true));
	}
	
	public bool GetIsNewGirl(int girlID)
	{
		int[] newGirlArray = CommonFunction.StringToIntArray (PlayerPrefs.GetString ("NEW_GIRL_ARRAY"));
		
		foreach (var val in newGirlArray) 
		{
			if (val == girlID)
				return true;
		}
		return false;
	}
	
	public void DeleteNewGirl(int girlID)
	{
		PlayerPrefs.SetString("NEW_GIRL_ARRAY",
		                      CommonFunction.DeleteIntFromIntString(girlID, PlayerPrefs.GetString("NEW_GIRL_ARRAY")));		

	}
	
	/// <summary>
	/// Clears all new-mark lists along with several other stored UI keys, including the last played
	/// zone and popup flags.
	/// </summary>
	public void DeleteAllNewMarkInfo()
	{
		PlayerPrefs.DeleteKey ( "LAST_PLAYED_ZONEID" );
		PlayerPrefs.DeleteKey ( newGiftArrayKey );
		PlayerPrefs.DeleteKey ( "NEW_PARTS_ARRAY" );
		PlayerPrefs.DeleteKey ( "NEW_ITEM_ARRAY" );
		PlayerPrefs.DeleteKey ( "NEW_CAR_ARRAY" );
		
		PlayerPrefs.DeleteKey ( "NEW_GIRL_ARRAY" );
		PlayerPrefs.DeleteKey ( "NoticeReopen" );
		PlayerPrefs.DeleteKey ( "FirstChangeGirlPopup" );
		PlayerPrefs.DeleteKey ( "StoreEventPopup" );
		PlayerPrefs.DeleteKey ( "MoveMarket" );
	}
	
	public void DeleteAllNewMemoryInfo()
	{
		// Deletes the "NewBadge" key of each basic girl that has table data.
		List<int> girlIdList = GetBasicGirlIDList();
		foreach (int girlID in girlIdList)
		{
			S_GirlInfo sGirlInfo = Instance.GetBasicSGirlInfo(girlID);
			if (sGirlInfo != null)
			{
				PlayerPrefs.DeleteKey("NewBadge" + sGirlInfo.Id);
			}
		}
	}
	
	public void CheckUnusedNewMark()
	{
	}
	
	// subset MyGirlInfo과 new MyGirlInfo를 merge
	public void SetMyGirlInfo(MyGirlInfo gi) {
		
		//기존 CritInfo를 개별로 merge해야 한다
		Dictionary <int, GirlExpansionCritInfo> expansionCritInfolDic = new Dictionary<int, GirlExpansionCritInfo>();	
		
		
		// 기본 필드 Missing issue를 방지하기 위해 기본 MyGirlInfo를 Copy해서 돌려준다.
		for ( int i = 0 ; i < this.user.MyGirls.MyGirlInfoCount ; ++i ) {
		
			// Merges a partial MyGirlInfo gi into the stored entry with the same Girlid, or
			// appends gi when there is none. Protocol-buffer MergeFrom overwrites scalar fields
			// that are set but appends repeated ones. So repeated lists that gi carries are
			// cleared first to be replaced, and expansion crit entries are merged one by one by
			// Critid.
			MyGirlInfo nowInfo = this.user.MyGirls.GetMyGirlInfo ( i );
			if (nowInfo.Girlid == gi.Girlid ) 
			{
				
				MyGirlInfo	oldInfo = this.user.MyGirls.GetMyGirlInfo(i);
				// Starts from the stored entry so fields that gi leaves unset keep their values.
				MyGirlInfo.Builder newInfo = oldInfo.ToBuilder();
								
				expansionCritInfolDic.Clear(); // 재활용
				
				//DatingState clear
				
				if ( gi.DatingStateCount > 0 ) {
				    // Without this step, MergeFrom would append gi's dating states to the old
				    // ones.
				    newInfo.ClearDatingState ( );
				}
				
				if ( gi.UnlockCritOverrideCount > 0 ) {
				    newInfo.ClearUnlockCritOverride ();
				}
				
				// Example: stored crits 1 and 2 with incoming crits 2 and 3 give 1, 2 (old merged
				// with new) and 3. The Add throws if the stored list repeats a Critid.
				if ( gi.GirlExpansionCritInfoCount > 0 ) {
					for ( int k =0 ; k < newInfo.GirlExpansionCritInfoCount; k ++ ) {
						GirlExpansionCritInfo expansionCrit = newInfo.GetGirlExpansionCritInfo(k);
						expansionCritInfolDic.Add( expansionCrit.Critid , expansionCrit);
					}
														
					for ( int j = 0 ; j < gi.GirlExpansionCritInfoCount; j ++ ) {
						GirlExpansionCritInfo expansionCrit = gi.GetGirlExpansionCritInfo(j);						
						if(expansionCritInfolDic.ContainsKey(expansionCrit.Critid)) {		
							// Merges field by field, so a partial incoming crit keeps the stored
							// values of fields it leaves unset.
							GirlExpansionCritInfo newExpansionCrit = 
							expansionCritInfolDic[expansionCrit.Critid]
							.ToBuilder().MergeFrom(expansionCrit).Build();
							
							expansionCritInfolDic[expansionCrit.Critid] = newExpansionCrit;
						}
						else {							
							expansionCritInfolDic.Add(expansionCrit.Critid, expansionCrit);
						}
					}														
				}//if ( gi.GirlExpansionCritInfoCount
								
				// FmBoost 처리...
				if ( gi.HasFmBoost ) {
				    // Cleared so gi's boost replaces the old one instead of being merged into it.
				    newInfo.ClearFmBoost();
				}
				
				//Merge
				newInfo.MergeFrom(gi);
				
					
				// MergeFrom has just appended gi's crits to the stored list, so the list is
				// rebuilt from the merged dictionary in its enumeration order.
				if (expansionCritInfolDic.Count > 0) {
					newInfo.ClearGirlExpansionCritInfo();
					foreach (KeyValuePair<int, GirlExpansionCritInfo> pair in expansionCritInfolDic) {						
						newInfo.AddGirlExpansionCritInfo(pair.Value);
					}

				}
				
				// Rebuilds the girl list and the user message with the new entry at the same
				// index.
				this.user = this.user.ToBuilder ()
							.SetMyGirls( this.user.MyGirls
							             .ToBuilder()
							             .SetMyGirlInfo( i, newInfo.Build() )
							             ).Build();
				
				// Change listeners run on both the update path and the append path.
				this.OnUserdataChange();
	
				return;
			}
		}//for
		
		this.user = this.user.ToBuilder ()
				.SetMyGirls( this.user.MyGirls
				             .ToBuilder()
				             .AddMyGirlInfo ( gi )
				           ).Build();
		this.OnUserdataChange();
	}
	
	// !!! Effect는 병합한다.
	public void SetCarInfo(CarInfo ci, bool bMerge = true) {
		
		// Replaces or appends a car by Carid. With bMerge true, the stored effects are cleared
		// first so ci's effect list replaces them; with false, MergeFrom appends ci's effects to
		// the stored ones. Other fields set in ci overwrite the stored values. Unlike
		// SetMyGirlInfo, this method does not call OnUserdataChange.
		for ( int i = 0 ; i < this.user.Cars.CarInfoCount ; ++i ) {
			CarInfo nowInfo = this.user.Cars.GetCarInfo(i);
			if (nowInfo.Carid == ci.Carid ) {
				
				
				CarInfo.Builder carInfoBuilder = nowInfo.ToBuilder();

				if (bMerge) {
					carInfoBuilder = carInfoBuilder.ClearCarEffect();
				}
				
				CarInfo updatedCarInfo = carInfoBuilder.MergeFrom(ci).Build();
				
				this.user = this.user.ToBuilder().SetCars ( this.user.Cars.ToBuilder().SetCarInfo(i, updatedCarInfo) ).Build();
				
				return;
			}
		}
		// A car not yet held marks its type in collectionMap before being appended.
		collectionMap[ci.Cartype] = true;
		this.user = this.user.ToBuilder().SetCars ( this.user.Cars.ToBuilder().AddCarInfo(ci) ).Build();
	}
	
	/// <summary>
	/// Returns a copy of toInfo whose effects are exactly fromInfo's; nothing is stored.
	/// </summary>
	public CarInfo ApplyCarEffect ( CarInfo fromInfo, CarInfo toInfo ) {		
	    // toInfo 에 Effect가 setting 되어 있던 것을 clear 한다.
	    CarInfo.Builder tempCarBuilder = toInfo.ToBuilder ( ).ClearCarEffect ( );		
	    foreach ( CarEffect carEffect in fromInfo.CarEffectList ) {
			tempCarBuilder.AddCarEffect ( carEffect );
	    }
	    return tempCarBuilder.Build ( );
	}
	
	// 실시간으로 Bonus Car Info를 갱신해주는 함수.
	public void SetBonusCar(CarInfo carInfo){
		// Keeps a reference to the given car as the current bonus car.
		levelMaxBonusCar = carInfo;
	}

	/// <summary>
	/// Searches the user's dating places by id in order; null when absent.
	/// </summary>
	public DatingPlaceInfo GetDatingPlaceInfo ( int placeID ) {
		for ( int i = 0 ; i < Instance.user.DateZone.PlaceCount ; ++i ) {
			DatingPlaceInfo datingPlaceInfo = Instance.user.DateZone.GetPlace ( i );
		    if ( datingPlaceInfo.Placeid == placeID )
		        return datingPlaceInfo;
		}
		
		return null;
	}
		
	/// <summary>
	/// Looks up each owned place's table entry and returns the first place whose ticket id matches.
	/// </summary>
	public DatingPlaceInfo GetDatingPlaceByTicketId(int ticketID){

		for( int i = 0; i < Instance.user.DateZone.PlaceCount; i++){
		
				DatingPlaceInfo datingPlaceInfo = Instance.user.DateZone.GetPlace(i);

				S_DatingPlace sDatingPlaceInfo = Instance.GetDatingPlace(datingPlaceInfo.Placeid);
				
				if(sDatingPlaceInfo.Ticketid == ticketID)
					return datingPlaceInfo;
		}
		
		return null;
	}

	
	/// <summary>
	/// Returns the girl's dating state for a place, or null when the girl is not owned or has no
	/// state for it.
	/// </summary>
	public DatingState GetDatingState ( int girlID, int placeID ) {
		MyGirlInfo myGirlInfo = GetMyGirlInfo ( girlID );
		
		if (myGirlInfo != null) {
			for ( int i = 0 ; i < myGirlInfo.DatingStateCount ; ++i ) {
				DatingState datingState = myGirlInfo.GetDatingState ( i );
			    if ( datingState.Placeid == placeID )
		        	return datingState;
		   }
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first graph node for the girl, or null.
	/// </summary>
	public GNode GetGirlGNode(int girlID)
	{
		GGraph gGraph = user.Ggraph;
		for (int i = 0; i < gGraph.GnodeCount; i++)
		{
			GNode gNode = gGraph.GetGnode(i);
			if (gNode.GirlInfo.Girlid == girlID)
				return gNode;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sets the state on every node for the girl, then rebuilds the graph into the user message; an
	/// unknown girl leaves the graph unchanged.
	/// </summary>
	public void UpdateGraphNode(int girlid, int state){
		GGraph.Builder gBuilder = user.Ggraph.ToBuilder();
		for(int i = 0; i < gBuilder.GnodeCount; i++)
		{
			GNode gnode = gBuilder.GetGnode(i);

			if(gnode.GirlInfo.Girlid == girlid){
				gnode = gnode.ToBuilder().SetState(state).Build();
				gBuilder.SetGnode(i, gnode);
			}
		}
		user = user.ToBuilder().SetGgraph(gBuilder.Build()).Build();	
	}
}
