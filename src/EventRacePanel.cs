/*
 * Builds two parts of the event race screen: a reward slot that shows up to two rewards for a
 * score threshold, and a zone view that places race cells on a fixed map layout.
 * EventRaceRewardViewSlot.SetRewardInfo hides every widget, picks the normal or alternative reward
 * lists from the reward state, then turns back on only what each reward needs.
 * EventRaceZoneCell.SetData rebuilds its cell list from a RaceZoneInfo, sends cell clicks through
 * OnClickRaceCell to the battle map, and checks expiry every frame. IZoneChangeApply is a
 * coroutine that plays a zone delta as effects, so it must be run with StartCoroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class EventRaceRewardViewSlot : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel scoreLabel;
	
	/// <summary>
	/// Per-reward widget arrays indexed by reward position; the loop writes index i into each of
	/// them, so they need at least as many entries as there are rewards, and positions 0 and 1 are
	/// the ones hidden up front.
	/// </summary>
	[SerializeField] private GameObject[] rewardObjectList;
	[SerializeField] private UITexture[] rewardIconTexture;
	[SerializeField] private UISprite[] rewardIconGirlBGTexture;
	[SerializeField] private UILabel[] rewardValueLabel;
	[SerializeField] private UILabel[] rewardCountLabel;
	[SerializeField] private UILabel[] rewardNameLabel;
	
	[SerializeField] private UISprite[] completeSprite;
	[SerializeField] private UISprite[] topCoverSprite;
	
	/// <summary>
	/// Horizontal offsets added to the reward objects' current local x when the slot is the end
	/// slot; they are added to the position, not assigned to it.
	/// </summary>
	public float reward1PosX = 0.0f;
	public float reward2PosX;
	
	/// <summary>
	/// Item ids last shown at each reward position, read back by GetItemId; a position that gets no
	/// reward in a later call keeps its earlier id.
	/// </summary>
	private int[] itemIds = new int[2] {0, 0};
	
	/// <summary>
	/// curPoint and maxPoint only matter when eventRewardInfo is null: the slot is complete when
	/// maxPoint &lt;= curPoint, so with the defaults (0 &lt;= -1 is false) it is not complete.
	/// </summary>
	public void SetRewardInfo(S_EventRaceReward s_eventRaceReward, EventRaceRewardInfo eventRewardInfo, bool bEndSlot,
		int curPoint = -1, int maxPoint = 0)
	{
		// Everything starts hidden so that a reused slot shows only what this call turns back on.
		foreach (UITexture texture in rewardIconTexture)
			texture.enabled = false;
		foreach (UISprite sprite in rewardIconGirlBGTexture)
			sprite.enabled = false;
		foreach (UILabel label in rewardValueLabel)
			label.enabled = false;
		foreach (UILabel label in rewardCountLabel)
			label.enabled = false;
		foreach (UILabel label in rewardNameLabel)
			label.enabled = false;
		foreach (UISprite texture in completeSprite)
			texture.enabled = false;
		foreach (UISprite texture in topCoverSprite)
			texture.enabled = false;
		
		rewardObjectList[0].SetActive(false);
		rewardObjectList[1].SetActive(false);
		
		int slotId = s_eventRaceReward.RewardId;
		IList<int> showItemIdList = s_eventRaceReward.ItemIdList;
		IList<int> showAmountList = s_eventRaceReward.AmountList;
		// Reward type 2 shows names for parts and ordinary items; girl cards show their name
		// regardless of this flag.
		bool bShowName = s_eventRaceReward.Type == 2;
		bool bComplete = false;
		
		if (eventRewardInfo != null) {
			// None and Complete show the base lists and the two UseAlterReward states show the
			// alternative lists; only the Complete variants mark the slot complete. Any other
			// state keeps the base lists assigned above.
			switch ((EventRaceRewardInfo.Types.EnumRewardState)eventRewardInfo.State) {
			case EventRaceRewardInfo.Types.EnumRewardState.EnumRewardState_None:
				showItemIdList = s_eventRaceReward.ItemIdList;
				showAmountList = s_eventRaceReward.AmountList;
				break;
			case EventRaceRewardInfo.Types.EnumRewardState.EnumRewardState_Complete:
				showItemIdList = s_eventRaceReward.ItemIdList;
				showAmountList = s_eventRaceReward.AmountList;
				bComplete = true;
				break;
			case EventRaceRewardInfo.Types.EnumRewardState.EnumRewardState_UseAlterReward:
				showItemIdList = s_eventRaceReward.AlterItemIdList;
				showAmountList = s_eventRaceReward.AlterAmountList;
				break;
			case EventRaceRewardInfo.Types.EnumRewardState.EnumRewardState_UseAlterRewardComplete:
				showItemIdList = s_eventRaceReward.AlterItemIdList;
				showAmountList = s_eventRaceReward.AlterAmountList;
				bComplete = true;
				break;
			}
		}
		else if (maxPoint <= curPoint)
		{
			bComplete = true;
		}
		
		// Items and amounts are read at the same index, so the amount list must be at least as
		// long as the item list.
		for (int i = 0; i < showItemIdList.Count; ++i)
		{
			int itemId = showItemIdList[i];
			int itemAmount = showAmountList[i];
			
			itemIds[i] = itemId;
			
			rewardObjectList[i].SetActive(true);
			rewardIconTexture[i].enabled = true;
			rewardIconTexture[i].SetDimensions(64, 64);
			
			if (20000 <= itemId && itemId < 30000) // 소녀 카드
			{
				// Girl-card ids load the girl image with the _2 suffix, show the girl background
				// sprite and label the reward with the girl's name followed by the Contact game
				// text.
				S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(itemId);
				
				rewardIconTexture[i].mainTexture = ResourceManager.Instance.Load("Image/GirlImage/" + itemId.ToString() + "_2") as Texture;
				rewardIconGirlBGTexture[i].enabled = true;
				rewardNameLabel[i].enabled = true; // 소녀 카드이면 무조건
				rewardNameLabel[i].text = GameData.Instance.GetContentText(girlInfo.Name) + " " + GameData.Instance.GetGameText("Contact");
			}
			else if (30000 <= itemId && itemId < 40000) // 파츠
			{
				// Parts and other items build an ItemInfo holding only the id to fetch the
				// texture; the name comes from the part table or the item table.
				ItemInfo itemInfo = ItemInfo.CreateBuilder().SetItemtype(itemId).Build();
				S_Part part = GameData.Instance.GetParts(itemInfo.Itemtype);
				
				rewardIconTexture[i].mainTexture = GameData.Instance.GetItemTexture(itemInfo);
				
				rewardNameLabel[i].enabled = bShowName;
				rewardNameLabel[i].text = GameData.Instance.GetContentText(part.Name);
			}
			else // 그외 아이템
			{
				ItemInfo itemInfo = ItemInfo.CreateBuilder().SetItemtype(itemId).Build();
				S_Item itemType = GameData.Instance.GetItemType(itemId);
				
				rewardIconTexture[i].mainTexture = GameData.Instance.GetItemTexture(itemInfo);
				
				rewardNameLabel[i].enabled = bShowName;
				rewardNameLabel[i].text = GameData.Instance.GetContentText(itemType.Name);
			}
			
			// These two ids show the bare amount in the value label; other items show "x" and the
			// amount in the count label, so 5 becomes x5, while girl cards skip the amount
			// entirely.
			if (itemId == 61001 || itemId == 61002)
			{
				rewardValueLabel[i].enabled = true;
				rewardValueLabel[i].text = itemAmount.ToString();
			}
			else
			{
				if (20000 <= itemId && itemId < 30000) continue; // 20000 ~ 29999 소녀 카드
				
				rewardCountLabel[i].enabled = true;
				rewardCountLabel[i].text = "x" + itemAmount.ToString();
			}
		}
		
		if (bEndSlot)
		{
			rewardObjectList[0].transform.localPosition += Vector3.right * reward1PosX;
			rewardObjectList[1].transform.localPosition += Vector3.right * reward2PosX;
		}
		
		// Slot ids from 11 up are repeat slots titled with slotId - 9, so slot 11 shows 2 and slot
		// 15 shows 6; lower ids keep the title set on the label beforehand.
		if (titleLabel != null && 11 <= slotId)
		{
			titleLabel.text = string.Format(GameData.Instance.GetGameText("EVENT_RACE_RewardRepeatSlot_Title"), (slotId-9).ToString());
		}
		
		scoreLabel.text = s_eventRaceReward.Point.ToString();
		
		// Completion and end-slot cover sprites are set after the loop, from the flags worked out
		// above.
		foreach (UISprite texture in completeSprite)
			texture.enabled = bComplete;
		
		foreach (UISprite texture in topCoverSprite)
			texture.enabled = bEndSlot;
	}
	
	public string GetItemName(int index)
	{
		// Returns the label text even when the label is hidden, so a part or item name is
		// available without bShowName.
		return rewardNameLabel[index].text;
	}
	
	public int GetItemId(int index)
	{
		return itemIds[index];
	}
}

/// <summary>
/// One zone of the event race map; it owns the RaceCell objects it creates in cellList and destroys
/// them on rebuild or expiry.
/// </summary>
public class EventRaceZoneCell : MonoBehaviour {
	[SerializeField] private UISprite lockSprite;
	
	private RaceZoneInfo raceZoneInfo = null;
	
	[HideInInspector] public GameObject target;
	[HideInInspector] public string functionName;
	
	private SSEventRaceBattleMap battleMap;
	
	private List<RaceCell> cellList = new List<RaceCell>();
	/// <summary>
	/// Map coordinates of the 21 race positions; a race's PosId indexes this array, so it must be 0
	/// to 20.
	/// </summary>
	private Vector3[] PosArray = new Vector3[21] {
		new Vector3(-135f, 37f, 0f), new Vector3(10f, 37f, 0f), new Vector3(110f, 0f, 0f), new Vector3(279f, 58f, 0f), new Vector3(406f, 12f, 0f), new Vector3(506f, 37f, 0f),
		new Vector3(-206f, -74f, 0f), new Vector3(25f, -74f, 0f), new Vector3(200f, -63f, 0f), new Vector3(354f, -88f, 0f), new Vector3(574f, -25f, 0f),
		new Vector3(-93f, -112f, 0f), new Vector3(110f, -151f, 0f), new Vector3(279f, -163f, 0f), new Vector3(454f, -125f, 0f),
		new Vector3(-176f, -240f, 0f), new Vector3(-35f, -212f, 0f), new Vector3(80f, -240f, 0f), new Vector3(200f, -225f, 0f), new Vector3(406f, -225f, 0f), new Vector3(554f, -225f, 0f)
	};
	private Vector3 bossPos = new Vector3(194f, -67f, 0f);
	
	/// <summary>
	/// Replaces all existing cells with one cell per race, each given this object and the
	/// OnClickRaceCell handler name so its clicks come back here.
	/// </summary>
	public void SetData(SSEventRaceBattleMap _eventRaceMap, RaceZoneInfo _raceZoneInfo) {
		battleMap = _eventRaceMap;
		raceZoneInfo = _raceZoneInfo;
		
		int zoneTableId = raceZoneInfo.ZoneId + 50000;

		lockSprite.enabled = false;
		
		DestroyDynamicObject();
		
		for(int i=0;i<raceZoneInfo.RaceCount;++i)
		{
			RaceInfo race = raceZoneInfo.GetRace(i);
			Vector3 posLocal = PosArray[race.PosId];
			
			RaceCell raceCell = RaceCell.MakeRaceCell(this, this.transform, posLocal, this.gameObject, "OnClickRaceCell", raceZoneInfo.ZoneId, race, false);
			
			cellList.Add(raceCell);
		}
	}
	
	public List<RaceCell> GetRaceCellList()
	{
		return cellList;
	}
	
	public RaceZoneInfo GetRaceZoneInfo()
	{
		return raceZoneInfo;
	}
	
	public void UnselectAllCell()
	{
		foreach (RaceCell cell in cellList)
			cell.SelectCell(false);
	}
	
	/// <summary>
	/// Plays a zone delta in order: matching new cells are initialised, the backed-up rewarded race
	/// is briefly recreated and shown being destroyed, then new cells play their spawn effect one
	/// after another. The loading dialog stays up for the whole sequence with a 20 s limit.
	/// </summary>
	public IEnumerator IZoneChangeApply(RaceZoneInfo deltaRaceZoneInfo)
	{
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NO_EFFECT, 20.0f);
		
		// new
		for (int i=0;i<deltaRaceZoneInfo.NewRaceCount;++i)
		{
			RaceInfo raceInfo = deltaRaceZoneInfo.GetNewRace(i);
			
			foreach (RaceCell cell in cellList)
			{
				if (cell.GetRaceInfo().RaceId == raceInfo.RaceId)
				{
					cell.InitNewRace();
					break;
				}
			}
		}
		
		// change
		for (int i=0;i<deltaRaceZoneInfo.ChangeRaceCount;++i)
		{
			RaceInfo raceInfo = deltaRaceZoneInfo.GetChangeRace(i);
			
			// In this loop any mismatch ends the loop instead of skipping: no backup, a different
			// race id, or a clear lowest State bit all stop further change handling.
			if (battleMap.rewardRaceInfoBackup == null)
				break;
			if (battleMap.rewardRaceInfoBackup.RaceId != raceInfo.RaceId)
				break;			
			if ((raceInfo.State & 1) == 0)
				break;
			
			Vector3 posLocal = PosArray[battleMap.rewardRaceInfoBackup.PosId];
			RaceCell cell = RaceCell.MakeRaceCell(this, this.transform, posLocal, this.gameObject, "OnClickRaceCell",
				raceZoneInfo.ZoneId, battleMap.rewardRaceInfoBackup, false);
			cellList.Add(cell);
			
			// The recreated cell takes no clicks while its destroy effect runs, and the loop waits
			// for that effect before going on.
			cell.GetComponent<BoxCollider>().enabled = false;
			yield return StartCoroutine(cell.IShowDestroyEffect());
		}

		// del
		for (int i=0;i<deltaRaceZoneInfo.DelRaceCount;++i)
		{
			RaceInfo raceInfo = deltaRaceZoneInfo.GetDelRace(i);
			
			// The cells were rebuilt without the deleted races, so only the deleted race that is
			// the backed-up rewarded race is replayed from the backup; other deleted races are skipped.
			if (battleMap.rewardRaceInfoBackup == null)
				break;
			if (battleMap.rewardRaceInfoBackup.RaceId != raceInfo.RaceId)
				continue;
			
			Vector3 posLocal = PosArray[battleMap.rewardRaceInfoBackup.PosId];
			RaceCell cell = RaceCell.MakeRaceCell(this, this.transform, posLocal, this.gameObject, "OnClickRaceCell",
				raceZoneInfo.ZoneId, battleMap.rewardRaceInfoBackup, false);
			cellList.Add(cell);
			
			cell.GetComponent<BoxCollider>().enabled = false;
			yield return StartCoroutine(cell.IShowDestroyEffect());
		}
		
		// new
		for (int i=0;i<deltaRaceZoneInfo.NewRaceCount;++i)
		{
			RaceInfo raceInfo = deltaRaceZoneInfo.GetNewRace(i);
			
			// Each matched new cell waits 0.3 s after its spawn effect, so three new races take
			// 0.9 s before the final 0.3 s wait.
			foreach (RaceCell cell in cellList)
			{
				if (cell.GetRaceInfo().RaceId == raceInfo.RaceId)
				{
					cell.ShowNewSpawnEffect();
					yield return new WaitForSeconds(0.3f);
					break;
				}
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		LoadingDialog.Instance.EndLoad();
	}
	
	/**
	 * private functions
	 */
	private void DestroyDynamicObject()
	{
		// Destroys the cell GameObjects and empties the list before each rebuild.
		foreach(RaceCell raceCell in cellList)
		{
			GameObject.Destroy(raceCell.gameObject);
		}
		
		cellList.Clear();
	}
	
	// Update is called once per frame
	void Update () {
		ExpireTimeCheck();
	}
	
	/// <summary>
	/// Each frame, a race with life type 2 whose clear record flag is 0 starts its delete effect
	/// once server time passes ExpireTime; cells that report GetIsDeleting are skipped.
	/// </summary>
	private void ExpireTimeCheck() {
		foreach (RaceCell raceCell in cellList) {
			RaceInfo raceInfo = raceCell.GetRaceInfo();

			if (raceInfo != null && !raceCell.GetIsDeleting())
			{
				if (raceInfo.RaceLifeType == 2 &&
					raceInfo.ClearRec.Flag == 0) {
					double remain = raceInfo.ExpireTime - Session.Instance.GetServerTime();
					
					if (remain <= 0) {
						StartCoroutine(raceCell.IDeleteRaceCellEffect());
					}
				}
			}
		}
	}
	
	public void OnFinishRaceCellDeleteEffect(RaceCell raceCell) {
		// event cell 삭제루틴 호출
		battleMap.RaceCellExpired(raceCell);
		cellList.Remove(raceCell);
		GameObject.Destroy(raceCell.gameObject);
	}
	
	private void OnClickRaceCell(GameObject cellObject)
	{
		// A null object, or one without a RaceCell, leaves clickedCell null so every cell is
		// deselected; the battle map still gets the null.
		RaceCell clickedCell = cellObject == null? null : cellObject.GetComponent<RaceCell>();
		
		foreach (RaceCell cell in cellList)
		{
			cell.SelectCell(cell == clickedCell);
		}
		
		if (battleMap != null)
		{
			battleMap.OnClickRaceCell(clickedCell);
		}
	}
	
	/**
	 * private functions
	 */
	private void SetDataForDebug() {
		int zoneTableId = raceZoneInfo.ZoneId + 50000;

		lockSprite.enabled = false;
		
		DestroyDynamicObject();
		
		// Fills all 21 positions with the zone's first race and names each cell by its index, so
		// the zone needs at least one race.
		for (int i=0;i<PosArray.Length;++i)
		{
			RaceInfo race = raceZoneInfo.GetRace(0);
			Vector3 posLocal = PosArray[i];
			
			RaceCell raceCell = RaceCell.MakeRaceCell(this, this.transform, posLocal, this.gameObject, "OnClickRaceCell", raceZoneInfo.ZoneId, race, false);
			
			cellList.Add(raceCell);
			
			raceCell.gameObject.name = i.ToString();
		}
	}
}
