/*
 * Part of GameData that applies the server's user data message, keeps achievements, notices,
 * announcements and store prices in step with it, and computes car and passenger stat bonuses.
 * ApplyUserDataChange replaces the cached user message, rebuilds the maps derived from it
 * (collections, achievements, items), notifies listeners and then picks the next scene from the
 * tutorial completion value and the scene now loaded. Announcements wait in announceList, ordered
 * by priority, and a single named coroutine drains them into notice popups when a place filter is
 * set. Stat methods start from zeroed CarAttributes and add each enabled source through
 * CommonFunction.SumAttributes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameData : MetaData
{
	/// <summary>
	/// Counts gold-store entries that are not disabled and whose item category is anything but
	/// COIN; with no GOLD entry in storeMap the list stays empty and the result is 0.
	/// </summary>
	public int GetStoreMapCashCount()
	{
		int cashCount = 0;
		List<S_StoreItem> goldStoreItems = new List<S_StoreItem>();
		if (Instance.storeMap.ContainsKey((int)StoreType.GOLD))
		{
			goldStoreItems = Instance.storeMap[(int)StoreType.GOLD];
		}
		for (int i = 0; i < goldStoreItems.Count; i++)
		{
			S_StoreItem storeItem = goldStoreItems[i];
			if (Instance.disabledStoreItem.ContainsKey(storeItem.Id))
			{
				continue;
			}
			if (storeItem.ItemType != (int)InsideEnums.ITEM_CATEGORY.COIN)
			{
				cashCount++;
			}
		}
		return cashCount;
	}

	/// <summary>
	/// Returns true while effectCount is above zero.
	/// </summary>
	public bool CheckBackButton()
	{
		if (effectCount > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The order of steps matters: user must be replaced before SortMyAchievement and the rehash
	/// calls, which read it, and the derived maps are rebuilt before onUserdataChange fires so
	/// listeners see consistent data.
	/// </summary>
	public void ApplyUserDataChange(MsgUserData msg)
	{
		// Cleared first so the collection map reflects only the collections in the new message and
		// none left from a previous login.
		collectionMap.Clear();
		user = msg;
		daygift = msg.Daygift;
		if (msg.HasPackageGift)
		{
			packageReward = msg.PackageGift;
		}
		if (msg.SpotSaleCount > 0)
		{
			SetSpotSaleInfo(msg.SpotSaleList);
		}
		ApplyGirlMemory(msg.GirlMemorySet);
		SortMyAchievement();
		RehashItemInfo();
		MakeGirlItemInfoDictionary();
		// Each collection id in the message is recorded as a key, which is what HasCarRecord looks
		// up.
		for (int i = 0; i < user.Collections.CollectionCount; i++)
		{
			collectionMap[user.Collections.GetCollection(i)] = true;
		}
		GameEvent.Instance.onUserdataChange();
		if (msg.HasScript)
		{
			eventInMainSubsceneScriptSet = msg.Script;
		}
		Session.Instance.OnLogined();
		if (msg.HasStoreSet)
		{
			ApplyStoreSet(msg.StoreSet);
		}
		if (msg.HasMyWorldTour && msg.MyWorldTour.HasTourHistory)
		{
			GameEvent.onTourNumChange(msg.MyWorldTour.TourHistory.Version);
		}
		ApplyTutorialStep(msg.UserInfo.Completion);
		// A completion value of 1 takes over scene routing and returns early. Normal devices send
		// a battle start request with race type 7 under a 10-second network loading dialog whose
		// callback disconnects the session. Low-memory devices play the prologue once per install,
		// tracked by a PlayerPrefs flag, and go straight to BeginScene after that.
		if (msg.UserInfo.Completion == 1)
		{
			if (!IsLowMemoryDevice)
			{
				Session.Instance._.Send(MsgBattleStartReq.CreateBuilder().SetRaceType(7).Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
				{
					Session.Instance.Disconnect();
				});
				return;
			}
			string prologueState = PlayerPrefs.GetString("Prologue", string.Empty);
			// The flag comparison ignores case, so any casing of the stored value counts as
			// already played.
			if (string.Compare("Complete", prologueState, System.StringComparison.OrdinalIgnoreCase) != 0)
			{
				PlayerPrefs.SetString("Prologue", "Complete");
				GameObject prologueObject = new GameObject("Prologue");
				prologueObject.AddComponent<LowMemoryPrologue>();
				return;
			}
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0f, delegate
			{
			}, CommonFunction.GetRandomLoadingTip(13));
			SceneLoader.Instance.LoadScene("BeginScene");
			return;
		}
		// Inside the race scenes nothing changes scene. Elsewhere, an already loaded BeginScene
		// just switches to the main subscene, and any other scene loads BeginScene behind a gauge
		// loading dialog.
		if (!Application.loadedLevelName.Equals("Survival") && !Application.loadedLevelName.Equals("Battle") && !Application.loadedLevelName.Equals("BattleStage"))
		{
			if (Application.loadedLevelName.Equals("BeginScene"))
			{
				MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MAIN);
			}
			else
			{
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0f, delegate
				{
				}, CommonFunction.GetRandomLoadingTip(13));
				SceneLoader.Instance.LoadScene("BeginScene");
			}
		}
	}

	/// <summary>
	/// Copies the memory list, sorts it by ascending Id and writes it back slot by slot, so ids
	/// [5,2,9] become [2,5,9]. The count does not change, so every SetMemory index is in range. The
	/// messages are immutable, so user is rebuilt with the new set.
	/// </summary>
	public void SortMyAchievement()
	{
		MyMemorySet.Builder builder = user.MyMemorySet.ToBuilder();
		List<MyMemoryState> sortedMemories = new List<MyMemoryState>();
		foreach (MyMemoryState memory in user.MyMemorySet.MemoryList)
		{
			sortedMemories.Add(memory);
		}
		sortedMemories.Sort((MyMemoryState v1, MyMemoryState v2) => v1.Id.CompareTo(v2.Id));
		for (int i = 0; i < sortedMemories.Count; i++)
		{
			builder.SetMemory(i, sortedMemories[i]);
		}
		builder.Build();
		user = user.ToBuilder().SetMyMemorySet(builder.Build()).Build();
	}

	/// <summary>
	/// Merges incoming achievement states by Id: a match in the current set is replaced in place,
	/// anything else is appended, and the whole set is re-sorted. Matches are searched in the set
	/// as it was before the merge, so two incoming entries with the same new Id are both appended.
	/// </summary>
	public void ApplyMyAchievement(MyMemorySet memSet)
	{
		MyMemorySet.Builder builder = user.MyMemorySet.ToBuilder();
		for (int i = 0; i < memSet.MemoryCount; i++)
		{
			bool found = false;
			for (int j = 0; j < user.MyMemorySet.MemoryCount; j++)
			{
				if (user.MyMemorySet.MemoryList[j].Id == memSet.MemoryList[i].Id)
				{
					found = true;
					builder.SetMemory(j, memSet.MemoryList[i]);
					break;
				}
			}
			if (!found)
			{
				builder.AddMemory(memSet.MemoryList[i]);
			}
		}
		builder.Build();
		user = user.ToBuilder().SetMyMemorySet(builder.Build()).Build();
		SortMyAchievement();
	}

	/// <summary>
	/// Drops the connection and reloads the Entry scene whatever the argument.
	/// </summary>
	public void NetworkTimeout(bool isAction = false)
	{
		Session.Instance.Disconnect();
		Application.LoadLevel("Entry");
	}

	/// <summary>
	/// While IsFirstNoticePopup is set, shows the first notice that passes IsOpenCheckNoticeReopen
	/// and stores its index so NextNoticePopup can continue after it. If none qualifies, the guest
	/// warning runs on every fifth such call: with the counter at 0, 5, 10 and so on, the
	/// first-notice phase also ends. The counter rises only on calls that show no notice.
	/// </summary>
	public void OpenNoticePopup()
	{
		if (IsFirstNoticePopup)
		{
			for (int i = 0; i < Instance.user.NoticeInfo.NoticeCount; i++)
			{
				NoticeContent notice = user.NoticeInfo.GetNotice(i);
				if (IsOpenCheckNoticeReopen(notice))
				{
					PopupManager.GetInstance().AddNoticePopup(notice);
					noticePopupIndex = i;
					return;
				}
			}
		}
		if (FirstNoticePopupCount % 5 == 0)
		{
			IsFirstNoticePopup = false;
			LoginGuestWarn();
		}
		FirstNoticePopupCount++;
	}

	/// <summary>
	/// Starts the spot-sale popup sequence only when at least one spot sale entry exists.
	/// </summary>
	public void ShowNPUPopup()
	{
		if (spotSaleInfo != null && spotSaleInfo.Count >= 1)
		{
			StartCoroutine(IShowNPUPopup());
		}
	}

	/// <summary>
	/// GetAchievementByCond supplies an inclusive index range. achList stays null when the
	/// condition is unknown and is an empty list when every index in the range resolves to null.
	/// </summary>
	public void GetMyAchListByCond(int conID, out int sIndex, out int eIndex, out List<MyMemoryState> achList)
	{
		sIndex = 0;
		eIndex = 0;
		achList = null;
		if (!GetAchievementByCond(conID, out sIndex, out eIndex))
		{
			return;
		}
		achList = new List<MyMemoryState>();
		for (int i = sIndex; i <= eIndex; i++)
		{
			MyMemoryState myAchievement = GetMyAchievement(i);
			if (myAchievement != null)
			{
				achList.Add(myAchievement);
			}
		}
	}

	/// <summary>
	/// True only when every index in the inclusive range has an achievement with State above 1. A
	/// missing entry counts as incomplete; for range 3..5 all three must qualify.
	/// </summary>
	public bool IsCompleteAchCond(int condID)
	{
		int sIndex = 0;
		int eIndex = 0;
		int completeCount = 0;
		if (!GetAchievementByCond(condID, out sIndex, out eIndex))
		{
			return false;
		}
		for (int i = sIndex; i <= eIndex; i++)
		{
			MyMemoryState myAchievement = GetMyAchievement(i);
			if (myAchievement != null && myAchievement.State > 1)
			{
				completeCount++;
			}
		}
		return completeCount == eIndex - sIndex + 1;
	}

	/// <summary>
	/// Looks for any state exactly equal to 2, a narrower test than the State above 1 used by
	/// IsCompleteAchCond.
	/// </summary>
	public bool HasCompleteAchievement()
	{
		for (int i = 0; i < user.MyMemorySet.MemoryCount; i++)
		{
			if (user.MyMemorySet.MemoryList[i].State == 2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows one popup per spot sale entry, in list order, and waits for each to close before
	/// opening the next. Entries whose store item cannot be found are skipped, but the original
	/// index is still passed to the popup.
	/// </summary>
	private IEnumerator IShowNPUPopup()
	{
		for (int i = 0; i < spotSaleInfo.Count; i++)
		{
			S_StoreItem itemInfo = Instance.GetStoreItem(spotSaleInfo[i].StoreItemId);
			if (itemInfo != null)
			{
				Popup popup = PopupManager.GetInstance().AddNPUPopup(itemInfo, i);
				while (!popup.isClosing)
				{
					yield return null;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Continues the notice sequence after noticePopupIndex. Returns 0 when another notice was
	/// shown and -1 when the list is exhausted. In that case, if the main subscene is active, the
	/// first-notice phase also ends with the guest warning.
	/// </summary>
	public int NextNoticePopup()
	{
		for (int i = noticePopupIndex + 1; i < user.NoticeInfo.NoticeCount; i++)
		{
			NoticeContent notice = user.NoticeInfo.GetNotice(i);
			if (IsOpenCheckNoticeReopen(notice))
			{
				PopupManager.GetInstance().AddNoticePopup(notice);
				noticePopupIndex = i;
				return 0;
			}
		}
		MainsceneUIManager instance = MainsceneUIManager.GetInstance();
		if (instance != null && instance.GetCurrentSubSceneType() == SUB_SCENES.MAIN)
		{
			FirstNoticePopupCount++;
			IsFirstNoticePopup = false;
			LoginGuestWarn();
		}
		return -1;
	}

	/// <summary>
	/// Picks the clear point indexed by the zone's ClearCount, clamped to the last entry: with 3
	/// points and ClearCount 5 the index is 2. Returns 0 when either argument is null or there are
	/// no points.
	/// </summary>
	public int GetRaceZoneClearPoint(S_BattleArea sBattleArea, RaceZoneInfo raceZoneInfo)
	{
		int result = 0;
		if (sBattleArea != null && raceZoneInfo != null && sBattleArea.ZoneClearPointCount > 0)
		{
			result = sBattleArea.GetZoneClearPoint(Mathf.Min(sBattleArea.ZoneClearPointCount - 1, raceZoneInfo.ClearCount));
		}
		return result;
	}

	/// <summary>
	/// Zone ids are one-based, so zone 1 reads entry 0. A zone counts as cleared when its State is
	/// above 2.
	/// </summary>
	public bool GetIsRaceZoneCleared(int zoneID)
	{
		RaceZoneInfo raceZone = user.RaceZones.GetRaceZone(zoneID - 1);
		if (raceZone != null)
		{
			return raceZone.State > 2;
		}
		return false;
	}

	/// <summary>
	/// Plays the scripts attached to the battle result one by one, waiting on IsProcessing after
	/// each run, then plays the result's own script. The track theme defaults to 1 and selects the
	/// background used by the peevish scripts. Script names are matched case-insensitively as
	/// substrings.
	/// </summary>
	public IEnumerator IRunBattleResultScripts()
	{
		if (battleResult != null)
		{
			ScriptManager.Instance.Reset();
			ScriptManager.Instance.SetSwallowTouch(true);
			int thema = 1;
			if (battleResult.HasTrack && battleResult.Track.HasThema)
			{
				thema = battleResult.Track.Thema;
			}
			string raceBGString = GetRaceBGString(thema);
			for (int i = 0; i < battleResult.CallScriptCount; i++)
			{
				CallScript callScript = battleResult.GetCallScript(i);
				// A peevish-condition script first runs a background change on its own, then shows
				// a notice popup for the length of the girl's script and closes it afterwards. A
				// peevish-clear script queues the background change, the girl's entry, focus and
				// its own script, and runs them together.
				bool isPeevishCond = callScript.Name.ToLower().Contains("date_peevish_condition");
				bool isPeevishClear = callScript.Name.ToLower().Contains("date_end_peevish_clear");
				if (isPeevishCond)
				{
					ScriptManager.Instance.LoadScript("CHANGE", null, raceBGString);
					ScriptManager.Instance.RunScript(false);
					while (ScriptManager.Instance.IsProcessing)
					{
						yield return null;
					}
					Popup peevishPopup = null;
					if (isPeevishCond)
					{
						peevishPopup = PopupManager.GetInstance().AddNoButtonCommonSPopup(NoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", Instance.GetGameText("peevish_girl_popup_title"), Instance.GetGameText("peevish_girl_popup_notice"), null, new Vector3(250f, 60f));
					}
					ScriptManager.Instance.LoadScript(callScript.Girlid, callScript.Name, callScript.FmLevel, true);
					ScriptManager.Instance.RunScript(false);
					while (ScriptManager.Instance.IsProcessing)
					{
						yield return null;
					}
					if (peevishPopup != null)
					{
						peevishPopup.Close(true);
					}
					continue;
				}
				if (isPeevishClear)
				{
					ScriptManager.Instance.LoadScript("CHANGE", null, raceBGString);
					ScriptManager.Instance.LoadScript("IN_L", null, callScript.Girlid.ToString(), "SYSTEM");
					ScriptManager.Instance.LoadScript("FOCUS_L");
					ScriptManager.Instance.LoadScript(callScript.Girlid, callScript.Name, callScript.FmLevel, true);
					ScriptManager.Instance.RunScript(false);
					while (ScriptManager.Instance.IsProcessing)
					{
						yield return null;
					}
					continue;
				}
				ScriptManager.Instance.LoadScript(callScript.Girlid, callScript.Name, callScript.FmLevel, true);
				ScriptManager.Instance.RunScript(false);
				while (ScriptManager.Instance.IsProcessing)
				{
					yield return null;
				}
			}
			// The manager is reset before and after so queued commands from the call scripts do
			// not carry into or out of the server-sent script.
			if (battleResult.HasScript)
			{
				ScriptManager.Instance.Reset();
				ScriptManager.Instance.OnMsgLoadScript(battleResult.Script, battleResult.State);
				while (ScriptManager.Instance.IsProcessing)
				{
					yield return null;
				}
				ScriptManager.Instance.Reset();
			}
		}
	}

	/// <summary>
	/// Shown only when the stored login type is GUEST; confirming opens the option popup.
	/// </summary>
	private void LoginGuestWarn()
	{
		if (PlayerPrefs.HasKey("LoginType") && PlayerPrefs.GetString("LoginType").Equals("GUEST"))
		{
			PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", Instance.GetGameText("login_guest_warn"), Instance.GetGameText("popup_common_ok"), delegate
			{
				PopupManager.GetInstance().AddOptionPopup(false);
			});
		}
	}

	/// <summary>
	/// Moves the index to the last notice so NextNoticePopup finds nothing further to show.
	/// </summary>
	public void FinishNoticePopup()
	{
		noticePopupIndex = Instance.user.NoticeInfo.NoticeCount - 1;
	}

	public void PrintTestLog(string logString)
	{
		Toast.LogNCrash.LogNCrash.SendInfo(logString);
	}

	/// <summary>
	/// Reads the map that ApplyUserDataChange rebuilds from the user's collections.
	/// </summary>
	public bool HasCarRecord(int carId)
	{
		if (collectionMap.ContainsKey(carId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads a host:port server address from the service properties, taking the part before the
	/// first colon as host and the part after it as port. Session and ServerInfo are updated only
	/// when the port parses as an integer; otherwise their previous values stay. It then registers
	/// the member number as the user id with the tracking binding.
	/// </summary>
	public void OnAfterHspLogin()
	{
		string strValue = null;
		if (serviceProperties != null)
		{
			strValue = serviceProperties.GetServerAddress((HSPServiceProperties.HSPServerName)10);
		}
		if (strValue != null)
		{
			string[] addressParts = strValue.Split(':');
			if (addressParts.Length > 1)
			{
				string host = addressParts[0];
				string portText = addressParts[1];
				int port = 0;
				if (int.TryParse(portText, out port))
				{
					ServerInfo.hostName = host;
					ServerInfo.port = port;
					Session.Instance.host = host;
					Session.Instance.port = port;
				}
			}
		}
		string serverAddress = (Instance.serviceProperties != null) ? Instance.serviceProperties.GetServerAddress((HSPServiceProperties.HSPServerName)10) : null;
		MATSDK.MATBinding.SetUserId(HSPCore.GetInstance().GetMemberNo().ToString());
	}

	/// <summary>
	/// Grades outside 1 to 6 give 0.
	/// </summary>
	public int GetMasteryCapacity(S_Car sCar)
	{
		switch (sCar.Grade)
		{
		case 1:
			return 60;
		case 2:
			return 120;
		case 3:
			return 200;
		case 4:
			return 310;
		case 5:
			return 460;
		case 6:
			return 630;
		default:
			return 0;
		}
	}

	public void LoadProductInfo()
	{
		StartCoroutine(ILoadProductInfo());
	}

	/// <summary>
	/// Clears cached prices, collects distinct store product ids from the item table and requests
	/// them in batches of 10, waiting for bReady after each full batch. With 25 ids, batches 0–9
	/// and 10–19 are awaited, and ids 20–24 are sent last without waiting. With exactly 20, the
	/// second batch is sent by the final branch.
	/// </summary>
	private IEnumerator ILoadProductInfo()
	{
		productPriceMap.Clear();
		productInfo = new GoogleProductInfoImpl();
		List<string> productIdList = new List<string>();
		S_ItemTable itemTable = Instance.GetItemTable();
		for (int i = 0; i < itemTable.StoreItemCount; i++)
		{
			S_StoreItem storeItem = itemTable.GetStoreItem(i);
			if (storeItem != null && storeItem.HasAosProductId && !productIdList.Contains(storeItem.AosProductId))
			{
				productIdList.Add(storeItem.AosProductId);
			}
		}
		int batchStart = 0;
		while (batchStart + 10 < productIdList.Count)
		{
			productInfo.LoadProductInfo(productIdList.GetRange(batchStart, 10));
			batchStart += 10;
			while (!productInfo.bReady)
			{
				yield return null;
			}
		}
		if (batchStart < productIdList.Count)
		{
			productInfo.LoadProductInfo(productIdList.GetRange(batchStart, productIdList.Count - batchStart));
		}
	}

	/// <summary>
	/// Prefers the store's price string for the product id. Otherwise it formats PriceRealMoney
	/// with group separators and a won sign, so 1200 becomes ₩1,200.
	/// </summary>
	public string GetPriceText(S_StoreItem sitem)
	{
		if (sitem.HasAosProductId && productPriceMap.ContainsKey(sitem.AosProductId))
		{
			return productPriceMap[sitem.AosProductId];
		}
		return "₩" + sitem.PriceRealMoney.ToString("#,##0");
	}

	/// <summary>
	/// Priority 0 always goes to the front. Any other priority is placed after every entry whose
	/// priority is at least its own, so [5,3,1] plus a 3 becomes [5,3,3,1] and equal priorities
	/// keep arrival order.
	/// </summary>
	public void PushAnnounce(Announce announce)
	{
		int insertIndex = 0;
		if (announce.Priority != 0)
		{
			insertIndex = 0;
			while (insertIndex < announceList.Count && announce.Priority <= announceList[insertIndex].Priority)
			{
				insertIndex++;
			}
		}
		announceList.Insert(insertIndex, announce);
		if (popPlaceFilter != Announce.Types.EnumPlace.NONE)
		{
			RunPopAnnounce();
		}
	}

	/// <summary>
	/// A filter other than NONE restarts draining the queue.
	/// </summary>
	public void SetAnnounceFilter(Announce.Types.EnumPlace placeFilter)
	{
		popPlaceFilter = placeFilter;
		if (popPlaceFilter != Announce.Types.EnumPlace.NONE)
		{
			RunPopAnnounce();
		}
	}

	/// <summary>
	/// The coroutine is started by name so that StopCoroutine with the same name can stop it, which
	/// keeps only one drain loop running.
	/// </summary>
	private void RunPopAnnounce()
	{
		StopPopAnnnouce();
		StartCoroutine("IPopAnnounce");
	}

	private void StopPopAnnnouce()
	{
		StopCoroutine("IPopAnnounce");
	}

	/// <summary>
	/// Before each entry, waits for any announcement already on screen to finish plus
	/// announceDelay. An entry is shown when its Place is 2 or equals the filter; shown entries are
	/// removed, and the index steps back so the next entry is not skipped. Entries for other places
	/// stay queued.
	/// </summary>
	private IEnumerator IPopAnnounce()
	{
		if (popPlaceFilter == Announce.Types.EnumPlace.NONE)
		{
			yield break;
		}
		PopupManager popupManager = PopupManager.GetInstance();
		if (popupManager != null)
		{
			for (int i = 0; i < announceList.Count; i++)
			{
				AnnounceNotice announceNotice = popupManager.GetPopup<AnnounceNotice>();
				if (announceNotice != null)
				{
					float time = announceNotice.GetLeftDuration() + announceDelay;
					yield return new WaitForSeconds(time);
				}
				Announce announce = announceList[i];
				if (announce.Place == 2 || announce.Place == (int)popPlaceFilter)
				{
					float duration = announce.HasDuration ? announce.Duration : announceDuration;
					popupManager.AddAnnounceNotice(announce.Text, duration);
					announceList.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Adds each source whose flag is set. The passenger normal bonus and the item bonus both also
	/// require GetPassengerNormalBonusAvailable. Parts and set effects are added even when the car
	/// itself is not found.
	/// </summary>
	public CarAttributes GetCarTotalAttribute(int carID, int passengerID, bool carAttr, bool partsAttr, bool passengerNormalBonus, bool passengerSpecialBonus = false, bool masteryAttr = false, bool useItemBonus = false)
	{
		CarAttributes carAttributes = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribCommon(0)
			.SetAttribDrift(0)
			.SetAttribMaxSpd(0)
			.SetAttribStability(0)
			.Build();
		CarInfo carInfo = GetCarInfo(carID);
		MyGirlInfo myGirlInfo = GetMyGirlInfo(passengerID);
		if (carAttr && carInfo != null)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, carInfo.Attributes);
		}
		if (partsAttr)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetPartsAttributesOnCar(carID));
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetSetEffectAttributes(carID));
		}
		if (masteryAttr && carInfo != null)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, carInfo.MasteryAttr);
		}
		if (GetPassengerNormalBonusAvailable(myGirlInfo, carInfo) && passengerNormalBonus)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetPassengerBonus(myGirlInfo.Girlid, carID));
		}
		if (useItemBonus && GetPassengerNormalBonusAvailable(myGirlInfo, carInfo))
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(myGirlInfo.Girlid));
		}
		return carAttributes;
	}

	/// <summary>
	/// Fixed mix of car base, parts, mastery, passenger bonus and item bonus; unlike the flagged
	/// overload, it never adds set effects.
	/// </summary>
	public CarAttributes GetCarTotalAttribute(int carID, int passengerID)
	{
		CarAttributes carAttributes = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribCommon(0)
			.SetAttribDrift(0)
			.SetAttribMaxSpd(0)
			.SetAttribStability(0)
			.Build();
		CarInfo carInfo = GetCarInfo(carID);
		MyGirlInfo myGirlInfo = GetMyGirlInfo(passengerID);
		if (carInfo != null)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, carInfo.Attributes);
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetPartsAttributesOnCar(carID));
		}
		if (carInfo != null)
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, carInfo.MasteryAttr);
		}
		if (GetPassengerNormalBonusAvailable(myGirlInfo, carInfo))
		{
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetPassengerBonus(myGirlInfo.Girlid, carID));
			carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(myGirlInfo.Girlid));
		}
		return carAttributes;
	}

	/// <summary>
	/// Sums every non-null part recorded for the car in partOfCar. A car with no entry yields empty
	/// attributes.
	/// </summary>
	private CarAttributes GetPartsAttributesOnCar(int carID)
	{
		CarAttributes carAttributes = CarAttributes.CreateBuilder().Build();
		Dictionary<int, ItemInfo> partsOnCar;
		if (partOfCar.TryGetValue(carID, out partsOnCar))
		{
			foreach (KeyValuePair<int, ItemInfo> part in partsOnCar)
			{
				ItemInfo partInfo = part.Value;
				if (partInfo != null)
				{
					carAttributes = CommonFunction.SumAttributes(carAttributes, partInfo.Attributes);
				}
			}
			return carAttributes;
		}
		return carAttributes;
	}

	/// <summary>
	/// Adds only the effects that carry an EAttr.
	/// </summary>
	public CarAttributes GetSetEffectAttributes(int carId)
	{
		CarAttributes carAttributes = CarAttributes.CreateBuilder().Build();
		CarInfo carInfo = GetCarInfo(carId);
		if (carInfo != null)
		{
			foreach (CarEffect carEffect in carInfo.CarEffectList)
			{
				if (carEffect.HasEAttr)
				{
					carAttributes = CommonFunction.SumAttributes(carAttributes, carEffect.EAttr);
				}
			}
			return carAttributes;
		}
		return carAttributes;
	}

	/// <summary>
	/// Each stat is totalAttr times the type's ratio, truncated by the int cast: 100 with a ratio
	/// of 0.25 gives 25. Common is left unset.
	/// </summary>
	public CarAttributes GetSetEffectAttrByType(int attrType, int totalAttr)
	{
		CarAttributes.Builder builder = CarAttributes.CreateBuilder();
		S_SetEffectType setEffectType = GetSetEffectType(attrType);
		builder.SetAttribAcc((int)(totalAttr * setEffectType.AttribAcc)).SetAttribDrift((int)(totalAttr * setEffectType.AttribDrift)).SetAttribMaxSpd((int)(totalAttr * setEffectType.AttribMaxSpd))
			.SetAttribStability((int)(totalAttr * setEffectType.AttribStability));
		return builder.Build();
	}

	/// <summary>
	/// The bonus requires both infos, a familiarity level of at least 2 unless the girl's rarity is
	/// expanded, an emotion other than 1 or 2, and a base rarity no higher than the car's grade.
	/// </summary>
	public bool GetPassengerNormalBonusAvailable(MyGirlInfo myGirlInfo, CarInfo carInfo)
	{
		if (myGirlInfo == null || carInfo == null)
		{
			return false;
		}
		int familiarityLevel = GetFamiliarityLevel(myGirlInfo.Girlid, myGirlInfo.Familiarity);
		if (!GetIsGirlLimitExpanded(myGirlInfo.Girlid) && familiarityLevel < 2)
		{
			return false;
		}
		int emotion = myGirlInfo.Emotion;
		if (emotion == 2 || emotion == 1)
		{
			return false;
		}
		S_Car carType = Instance.GetCarType(carInfo.Cartype);
		S_GirlInfo basicSGirlInfo = Instance.GetBasicSGirlInfo(myGirlInfo.Girlid);
		if (basicSGirlInfo.Rarity > carType.Grade)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Also requires bit 0x80 of ItemFlag.
	/// </summary>
	public bool GetPassengerSpecialBonusAvailable(MyGirlInfo myGirlInfo, CarInfo carInfo)
	{
		if (myGirlInfo == null || carInfo == null)
		{
			return false;
		}
		bool passengerNormalBonusAvailable = GetPassengerNormalBonusAvailable(myGirlInfo, carInfo);
		bool hasSpecialItem = (myGirlInfo.ItemFlag & 0x80) != 0;
		return passengerNormalBonusAvailable && hasSpecialItem;
	}

	/// <summary>
	/// Checks the current passenger against the current car; a PassengerGirl below 0 means no
	/// passenger.
	/// </summary>
	public bool GetPassengerBonusIsActivated()
	{
		if (user != null && user.UserInfo.HasPassengerGirl && user.UserInfo.PassengerGirl > -1)
		{
			MyGirlInfo myGirlInfo = GetMyGirlInfo(user.UserInfo.PassengerGirl);
			CarInfo carInfo = GetCarInfo(user.UserInfo.Currentcar);
			return GetPassengerNormalBonusAvailable(myGirlInfo, carInfo);
		}
		return false;
	}

	/// <summary>
	/// Uses the girl's current familiarity level and the car's upgrade level, which defaults to 1
	/// when the car is unknown.
	/// </summary>
	public CarAttributes GetPassengerBonus(int girlID, int carID)
	{
		int familiarityLevel = Instance.GetFamiliarityLevel(girlID);
		CarInfo carInfo = Instance.GetCarInfo(carID);
		int carUpgradeLevel = (carInfo != null) ? carInfo.UpgradeLevel : 1;
		return GetPassengerBonus(girlID, familiarityLevel, carUpgradeLevel);
	}

	/// <summary>
	/// A negative rarity means use the owned girl's rarity, which is then raised to at least the
	/// base rarity. Familiarity levels 1 to 4 pick Attr0 to Attr3; any other level leaves the base
	/// at 0. Each stat is the base times its bias, truncated: base 40 with bias 0.5 gives 20.
	/// Attribute type 2 then multiplies by the car upgrade level, so level 3 turns 20 into 60.
	/// </summary>
	public CarAttributes GetPassengerBonus(int girlID, int familiarityLevel, int carUpgradeLevel, int rarity = -1)
	{
		if (rarity < 0)
		{
			MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
			if (myGirlInfo != null)
			{
				rarity = myGirlInfo.Rarity;
			}
		}
		S_GirlInfo basicSGirlInfo = GetBasicSGirlInfo(girlID);
		if (basicSGirlInfo != null)
		{
			rarity = Mathf.Max(basicSGirlInfo.Rarity, rarity);
		}
		CarAttributes.Builder builder = CarAttributes.CreateBuilder();
		S_GirlInfo sGirlInfo = GetSGirlInfo(girlID, rarity);
		if (sGirlInfo != null)
		{
			S_GirlAttrType girlAttr = GetGirlAttr(sGirlInfo.AttrBias);
			if (girlAttr != null)
			{
				float baseAttr = 0f;
				switch (familiarityLevel)
				{
				case 1:
					baseAttr = sGirlInfo.Attr0;
					break;
				case 2:
					baseAttr = sGirlInfo.Attr1;
					break;
				case 3:
					baseAttr = sGirlInfo.Attr2;
					break;
				case 4:
					baseAttr = sGirlInfo.Attr3;
					break;
				}
				builder.SetAttribAcc((int)(baseAttr * girlAttr.GetAttrBias(0))).SetAttribDrift((int)(baseAttr * girlAttr.GetAttrBias(1))).SetAttribMaxSpd((int)(baseAttr * girlAttr.GetAttrBias(2)))
					.SetAttribStability((int)(baseAttr * girlAttr.GetAttrBias(3)));
				int upgradeMultiplier = (sGirlInfo.AttrType == 2) ? carUpgradeLevel : 1;
				builder.SetAttribAcc(builder.AttribAcc * upgradeMultiplier).SetAttribDrift(builder.AttribDrift * upgradeMultiplier).SetAttribMaxSpd(builder.AttribMaxSpd * upgradeMultiplier).SetAttribStability(builder.AttribStability * upgradeMultiplier);
			}
		}
		return builder.Build();
	}

	/// <summary>
	/// Sums the six equipment slots. A slot value of -1 means empty, and only items passing
	/// GetIsAttrAvailable count.
	/// </summary>
	public CarAttributes GetItemBonus(int girlID)
	{
		CarAttributes carAttributes = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribCommon(0).SetAttribDrift(0)
			.SetAttribMaxSpd(0)
			.SetAttribStability(0)
			.Build();
		MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
		if (myGirlInfo != null)
		{
			GirlItemInfo dressItem = (myGirlInfo.DressSlot != -1) ? Instance.GetGirlItemInfo(myGirlInfo.DressSlot) : null;
			GirlItemInfo specialDressItem = (myGirlInfo.SpecialDressSlot != -1) ? Instance.GetGirlItemInfo(myGirlInfo.SpecialDressSlot) : null;
			GirlItemInfo accessoryItem1 = (myGirlInfo.AccessorySlot1 != -1) ? Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot1) : null;
			GirlItemInfo accessoryItem2 = (myGirlInfo.AccessorySlot2 != -1) ? Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot2) : null;
			GirlItemInfo accessoryItem3 = (myGirlInfo.AccessorySlot3 != -1) ? Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot3) : null;
			GirlItemInfo accessoryItem4 = (myGirlInfo.AccessorySlot4 != -1) ? Instance.GetGirlItemInfo(myGirlInfo.AccessorySlot4) : null;
			if (GetIsAttrAvailable(dressItem))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(dressItem));
			}
			if (GetIsAttrAvailable(specialDressItem))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(specialDressItem));
			}
			if (GetIsAttrAvailable(accessoryItem1))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(accessoryItem1));
			}
			if (GetIsAttrAvailable(accessoryItem2))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(accessoryItem2));
			}
			if (GetIsAttrAvailable(accessoryItem3))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(accessoryItem3));
			}
			if (GetIsAttrAvailable(accessoryItem4))
			{
				carAttributes = CommonFunction.SumAttributes(carAttributes, GetItemBonus(accessoryItem4));
			}
		}
		return carAttributes;
	}

	private CarAttributes GetItemBonus(GirlItemInfo girlItemInfo)
	{
		CarAttributes.Builder builder = CarAttributes.CreateBuilder();
		builder.SetAttribAcc(girlItemInfo.AttribAcc).SetAttribDrift(girlItemInfo.AttribDrift).SetAttribMaxSpd(girlItemInfo.AttribMaxSpd)
			.SetAttribStability(girlItemInfo.AttribStability);
		return builder.Build();
	}

	public S_GirlInfo GetBasicSGirlInfo(int girlID)
	{
		return GetGirlInfo(girlID);
	}

	/// <summary>
	/// Uses the owned rarity only when it is set and positive.
	/// </summary>
	public S_GirlInfo GetSGirlInfo(int girlID)
	{
		MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
		if (myGirlInfo != null && myGirlInfo.HasRarity && myGirlInfo.Rarity > 0)
		{
			return GetSGirlInfo(girlID, myGirlInfo.Rarity);
		}
		return GetBasicSGirlInfo(girlID);
	}

	/// <summary>
	/// Girl 12 at rarity 3 maps to 123.
	/// </summary>
	private int GetExpansionGirlID(int girlID, int rarity)
	{
		return girlID * 10 + rarity;
	}

	/// <summary>
	/// Returns the base entry when the rarity equals the base rarity, otherwise the expansion
	/// entry. A missing expansion shows a notice with the computed id and falls back to the base.
	/// Returns null for an unknown girl.
	/// </summary>
	public S_GirlInfo GetSGirlInfo(int girlID, int rarity)
	{
		S_GirlInfo basicSGirlInfo = GetBasicSGirlInfo(girlID);
		if (basicSGirlInfo != null)
		{
			int basicRarity = basicSGirlInfo.Rarity;
			if (rarity == basicRarity)
			{
				return basicSGirlInfo;
			}
			int expansionGirlID = GetExpansionGirlID(girlID, rarity);
			S_GirlInfo girlInfo = GetGirlInfo(expansionGirlID);
			if (girlInfo == null)
			{
				PopupManager.GetInstance().AddSimpleNotice("No SGirlInfo : (" + expansionGirlID + ")", 2f);
				return basicSGirlInfo;
			}
			return girlInfo;
		}
		return null;
	}

	/// <summary>
	/// Expanded means the owned rarity exceeds the base rarity.
	/// </summary>
	public bool GetIsGirlLimitExpanded(int girlID)
	{
		MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
		S_GirlInfo basicSGirlInfo = GetBasicSGirlInfo(girlID);
		if (myGirlInfo != null && basicSGirlInfo != null)
		{
			return myGirlInfo.Rarity > basicSGirlInfo.Rarity;
		}
		return false;
	}

	public bool GetIsGirlLimitExpandedMax(int girlID)
	{
		MyGirlInfo myGirlInfo = GetMyGirlInfo(girlID);
		if (myGirlInfo != null)
		{
			return myGirlInfo.Rarity >= Instance.GetVConstNumber("GirlRarityMax");
		}
		return false;
	}

	/// <summary>
	/// Expansion is possible when a table entry exists for the base rarity plus one.
	/// </summary>
	public bool GetIsGirlLimitExpandedAvailable(int girlID)
	{
		S_GirlInfo basicSGirlInfo = GetBasicSGirlInfo(girlID);
		if (basicSGirlInfo != null)
		{
			return GetGirlInfo(GetExpansionGirlID(girlID, basicSGirlInfo.Rarity + 1)) != null;
		}
		return false;
	}
}
