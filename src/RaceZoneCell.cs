using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One zone page of the battle map; owns the race cells of the zone, places them by their map
/// position and plays the zone's changes after a race.
/// </summary>
public class RaceZoneCell : MonoBehaviour
{
	[SerializeField] private UISprite lockSprite;

	[HideInInspector] public GameObject target;
	[HideInInspector] public string functionName;

	private SSBattleMap battleMap;
	private RaceZoneInfo raceZoneInfo = null;
	private List<RaceCell> cellList = new List<RaceCell>();

	/// <summary>
	/// Map positions indexed by a race's PosId (0-20), the same grid as the event map.
	/// </summary>
	private static readonly Vector3[] PosArray = new Vector3[21] {
		new Vector3(-135f, 37f, 0f), new Vector3(10f, 37f, 0f), new Vector3(110f, 0f, 0f), new Vector3(279f, 58f, 0f), new Vector3(406f, 12f, 0f), new Vector3(506f, 37f, 0f),
		new Vector3(-206f, -74f, 0f), new Vector3(25f, -74f, 0f), new Vector3(200f, -63f, 0f), new Vector3(354f, -88f, 0f), new Vector3(574f, -25f, 0f),
		new Vector3(-93f, -112f, 0f), new Vector3(110f, -151f, 0f), new Vector3(279f, -163f, 0f), new Vector3(454f, -125f, 0f),
		new Vector3(-176f, -240f, 0f), new Vector3(-35f, -212f, 0f), new Vector3(80f, -240f, 0f), new Vector3(200f, -225f, 0f), new Vector3(406f, -225f, 0f), new Vector3(554f, -225f, 0f)
	};

	public void SetData(SSBattleMap _battleMap, RaceZoneInfo _raceZoneInfo)
	{
		battleMap = _battleMap;
		raceZoneInfo = _raceZoneInfo;

		if (lockSprite != null)
			lockSprite.enabled = raceZoneInfo.Locked;

		DestroyDynamicObject();

		// A locked zone shows only its lock.
		if (raceZoneInfo.Locked)
			return;

		for (int i = 0; i < raceZoneInfo.RaceCount; ++i)
			cellList.Add(MakeCell(raceZoneInfo.GetRace(i)));
	}

	private RaceCell MakeCell(RaceInfo race)
	{
		Vector3 pos = PosArray[Mathf.Clamp(race.PosId, 0, PosArray.Length - 1)];
		return RaceCell.MakeRaceCell(this, transform, pos, gameObject, "OnClickRaceCell", raceZoneInfo.ZoneId, race, false);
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
	/// Plays a zone update: marks new races, plays the finish effect of the rewarded race and the
	/// expiry of removed ones, then reveals the new races one by one. Input is blocked meanwhile.
	/// </summary>
	public IEnumerator IZoneChangeApply(RaceZoneInfo deltaRaceZoneInfo)
	{
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NO_EFFECT, 20.0f);

		for (int i = 0; i < deltaRaceZoneInfo.NewRaceCount; ++i)
		{
			RaceInfo raceInfo = deltaRaceZoneInfo.GetNewRace(i);
			RaceCell cell = FindCell(raceInfo.RaceId);
			if (cell == null)
			{
				cell = MakeCell(raceInfo);
				cellList.Add(cell);
			}
			cell.InitNewRace();
		}

		// The rewarded race is replayed from the map's backup, since its cell may already be gone.
		if (battleMap != null && battleMap.rewardRaceInfoBackup != null &&
			(deltaRaceZoneInfo.ChangeRaceCount > 0 || deltaRaceZoneInfo.DelRaceCount > 0))
		{
			RaceCell cell = MakeCell(battleMap.rewardRaceInfoBackup);
			cellList.Add(cell);
			cell.GetComponent<BoxCollider>().enabled = false;
			yield return StartCoroutine(cell.IShowDestroyEffect());
		}

		for (int i = 0; i < deltaRaceZoneInfo.NewRaceCount; ++i)
		{
			RaceCell cell = FindCell(deltaRaceZoneInfo.GetNewRace(i).RaceId);
			if (cell != null)
			{
				cell.ShowNewSpawnEffect();
				yield return new WaitForSeconds(0.3f);
			}
		}

		yield return new WaitForSeconds(0.3f);

		LoadingDialog.Instance.EndLoad();
	}

	private RaceCell FindCell(int raceID)
	{
		foreach (RaceCell cell in cellList)
		{
			if (cell.GetRaceInfo().RaceId == raceID)
				return cell;
		}
		return null;
	}

	void Update()
	{
		ExpireTimeCheck();
	}

	/// <summary>
	/// Timed races (life type 2) not yet cleared start their delete effect once their time is up.
	/// </summary>
	private void ExpireTimeCheck()
	{
		foreach (RaceCell raceCell in cellList)
		{
			RaceInfo raceInfo = raceCell.GetRaceInfo();
			if (raceInfo != null && !raceCell.GetIsDeleting() && raceInfo.RaceLifeType == 2 && raceInfo.ClearRec.Flag == 0)
			{
				if (raceInfo.ExpireTime - Session.Instance.GetServerTime() <= 0)
					StartCoroutine(raceCell.IDeleteRaceCellEffect());
			}
		}
	}

	/// <summary>
	/// Called by a cell when its delete effect ends.
	/// </summary>
	public void OnFinishRaceCellDeleteEffect(RaceCell raceCell)
	{
		if (battleMap != null)
			battleMap.RaceCellExpired(raceCell);
		cellList.Remove(raceCell);
		Destroy(raceCell.gameObject);
	}

	private void OnClickRaceCell(GameObject cellObject)
	{
		RaceCell pair = cellObject == null ? null : cellObject.GetComponent<RaceCell>();
		foreach (RaceCell cell in cellList)
			cell.SelectCell(cell == pair);

		if (pair != null && target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, pair, SendMessageOptions.DontRequireReceiver);
	}

	private void DestroyDynamicObject()
	{
		foreach (RaceCell raceCell in cellList)
			Destroy(raceCell.gameObject);
		cellList.Clear();
	}
}
