/*
 * Controls one race entry on a battle map list and picks which of its prefab's variant widgets to
 * show from a RaceInfo and a zone ID. MakeRaceCell instantiates the old or new layout prefab,
 * calls SetData and stores a click callback. SetData hides every variant, fills the random reward,
 * chooses the tutorial, boss, girl-unlock, instant or basic display, starts a once-per-second
 * daily reward check and fills the first-play badge. Every later method reads the raceInfo, zoneID
 * and isNewRaceCell values set there, so SetData must run before SelectCell, the spawn effects or
 * the destroy sequence. IShowDestroyEffect plays the clear animation and the reward presentation,
 * then DeleteCell fades the cell out and reports to its RaceZoneCell when it has one.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;


//--------------[[PROTOBUF]]-------

//----------------------------------

/// <summary>
/// RaceCell
/// </summary>
public class RaceCell : MonoBehaviour
{
	/// <summary>
	/// BasicRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject basicRaceObject;

	/// <summary>
	/// NormalRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject normalRaceObject;

	/// <summary>
	/// NormalRaceCurrentZone用のSprite
	/// </summary>
	[SerializeField]
	public	UISprite[] backgroundSprite;

	/// <summary>
	/// NormalRaceGradeSprite
	/// </summary>
	[SerializeField]
	UISprite normalRaceGradeSprite;

	/// <summary>
	/// TimeAttackRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject timeAttackRaceObject;

	/// <summary>
	/// ChaseRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject chaseRaceObject;

	/// <summary>
	/// NitroRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject nitroRaceObject;

	/// <summary>
	/// New用のSprite
	/// </summary>
	[SerializeField]
	UISprite newSprite;

	/// <summary>
	/// BonusCoinObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject bonusCoinObject;

	/// <summary>
	/// BonusCoinObject用のGameObjectで表記するラベル
	/// </summary>
	[SerializeField]
	UILabel bonusCoinLabel;

	/// <summary>
	/// TutorialRace用のGameObject
	/// </summary>
	[SerializeField]
	GameObject tutorialRace;

	/// <summary>
	/// TutorialRace用のGameObject内に記載されているテキスト
	/// </summary>
	[SerializeField]
	UILabel titleLabel;

	/// <summary>
	/// BossRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject bossRaceObject;

	/// <summary>
	/// BossRaceObjectで使われているBossのTexture
	/// </summary>
	[SerializeField]
	UITexture bossTexture;

	/// <summary>
	/// BossRaceObjectで使われているクリア印のSprite
	/// </summary>
	[SerializeField]
	UISprite bossClearSprite;

	/// <summary>
	/// BossRaceObjectで使われているCommingSoonのラベル
	/// </summary>
	[SerializeField]
	UILabel bossCommingSoonLabel;

	/// <summary>
	/// GirlRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject girlRaceObject;

	/// <summary>
	/// GirlRaceObjectで使われているGirlのTexture
	/// </summary>
	[SerializeField]
	UITexture girlTexture;

	/// <summary>
	/// GirlRaceObjectで使われているロック中Girlの更新に使われているロック解除中のSprite
	/// </summary>
	[SerializeField]
	UISprite girlLockSprite;

	/// <summary>
	/// GirlRaceObjectで使われているロック解除中Gilrのロック解除演出に使われているSprite
	/// </summary>
	[SerializeField]
	UISprite girlUnlockSprite;

	/// <summary>
	/// GirlRaceObjectのロック中Girlで使われているはてなのSprite
	/// </summary>
	[SerializeField]
	UISprite questionMarkSprite;

	/// <summary>
	/// InstantRaceObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject instantRaceObject;

	/// <summary>
	/// RandomRewardObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject randomRewardSmall;

	/// <summary>
	/// RandomRewardObject用のGameObjectで使われているTexture
	/// </summary>
	[SerializeField]
	UITexture randomRewardSmallTexture;

	/// <summary>
	/// RandomRewardObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject randomRewardLarge;

	/// <summary>
	/// RandomRewardObject用のGameObject内のラベル
	/// </summary>
	[SerializeField]
	UILabel randomRewardLargeLabel;

	/// <summary>
	/// RandomRewardObject用のGameObjectで使われているTexture
	/// </summary>
	[SerializeField]
	UITexture randomRewardLargeTexture;

	/// <summary>
	/// DailyRewardObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject dailyRewardSmall;

	/// <summary>
	/// DailyRewardObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject dailyRewardLarge;

	/// <summary>
	/// ClearObject用のGameObject
	/// </summary>
	[SerializeField]
	GameObject clearObject;

	/// <summary>
	/// ClearObject用のGameObject内のSprite
	/// </summary>
	[SerializeField]
	UISprite clearSprite;

	/// <summary>
	/// ClearObject用のGameObject内のFingerSprite
	/// </summary>
	[SerializeField]
	UITexture fingerSprite;

	/// <summary>
	/// BossClearObject用のGameObject内のSprite
	/// </summary>
	[SerializeField]
	UITexture bossFingerSprite;

	/// <summary>
	/// SelectSprite用のSprite
	/// </summary>
	[SerializeField]
	UISprite selectSprite;

	/// <summary>
	/// Gift box sprite revealed during IShowDestroyEffect; its sprite name is picked from
	/// raceInfo.RewardBoxKind before its alpha and scale tweens are enabled.
	/// </summary>
	[SerializeField]
	UISprite boxSprite;

	/// <summary>
	/// 通常の選択時の色
	/// </summary>
	Color normalSelectColor = new Color(199f / 255f, 254f / 255f, 1, 1);

	/// <summary>
	/// Bossの選択時の色
	/// </summary>
	Color[] bossSelectColorArray = { 
		new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
		new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
		new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
		new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
		new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f)
	
	};

	/// <summary>
	/// Bossのエフェクトで使われるスタート色の配列
	/// </summary>
	Color[] bossEffect1ColorArray = {
		new Color(10f / 255f, 90 / 255f, 255 / 255f, 255 / 255f),
		new Color(255 / 255f, 34 / 255f, 34 / 255f, 255 / 255f),
		new Color(255 / 255f, 195 / 255f, 34 / 255f, 255 / 255f),
		new Color(130 / 255f, 49 / 255f, 255 / 255f, 255 / 255f),
		new Color(61 / 255f, 255 / 255f, 0 / 255f, 255 / 255f)
	};

	/// <summary>
	/// Bossのエフェクトで使われるエンド色の配列
	/// </summary>
	Color[] bossEffect2ColorArray = {
		new Color(0f / 255f, 90 / 255f, 255 / 255f, 255 / 255f),
		new Color(255 / 255f, 0 / 255f, 0 / 255f, 255 / 255f),
		new Color(255 / 255f, 195 / 255f, 0 / 255f, 255 / 255f),
		new Color(100 / 255f, 0 / 255f, 255 / 255f, 255 / 255f),
		new Color(9 / 255f, 255 / 255f, 0 / 255f, 255 / 255f)
	};

	/// <summary>
	/// ZoneID
	/// </summary>
	int zoneID = -1;

	/// <summary>
	/// RaceInfo
	/// </summary>
	RaceInfo raceInfo;

	/// <summary>
	/// CellEffectに使われるスタート色
	/// </summary>
	Color cellEffectColor1 = new Color(255f / 255f, 142f / 255f, 0f, 1f);

	/// <summary>
	/// CellEffectに使われるエンド色
	/// </summary>
	Color cellEffectColor2 = new Color(160 / 255f, 90f / 255f, 0f, 1f);

	/// <summary>
	/// 通常レースで使われるレースIndex
	/// </summary>
	[SerializeField]
	UILabel normalRaceIndexLabel;

	/// <summary>
	/// 即レースでのPlayableObject
	/// </summary>
	[SerializeField]
	GameObject normalRacePlayableObject;

	/// <summary>
	/// 即レースでのUnlockableObject
	/// </summary>
	[SerializeField]
	GameObject normalRaceLockedObject;

	/// <summary>
	/// 通常レースで使われるStorySprite
	/// </summary>
	[SerializeField]
	UISprite normalRaceStorySprite;

	/// <summary>
	/// 通常レースで使われる開放条件のレースIndex
	/// </summary>
	[SerializeField]
	UILabel normalRaceLockedIndexLabel;

	/// <summary>
	/// Root of the first-play reward badge. SetData shows it only for new-layout cells whose
	/// RaceInfo has FirstPlayReward and whose S_Race row carries a reward item ID.
	/// </summary>
	[SerializeField]
	GameObject firstPlayRewardObject;
	/// <summary>
	/// Recentres the icon and count in the regular-zone overload after the icon size changes; the
	/// event overload places the icon by fixed offsets instead.
	/// </summary>
	[SerializeField]
	CenterAlign firstPlayCenterAlign;
	/// <summary>
	/// Icon whose sprite name and pixel size depend on the first-play reward item ID.
	/// </summary>
	[SerializeField]
	UISprite firstPlayRewardIconSprite;
	/// <summary>
	/// Count text for the first-play reward; it is empty when the S_Race row has no reward count.
	/// </summary>
	[SerializeField]
	UILabel firstPlayRewardNumLabel;

	/// <summary>
	/// Owning zone cell from the regular overload of SetData. IDeleteRaceCellEffect notifies it
	/// when the fade-out ends; cells built only through the event overload leave it null, so no one
	/// is notified.
	/// </summary>
	RaceZoneCell raceZoneCell;

	/// <summary>
	/// Owning event zone cell, stored by the event overload of SetData.
	/// </summary>
	EventRaceZoneCell eventRaceZoneCell;

	/// <summary>
	/// 削除フラグ
	/// </summary>
	bool isDeleting = false;

	/// <summary>
	/// Result of the latest DailyRewardCheck. SelectCell reads this cached value instead of
	/// comparing times itself, so it can trail the server clock by up to the one-second check
	/// interval.
	/// </summary>
	bool dailyRewardAvailable = false;

	/// <summary>
	/// Set from useNewRaceCell. It chooses between the NewRaceCell and RaceCell layouts in
	/// SetBasicRace, the grade sprite names, the first-play badge, the spawn effects and
	/// SetRaceIndex.
	/// </summary>
	bool isNewRaceCell = false;

	/// <summary>
	/// RaceCellを生成する
	/// </summary>
	/// <returns>The race cell.</returns>
	public static RaceCell MakeRaceCell(RaceZoneCell _raceZoneCell, Transform parent, Vector3 pos, GameObject callbackTarget, string callbackFunctionName, int _zoneID, RaceInfo _raceInfo, bool useNewRaceCell = false)
	{
		string prefabName = useNewRaceCell ? "NewRaceCell" : "RaceCell";
		GameObject obj = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/" + prefabName, typeof(GameObject)));
		// Assigning transform.parent keeps the world transform, so the local scale and position
		// are overwritten right after to place the cell in the parent's own space.
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		RaceCell cell = obj.GetComponent<RaceCell>();
		cell.SetData(_raceZoneCell, _zoneID, _raceInfo, useNewRaceCell);
		// The callback target and method name are read by OnClickCell, which sends this cell's
		// GameObject to that method.
		cell.target = callbackTarget;
		cell.functionName = callbackFunctionName;
		return cell;
	}

	/// <summary>
	/// Event-zone counterpart of the factory above. It differs only in calling the
	/// EventRaceZoneCell overload of SetData, so the resulting cell has no RaceZoneCell to notify
	/// on deletion.
	/// </summary>
	public static RaceCell MakeRaceCell(EventRaceZoneCell _eventRaceZoneCell, Transform parent, Vector3 pos, GameObject callbackTarget, string callbackFunctionName, int _zoneID, RaceInfo _raceInfo, bool useNewRaceCell = false)
	{
		string prefabName = useNewRaceCell ? "NewRaceCell" : "RaceCell";
		GameObject obj = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/" + prefabName, typeof(GameObject)));
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		RaceCell cell = obj.GetComponent<RaceCell>();
		cell.SetData(_eventRaceZoneCell, _zoneID, _raceInfo, useNewRaceCell);
		cell.target = callbackTarget;
		cell.functionName = callbackFunctionName;
		return cell;
	}

	/// <summary>
	/// 各種データを設定する
	/// </summary>
	/// <param name="_raceZoneCell">_race zone cell.</param>
	public void SetData(RaceZoneCell _raceZoneCell, int _zoneID, RaceInfo _raceInfo, bool useNewRaceCell = false)
	{
		raceZoneCell = _raceZoneCell;
		raceInfo = _raceInfo;
		zoneID = _zoneID;
		isNewRaceCell = useNewRaceCell;
		// The S_Race row is looked up by zone and race index and is only read in the first-play
		// reward block. The && short-circuit there skips it for old-layout cells or races without
		// FirstPlayReward.
		S_Race raceData = GameData.Instance.GetSRaceWithRaceIndex(zoneID, raceInfo.RaceIndex);
		// Every variant root is hidden first, so calling SetData again on the same cell leaves
		// only the newly chosen variant visible.
		basicRaceObject.SetActive(false);
		bossRaceObject.SetActive(false);
		girlRaceObject.SetActive(false);
		instantRaceObject.SetActive(false);
		randomRewardSmall.SetActive(false);
		randomRewardLarge.SetActive(false);
		dailyRewardSmall.SetActive(false);
		dailyRewardLarge.SetActive(false);
		clearObject.SetActive(false);

		//ランダム報酬の表示
		SetRandomReward();

		//チュートリアルレース
		if (raceInfo.IsTutorialRace) {
			// Variant priority is tutorial, then boss, then girl unlock, then RaceLifeType 2, then
			// the basic race. Only the first matching branch runs, so a tutorial race that also
			// has a boss never shows the boss layout.
			SetTutorialRace();
		}
		//Boss
		else if (raceInfo.HasBoss) {
			SetBossRace();
			bossRaceObject.SetActive(true);
		}
		//Girl
		else if (raceInfo.HasUnlockGirlInfo) {
			SetUnlockGirlRace();
			girlRaceObject.SetActive(true);
		}
		//5番目の抽選レースの場合
		else if (raceInfo.RaceLifeType == 2) {
			selectSprite.color = normalSelectColor;
			instantRaceObject.SetActive(true);
			// State bit 0x02 is the same bit that SetBasicRace and SelectCell use to show the
			// clear marker and hide random rewards.
			if ((raceInfo.State & 0x02) != 0) {
				clearObject.SetActive(true);
				clearSprite.GetComponent<TweenScale>().PlayCustom(true);
				fingerSprite.GetComponent<TweenScale>().PlayCustom(true);
			}
		} else {
			SetBasicRace();
			basicRaceObject.SetActive(true);
		}

		//デイリーレースのチェック

		if (raceInfo.HasDailyRewardTime) {
			//まずははじめに一回呼んであげる。
			CancelInvoke("DailyRewardCheck");
			// Starts at once and repeats every second; the CancelInvoke before it keeps repeated
			// SetData calls from stacking several timers.
			InvokeRepeating("DailyRewardCheck", 0f, 1f);
		}

		// ファーストプレイ報酬表示
		if (isNewRaceCell && raceInfo.FirstPlayReward && raceData.HasFirstPlayRewardItemID) {
			firstPlayRewardObject.SetActive(true);
			// The icon is reset to the origin before each sprite change, and
			// CenterAlign.ResetPosition then lays out icon and count again for the new width.
			firstPlayRewardIconSprite.transform.localPosition = Vector3.zero;
			// The three currency item IDs show a bare count, while cars and parts in the else
			// branch get an X prefix; for example, a count of 3 shows as X3.
			if (raceData.FirstPlayRewardItemID == 61001) {
				firstPlayRewardNumLabel.text = raceData.HasFirstPlayRewardNumItem ? raceData.FirstPlayRewardNumItem.ToString() : string.Empty;
				firstPlayRewardIconSprite.spriteName = "ico_credit";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 26;
				firstPlayCenterAlign.ResetPosition();
			} else if (raceData.FirstPlayRewardItemID == 61002) {
				firstPlayRewardNumLabel.text = raceData.HasFirstPlayRewardNumItem ? raceData.FirstPlayRewardNumItem.ToString() : string.Empty;
				firstPlayRewardIconSprite.spriteName = "ico_gold";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 22;
				firstPlayCenterAlign.ResetPosition();
			} else if (raceData.FirstPlayRewardItemID == 61004) {
				firstPlayRewardNumLabel.text = raceData.HasFirstPlayRewardNumItem ? raceData.FirstPlayRewardNumItem.ToString() : string.Empty;
				firstPlayRewardIconSprite.spriteName = "ico_point";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 26;
				firstPlayCenterAlign.ResetPosition();
			} else {
				firstPlayRewardNumLabel.text = raceData.HasFirstPlayRewardNumItem ? "X" + raceData.FirstPlayRewardNumItem.ToString() : string.Empty;
				// Any other ID counts as a car when GameData returns a car type for it, and as a
				// part otherwise.
				if (GameData.Instance.GetCarType(raceData.FirstPlayRewardItemID) != null) {
					firstPlayRewardIconSprite.spriteName = "ico_car";
					firstPlayRewardIconSprite.width = 36;
					firstPlayRewardIconSprite.height = 18;
					firstPlayCenterAlign.ResetPosition();
				} else {
					firstPlayRewardIconSprite.spriteName = "ico_parts";
					firstPlayRewardIconSprite.width = 26;
					firstPlayRewardIconSprite.height = 26;
					firstPlayCenterAlign.ResetPosition();
				}
			}
		} else {
			// Old-layout cells also reach this hide. The event overload, by contrast, touches the
			// badge only for new-layout cells.
			firstPlayRewardObject.SetActive(false);
		}
	}


	/// <summary>
	/// Same flow as the regular overload but without the tutorial branch. The first-play icon is
	/// placed with fixed offsets instead of CenterAlign, and its count always carries the X prefix.
	/// </summary>
	public void SetData(EventRaceZoneCell _eventRaceZoneCell, int _zoneID, RaceInfo _raceInfo, bool useNewRaceCell = false)
	{
		eventRaceZoneCell = _eventRaceZoneCell;
		raceInfo = _raceInfo;
		zoneID = _zoneID;
		isNewRaceCell = useNewRaceCell;
		S_Race raceData = GameData.Instance.GetSRaceWithRaceIndex(zoneID, raceInfo.RaceIndex);
		basicRaceObject.SetActive(false);
		bossRaceObject.SetActive(false);
		girlRaceObject.SetActive(false);
		instantRaceObject.SetActive(false);
		randomRewardSmall.SetActive(false);
		randomRewardLarge.SetActive(false);
		dailyRewardSmall.SetActive(false);
		dailyRewardLarge.SetActive(false);
		clearObject.SetActive(false);

		//ランダム報酬の表示
		SetRandomReward();

		//Boss
		if (raceInfo.HasBoss) {
			SetBossRace();
			bossRaceObject.SetActive(true);
		}
		//Girl
		else if (raceInfo.HasUnlockGirlInfo) {
			SetUnlockGirlRace();
			girlRaceObject.SetActive(true);
		}
		//5番目の抽選レースの場合
		else if (raceInfo.RaceLifeType == 2) {
			selectSprite.color = normalSelectColor;
			instantRaceObject.SetActive(true);
			if ((raceInfo.State & 0x02) != 0) {
				clearObject.SetActive(true);
				clearSprite.GetComponent<TweenScale>().PlayCustom(true);
				fingerSprite.GetComponent<TweenScale>().PlayCustom(true);
			}
		} else {
			SetBasicRace();
			basicRaceObject.SetActive(true);
		}

		//デイリーレースのチェック

		if (raceInfo.HasDailyRewardTime) {
			//まずははじめに一回呼んであげる。
			CancelInvoke("DailyRewardCheck");
			InvokeRepeating("DailyRewardCheck", 0f, 1f);
		}

		// ファーストプレイ報酬表示
		if (isNewRaceCell && raceInfo.FirstPlayReward && raceData.HasFirstPlayRewardItemID) {
			firstPlayRewardObject.SetActive(true);
			if (raceData.FirstPlayRewardItemID == 61001) {
				firstPlayRewardIconSprite.spriteName = "ico_credit";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 26;
				firstPlayRewardIconSprite.transform.localPosition = new Vector3(-15, 0, 0);
			} else if (raceData.FirstPlayRewardItemID == 61002) {
				firstPlayRewardIconSprite.spriteName = "ico_gold";
				firstPlayRewardIconSprite.width = 30;
				firstPlayRewardIconSprite.height = 26;
				firstPlayRewardIconSprite.transform.localPosition = new Vector3(-13, 0, 0);
			} else if (raceData.FirstPlayRewardItemID == 61004) {
				firstPlayRewardIconSprite.spriteName = "ico_point";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 26;
				firstPlayRewardIconSprite.transform.localPosition = new Vector3(-15, 0, 0);
			} else if (GameData.Instance.GetCarType(raceData.FirstPlayRewardItemID) != null) {
				firstPlayRewardIconSprite.spriteName = "ico_car";
				firstPlayRewardIconSprite.width = 36;
				firstPlayRewardIconSprite.height = 18;
				firstPlayRewardIconSprite.transform.localPosition = new Vector3(-13, 2, 0);
			} else {
				firstPlayRewardIconSprite.spriteName = "ico_parts";
				firstPlayRewardIconSprite.width = 26;
				firstPlayRewardIconSprite.height = 26;
				firstPlayRewardIconSprite.transform.localPosition = new Vector3(-15, 0, 0);
			}
			firstPlayRewardNumLabel.text = raceData.HasFirstPlayRewardNumItem ? "X" + raceData.FirstPlayRewardNumItem.ToString() : string.Empty;
		} else if (isNewRaceCell) {
			firstPlayRewardObject.SetActive(false);
		}
	}

	/// <summary>
	/// Destroys the per-cell effect object, which is parented to this cell, and stops the repeating
	/// daily-reward timer.
	/// </summary>
	void OnDestroy()
	{
		RemoveCellEffect();
		CancelInvoke("DailyRewardCheck");
	}

	/// <summary>
	/// Called once per second by InvokeRepeating. The badge is available while server time is
	/// before DailyRewardTime. The small badge shows when the cell is unselected and the large one
	/// when it is selected, read from selectSprite.enabled, which SelectCell sets.
	/// </summary>
	void DailyRewardCheck()
	{
		//rewardが可能と、確認できた場合。
		dailyRewardAvailable = raceInfo.HasDailyRewardTime && Session.Instance.GetServerTime() < raceInfo.DailyRewardTime;

		//とりあえずが選択されているかどうか。
		bool selected = selectSprite.enabled;

		bool isEnabled = dailyRewardAvailable && !selected;
		bool isEnabledLarge = dailyRewardAvailable && selected;

		// SetActive is called only when the state differs, so the per-second tick leaves objects
		// alone when they are already right.
		if (dailyRewardSmall.activeSelf != isEnabled) {
			dailyRewardSmall.SetActive(isEnabled);
		}
		if (dailyRewardLarge.activeSelf != isEnabledLarge) {
			dailyRewardLarge.SetActive(isEnabledLarge);
		}
	}


	/// <summary>
	/// 削除中かどうかを判定して値を返す
	/// </summary>
	/// <returns><c>true</c>, if is deleting was gotten, <c>false</c> otherwise.</returns>
	public bool GetIsDeleting()
	{
		// Set true when IDeleteRaceCellEffect starts and never cleared, so callers can skip cells
		// that are already fading out.
		return isDeleting;
	}

	/// <summary>
	/// BossCellの表示周り
	/// </summary>
	void SetBossRace()
	{
		// Five colour slots cycle by zone: zone 7 gives (7 - 1) % 5 = 1. zoneID must be at least
		// 1, because C# keeps the sign in %, so zone 0 would give -1 and index outside the array.
		int index = (zoneID - 1) % 5;
		selectSprite.color = bossSelectColorArray[index];
		
		bossTexture.enabled = true;
		// Boss art is loaded per zone; for example, zone 3 loads Image/BattleBoss/battleboss3.
		bossTexture.mainTexture = ResourceManager.Instance.Load("Image/BattleBoss/battleboss" + zoneID, null) as Texture;

		bossClearSprite.enabled = false;
		bossCommingSoonLabel.enabled = false;
		// State bits are tested in this order, so 0x20 wins over the others. 0x20 greys the art,
		// blocks clicks and shows the coming-soon label; 0x08 greys it but keeps it clickable;
		// 0x10 or 0x02 greys it, blocks clicks and shows the clear mark. Otherwise the art is
		// coloured and clickable and gets the boss effect and the pointer tween.
		if ((raceInfo.State & 0x20) != 0) {
			bossTexture.shader = Shader.Find("Unlit/GrayScale");
			GetComponent<BoxCollider>().enabled = false;
			bossCommingSoonLabel.enabled = true;
		} else if ((raceInfo.State & 0x08) != 0) {
			bossTexture.shader = Shader.Find("Unlit/GrayScale");
			GetComponent<BoxCollider>().enabled = true;
		} else if ((raceInfo.State & 0x10) != 0 || (raceInfo.State & 0x02) != 0) {
			bossTexture.shader = Shader.Find("Unlit/GrayScale");
			GetComponent<BoxCollider>().enabled = false;
			bossClearSprite.enabled = true;
		} else {
			bossTexture.shader = Shader.Find("Unlit/Transparent Colored");
			GetComponent<BoxCollider>().enabled = true;
			BossEffect(zoneID, bossTexture.transform);

			bossFingerSprite.enabled = true;
			bossFingerSprite.GetComponent<UITweener>().PlayCustom(true);

		}

	}


	/// <summary>
	/// Keeps one boss effect per battle map. The first call creates it, colours it from the zone's
	/// slot and plays the activation sound; later calls only move it under the new target, 34 units
	/// above. The current scene must be an SSBattleMap, because map is used without a null check.
	/// </summary>
	void BossEffect(int _zoneID, Transform target)
	{
		SSBattleMap map = MainsceneUIManager.GetInstance().CurrentScene as SSBattleMap;
		// ★BOSSエフェクト表示
		if (map.bossEffect == null) {
			GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/boss_icon", null) as GameObject) as GameObject;
			map.bossEffect = obj;
			map.bossEffect.transform.parent = target;
			map.bossEffect.transform.localPosition = new Vector3(0f, 34f, 0f);
			BossEffect bossEffect = map.bossEffect.GetComponent<BossEffect>();
			int index = (zoneID - 1) % 5;
			bossEffect.SetColor(bossEffect1ColorArray[index], bossEffect2ColorArray[index]);

			SoundManager.Instance.PlaySfx("se_ui_bossactive", null);
		} else {
			map.bossEffect.transform.parent = target;
			map.bossEffect.transform.localPosition = new Vector3(0f, 34f, 0f);
		}
	}

	/// <summary>
	/// Cells effect.
	/// </summary>
	BossEffect cellEffect = null;

	/// <summary>
	/// セルのエフェクト
	/// </summary>
	public void ShowCellEffect()
	{
		// Created once per cell and reused until RemoveCellEffect. It uses the same boss_icon
		// prefab as the boss effect, but with the orange cell colours and the size passed to
		// SetSize.
		if (cellEffect == null) {
			GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/Effect/boss_icon", null) as GameObject) as GameObject;
			cellEffect = obj.GetComponent<BossEffect>();
			cellEffect.transform.parent = this.transform;
			cellEffect.transform.localPosition = new Vector3(0f, 34f, 0f);
			cellEffect.SetColor(cellEffectColor1, cellEffectColor2);
			cellEffect.SetSize(0.05f, 0.5f);
		}
	}

	/// <summary>
	/// Removes the cell effect.
	/// </summary>
	public void RemoveCellEffect()
	{
		// Does nothing when no effect exists, so OnDestroy can call it without checking first.
		if (cellEffect != null) {
			Destroy(cellEffect.gameObject);
			cellEffect = null;
		}
	}

	/// <summary>
	/// Gets the cell effect.
	/// </summary>
	/// <returns>The cell effect.</returns>
	public BossEffect GetCellEffect()
	{
		return cellEffect;
	}

	/// <summary>
	/// Text of tutorial race.
	/// </summary>
	void SetTutorialRace()
	{
		tutorialRace.SetActive(true);
		// The label text comes from the game text table under the Race_Tutorial_iconText key.
		titleLabel.text = GameData.Instance.GetGameText("Race_Tutorial_iconText",null);
	}

	/// <summary>
	/// GirlCellの表示周り
	/// </summary>
	void SetUnlockGirlRace()
	{
		selectSprite.color = normalSelectColor;

		// Portrait art is loaded by girl ID; for example, ID 12 loads Image/GirlMiniPortrait/12.
		// If no GNode exists for the girl, or its state matches none of the listed cases, the
		// sprites and texture keep whatever state they already had.
		int girlID = raceInfo.UnlockGirlInfo.Girlid;
		GNode gnodeData = GameData.Instance.GetGirlGNode(girlID);
		if (gnodeData != null) {
			switch ((GNode.Types.EnumGNodeState)gnodeData.State) {
				//ロック中
			case GNode.Types.EnumGNodeState.SomeStatus:
				girlLockSprite.enabled = false;
				girlUnlockSprite.enabled = false;
				questionMarkSprite.enabled = true;
				girlTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID, typeof(Texture)) as Texture;
				girlTexture.color = Color.black;
				girlTexture.alpha = 0.35f;
				girlTexture.shader = Shader.Find("Unlit/Transparent Colored");
				break;

				//解除中
			case GNode.Types.EnumGNodeState.UnLockTalkCanUse:
				// While unlocking, the portrait is full-alpha but greyscale, and the lock sprite
				// is shown.
				girlLockSprite.enabled = true;
				girlUnlockSprite.enabled = false;
				questionMarkSprite.enabled = false;
				girlTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID, typeof(Texture)) as Texture;
				girlTexture.color = Color.white;
				girlTexture.alpha = 1f;
				girlTexture.shader = Shader.Find("Unlit/GrayScale");
				break;

				//開放済み
			case GNode.Types.EnumGNodeState.UnLockTalkUsed:
			case GNode.Types.EnumGNodeState.Checked:
				// Once unlocked, the portrait is drawn in colour with the unlock sprite.
				girlLockSprite.enabled = false;
				girlUnlockSprite.enabled = true;
				questionMarkSprite.enabled = false;
				girlTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID, typeof(Texture)) as Texture;
				girlTexture.color = Color.white;
				girlTexture.alpha = 1f;
				girlTexture.shader = Shader.Find("Unlit/Transparent Colored");
				break;
			}
		}
	}

	/// <summary>
	/// 通常レースCellの表示周り
	/// </summary>
	void SetBasicRace()
	{
		selectSprite.color = normalSelectColor;
        // New-layout cells show the story marker when the battle script has any start, win or
        // defeat script. With state bit 0x08 they show only the locked panel, labelled for example
        // 4-2 for zone 4 and RaceIndex 12, and return before the clear marker and mode objects are
        // touched.
        if (isNewRaceCell) {
            S_BattleScript batllteScriptData = GameData.Instance.GetBattleScript(zoneID, raceInfo.RaceIndex);
            normalRaceStorySprite.enabled = batllteScriptData != null && (batllteScriptData.HasStartScript || batllteScriptData.HasWinScript || batllteScriptData.HasDefeatScript);
            if ((raceInfo.State & 0x08) != 0) {
                normalRacePlayableObject.SetActive(false);
                normalRaceLockedObject.SetActive(true);
                normalRaceLockedIndexLabel.text = zoneID.ToString() + "-" + (raceInfo.RaceIndex - 10).ToString();
                return;
            }
            normalRacePlayableObject.SetActive(true);
            normalRaceLockedObject.SetActive(false);
        }

		if ((raceInfo.State & 0x02) != 0) {
			clearObject.SetActive(true);
			clearSprite.GetComponent<TweenScale>().PlayCustom(true);
			fingerSprite.GetComponent<TweenScale>().PlayCustom(true);
		}

		// Every mode object is reset before the switch turns on the one for RaceMode. The bonus
		// rate text is filled in every time but only shown for event, nitro and time attack races.
		normalRaceGradeSprite.enabled = false;
		normalRaceObject.SetActive(false);
		timeAttackRaceObject.SetActive(false);
		chaseRaceObject.SetActive(false);
		nitroRaceObject.SetActive(false);
		newSprite.enabled = false;
		bonusCoinObject.SetActive(false);
		bonusCoinLabel.text = "X" + GameData.Instance.GetVConstNumber("eventRaceBonusRate", 0).ToString(); //イベントのボーナスレート
		switch ((RaceInfo.Types.EnumRaceMode)raceInfo.RaceMode) {
		case RaceInfo.Types.EnumRaceMode.RaceNormal:
			normalRaceObject.SetActive(true);
			// New-layout grade sprites carry a 2 suffix; for example, rating_s2 instead of
			// rating_s.
			string str = isNewRaceCell ? "2" : string.Empty;
			if (isNewRaceCell) {
				normalRaceIndexLabel.text = zoneID.ToString() + "-" + (raceInfo.RaceIndex - 10).ToString();
			} else {
				// In old cells the first RaceIndex minus 10 of the five background sprites are lit,
				// so RaceIndex 13 lights three. backgroundSprite needs at least five entries.
				for (int i = 0; i < 5; i++) {
					backgroundSprite[i].enabled = i < raceInfo.RaceIndex - 10;
				}
			}
			if (raceInfo.HasClearRec && raceInfo.ClearRec.HasFlag) {
				normalRaceGradeSprite.enabled = true;
				// Flag bits are tested from 0x01 upward, so the best grade that is set wins: a
				// flag of 0x06 shows rating_a. A record with none of these bits shows rating_none
				// on new cells and the New sprite on old ones.
				if ((raceInfo.ClearRec.Flag & 0x01) != 0) {
					normalRaceGradeSprite.spriteName = "rating_s" + str;
				} else if ((raceInfo.ClearRec.Flag & 0x02) != 0) {
					normalRaceGradeSprite.spriteName = "rating_a" + str;
				} else if ((raceInfo.ClearRec.Flag & 0x04) != 0) {
					normalRaceGradeSprite.spriteName = "rating_b" + str;
				} else if ((raceInfo.ClearRec.Flag & 0x08) != 0) {
					normalRaceGradeSprite.spriteName = "rating_c" + str;
				} else if ((raceInfo.ClearRec.Flag & 0x10) != 0) {
					normalRaceGradeSprite.spriteName = "rating_d" + str;
				} else {
					if (isNewRaceCell) {
						normalRaceGradeSprite.spriteName = "rating_none";
					} else {
						normalRaceGradeSprite.enabled = false;
						newSprite.enabled = true;
					}
				}
			} else {
				// Without a clear record the race counts as new. Both layouts show the New sprite,
				// and new-layout cells also show rating_none.
				if (isNewRaceCell) {
					normalRaceGradeSprite.enabled = true;
					normalRaceGradeSprite.spriteName = "rating_none";
				}
				newSprite.enabled = true;
			}
			break;
		case RaceInfo.Types.EnumRaceMode.RaceEvent:
			chaseRaceObject.SetActive(true);
			bonusCoinObject.SetActive(true);
			break;
		case RaceInfo.Types.EnumRaceMode.RaceNitro:
			nitroRaceObject.SetActive(true);
			bonusCoinObject.SetActive(true);
			break;
		case RaceInfo.Types.EnumRaceMode.RaceTimeAttack:
			timeAttackRaceObject.SetActive(true);
			bonusCoinObject.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// ランダム報酬部分の表示
	/// </summary>
	void SetRandomReward()
	{
		// Only fills the textures and the large label; SelectCell later decides whether the small
		// or large reward object is visible. Item type 61001 uses RaceCell_Label_1, 61005 uses
		// RaceCell_Label_2, and any other type uses RaceCell_Label_0.
		if (raceInfo.HasItemInfo) {
			randomRewardSmallTexture.mainTexture = GameData.Instance.GetItemTexture(raceInfo.ItemInfo);
			randomRewardLargeTexture.mainTexture = GameData.Instance.GetItemTexture(raceInfo.ItemInfo);
			string text = null;
			if (raceInfo.ItemInfo.Itemtype == 61001) {
				text = GameData.Instance.GetGameText("RaceCell_Label_1", null);
			} else if (raceInfo.ItemInfo.Itemtype == 61005) {
				text = GameData.Instance.GetGameText("RaceCell_Label_2", null);
			} else {
				text = GameData.Instance.GetGameText("RaceCell_Label_0", null);
			}
			randomRewardLargeLabel.text = text;
		}
	}

	/// <summary>
	/// 選択時の処理
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
	public void SelectCell(bool isSelected)
	{
		// selectSprite.enabled also serves as the selection state that DailyRewardCheck reads each
		// second.
		selectSprite.enabled = isSelected;
		if (raceInfo.HasItemInfo) {
			// Cleared races (bit 0x02) hide both random reward objects whatever the selection.
			// Otherwise the large one shows when selected and the small one when not.
			bool isClear = ((raceInfo.State & 0x02) != 0);
			if (isClear) {
				randomRewardSmall.SetActive(false);
                randomRewardLarge.SetActive(false);
			} else {
				randomRewardSmall.SetActive(!isSelected);
				randomRewardLarge.SetActive(isSelected);
			}
		}
		if (raceInfo.HasDailyRewardTime) {
			// Uses the cached result of the last DailyRewardCheck rather than the server time.
			if (dailyRewardAvailable) {
				dailyRewardSmall.SetActive(!isSelected);
				dailyRewardLarge.SetActive(isSelected);
			} else {
				dailyRewardSmall.SetActive(false);
				dailyRewardLarge.SetActive(false);
			}
		}
	}

	/// <summary>
	/// RaceInfo取得
	/// </summary>
	/// <returns>The race info.</returns>
	public RaceInfo GetRaceInfo()
	{
		return raceInfo;
	}

	/// <summary>
	/// 新レースの初期化
	/// </summary>
	public void InitNewRace()
	{
		// Old-layout cells start invisible with every background sprite off, so ShowNewSpawnEffect
		// can reveal them; new-layout cells are left as they are.
		if (!isNewRaceCell) {
			GetComponent<UIWidget>().alpha = 0f;
			for (int i = 0; i < 5; i++) {
				backgroundSprite[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// 新レースの表示（順番に表示）
	/// </summary>
	public void ShowNewSpawnEffect()
	{
		// Runs as a coroutine on this cell, so it stops if the cell's GameObject is disabled or
		// destroyed.
		StartCoroutine(IShowNewSpawnEffect());
	}

	/// <summary>
	/// 新レースの表示（順番に表示）
	/// </summary>
	/// <returns>The show new spawn effect.</returns>
	IEnumerator IShowNewSpawnEffect()
	{
		// The alpha and scale tweens run for 0.5 s, and the coroutine waits the same 0.5 s before
		// lighting the background sprites.
		TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
		tweenAlpha.duration = 0.5f;
		tweenAlpha.PlayCustom(false);
		TweenScale tweenScale = GetComponent<TweenScale>();
		tweenScale.duration = 0.5f;
		tweenScale.PlayCustom(true);
		yield return new WaitForSeconds(0.5f);
		// Only old-layout, non-boss cells with RaceMode 1 light their background sprites,
		// RaceIndex - 10 of them, each with its own alpha and scale tween; RaceIndex 12 lights
		// sprites 0 and 1. RaceIndex - 10 must not exceed the array length.
		if (!isNewRaceCell && (!raceInfo.HasBoss && raceInfo.RaceMode == 1)) {
			for (int i = 0; i < raceInfo.RaceIndex - 10; i++) {
				backgroundSprite[i].enabled = true;
				backgroundSprite[i].GetComponent<TweenAlpha>().PlayCustom(true);
				backgroundSprite[i].GetComponent<TweenScale>().PlayCustom(true);
			}
		}
	}

	public void SetAlpha(float alpha)
	{
		// Sets the root widget's alpha directly, without a tween.
		GetComponent<UIWidget>().alpha = alpha;
	}

	/// <summary>
	/// 新レースの表示（同時に表示）
	/// </summary>
	public void NewCellShowNewSpawnEffect()
	{
		// Uses the same tweens as IShowNewSpawnEffect, but they last 0.2 s, start at once and
		// light no background sprites.
		TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
		tweenAlpha.duration = 0.2f;
		tweenAlpha.PlayCustom(false);
		TweenScale tweenScale = GetComponent<TweenScale>();
		tweenScale.duration = 0.2f;
		tweenScale.PlayCustom(true);
	}

	/// <summary>
	/// イベント用のレースかどうかをチェックするメソッド
	/// </summary>
	/// <returns><c>true</c>, if event race was ised, <c>false</c> otherwise.</returns>
	bool IsEventRace()
	{
		// Looks the zone up by raceInfo.ZoneId rather than the zoneID field, and returns false
		// when no battle area exists for it.
		S_BattleArea BattleAreaData = SSEventRace.GetEventBattleArea(this.raceInfo.ZoneId);
		if (BattleAreaData == null) {
			return false;
		} else {
			S_BattleArea.Types.EnumBattleType battleType = ((S_BattleArea.Types.EnumBattleType)BattleAreaData.BattleType);
			return (S_BattleArea.Types.EnumBattleType.Event == battleType);
		}
	}

	/// <summary>
	/// 消滅効果の表示とスクリプトレンダリング
	/// </summary>
	public IEnumerator IShowDestroyEffect()
	{
		// The clear and pointer scale tweens are stopped first so they do not keep animating
		// during the destroy sequence.
		clearSprite.GetComponent<TweenScale>().enabled = false;
		fingerSprite.GetComponent<TweenScale>().enabled = false;

		// Outside SSBattleMap and SSEventRaceBattleMap nothing happens: the coroutine ends without
		// deleting the cell.
		bool isBattleMap = MainsceneUIManager.GetInstance().CurrentScene is SSBattleMap || MainsceneUIManager.GetInstance().CurrentScene is SSEventRaceBattleMap;
		if (isBattleMap) {
			SSBattleMap currentSS = MainsceneUIManager.GetInstance().CurrentScene as SSBattleMap;
			SSEventRaceBattleMap currentSSEventRace = MainsceneUIManager.GetInstance().CurrentScene as SSEventRaceBattleMap;
			// The scroll panel's depth is saved and raised to 30 for the whole effect, then
			// restored at the end.
			int bufDepth = 0;
			if (currentSS != null) {
				bufDepth = currentSS.scrollView.GetComponent<UIPanel>().depth;
				currentSS.scrollView.GetComponent<UIPanel>().depth = 30;
			} else if (currentSSEventRace != null) {
				bufDepth = currentSSEventRace.scrollView.GetComponent<UIPanel>().depth;
				currentSSEventRace.scrollView.GetComponent<UIPanel>().depth = 30;
			}
			onEndDestroyEffectChecker = false;
			//消滅演出
			if (raceInfo.RaceMode == 1 || raceInfo.RaceMode == 5) {
				// For RaceMode 1 and 5 the animator doubles its current speed and plays a state
				// named from the race index; for example, RaceIndex 13 plays RaceCell03. The loop
				// then polls each frame until OnEndDestroyEffect sets the flag, and if that never
				// happens the coroutine waits here indefinitely.
				GetComponent<Animator>().speed *= 2f;
				GetComponent<Animator>().Play("RaceCell0" + (raceInfo.RaceIndex - 10));

				// ここでアニメーションを待つ
				while (!onEndDestroyEffectChecker) {
					yield return null;
				}
				// アニメーションを止める
				GetComponent<Animator>().enabled = false;
			}

			// With a pending reward, the complete effect plays first and the gift box appears for
			// a second. Then one reward is popped from the shared stack, and the coroutine waits
			// until EffectReward's callback clears waiting; the callback ignores its isSkip value.
			if (GameData.Instance.rewardStack.Count > 0) {

				// クリアスクリプト再生
				if (raceInfo.RaceMode == 1 || raceInfo.RaceMode == 5) {
					if (currentSS != null) {
						// The nested coroutine finishes before the gift box is shown.
						yield return StartCoroutine(currentSS.IShowCompleteEffect(this));
					} else if (currentSSEventRace != null) {
						yield return StartCoroutine(currentSSEventRace.IShowCompleteEffect(this));
					}
				}

				// 箱エフェクト表示演出
				switch ((RewardInfo.Types.EnumGrade)raceInfo.RewardBoxKind) {
				// RewardBoxKind picks giftbox, giftbox2 or giftbox3; any other value keeps the
				// sprite name the prefab already had.
				case RewardInfo.Types.EnumGrade.Normal:
					boxSprite.spriteName = "giftbox";
					break;
				case RewardInfo.Types.EnumGrade.Gold:
					boxSprite.spriteName = "giftbox2";
					break;
				case RewardInfo.Types.EnumGrade.Platinum:
					boxSprite.spriteName = "giftbox3";
					break;
				}

				boxSprite.enabled = true;
				boxSprite.GetComponent<TweenAlpha>().enabled = true;
				boxSprite.GetComponent<TweenScale>().enabled = true;
				yield return new WaitForSeconds(1.0f);

				bool waiting = true;
				//報酬演出：報酬演出が終わったら完了状態に切り替え
				RewardInfo rewardInfo = GameData.Instance.rewardStack.Pop();
				GameData.Instance.EffectReward(rewardInfo, (bool isSkip) => {
					waiting = false;
				}, false, true, rewardInfo.ContainerGrade);

				// 演出終了を待つ
				while (waiting)
					yield return null;
			} else {
				// クリアスクリプト再生
				if (raceInfo.RaceMode == 1 || raceInfo.RaceMode == 5) {
					// Without a reward, the complete effect plays and a one-second pause follows
					// before the panel depth is restored.
					if (currentSS != null) {
						yield return StartCoroutine(currentSS.IShowCompleteEffect(this));
						yield return new WaitForSeconds(1.0f);
					} else if (currentSSEventRace != null) {
						yield return StartCoroutine(currentSSEventRace.IShowCompleteEffect(this));
						yield return new WaitForSeconds(1.0f);
					}
				}
			}
			if (currentSS != null) {
				currentSS.scrollView.GetComponent<UIPanel>().depth = bufDepth;
			}else if(currentSSEventRace != null) {
				currentSSEventRace.scrollView.GetComponent<UIPanel>().depth = bufDepth;
			}
			// Deletion starts only after the depth is restored. It runs as a separate coroutine,
			// so this coroutine ends before the fade-out finishes.
			DeleteCell();
		}
	}

	/// <summary>
	/// RaceCellを削除するメソッド。
	/// </summary>
	public void DeleteCell()
	{
		StartCoroutine(IDeleteRaceCellEffect());
	}

	/// <summary>
	/// 消滅エフェクト表示（RaceCellを消滅させるエフェクト）
	/// </summary>
	/// <returns>The coroutine.</returns>
	public IEnumerator IDeleteRaceCellEffect()
	{
		// 削除中フラグON
		isDeleting = true;
		// フェードアウト
		float lifeTime = 0.2f;
		// The fade reuses the root TweenAlpha with a 0.2 s duration, overwriting whatever duration
		// the spawn effects set. The zone cell is notified only after the same 0.2 s wait.
		TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
		tweenAlpha.duration = lifeTime;
		tweenAlpha.PlayCustom(true);
		yield return new WaitForSeconds(lifeTime);
		// Cell消滅エフェクト終了を返す
		if (raceZoneCell != null) {
			raceZoneCell.OnFinishRaceCellDeleteEffect(this);
		}
	}

	/// <summary>
	/// OnClickされたときに呼ばれるメソッド。
	/// </summary>
	public void OnClickCell()
	{
		// The component disables itself when no callback target or function name is set. Otherwise
		// the cell's GameObject is sent to the named method, and because of DontRequireReceiver a
		// target without that method is ignored.
		UXAudio.OnTab();
		bool isEnable = target != null && !string.IsNullOrEmpty(functionName);
		this.enabled = isEnable;
		if (isEnable) {
			target.SendMessage(functionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Filled by MakeRaceCell after SetData and hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public GameObject target;
	[HideInInspector]
	public string functionName;

	/// <summary>
	/// IShowDestroyEffect resets this to false before the destroy animation, and OnEndDestroyEffect
	/// sets it to let that coroutine continue.
	/// </summary>
	bool onEndDestroyEffectChecker = false;

	void OnEndDestroyEffect()
	{
		onEndDestroyEffectChecker = true;
	}

	public void SetRaceIndex(string raceIndexString)
	{
		// Only new-layout cells have an index label to overwrite; old-layout cells ignore the
		// call.
		if (isNewRaceCell) {
			normalRaceIndexLabel.text = raceIndexString;
		}
	}
}
