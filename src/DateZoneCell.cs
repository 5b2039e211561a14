/*
 * Fills one zone page of the date map with DateCell instances, four to a row, taken from the
 * player's date zone. MakeDateZoneCell instantiates the page prefab and calls SetData, which drops
 * the old cells and adds one for each place whose id falls in this zone. GetDateCell later finds a
 * cell by its place id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One page of the date map: the player's date spots of one zone, laid out in rows. A spot's zone
/// is the thousands digit of its id, counted from 1 (44233 is in zone index 3).
/// </summary>
public class DateZoneCell : MonoBehaviour
{
	private const int CellsPerRow = 4;
	private const float CellWidth = 260f;
	private const float CellHeight = 160f;

	private int zoneID;
	private SSDateMap dateMap;
	private List<DateCell> cellList = new List<DateCell>();

	public static DateZoneCell MakeDateZoneCell(Transform parent, Vector3 pos, SSDateMap _dateMap, int _zoneID)
	{
		GameObject obj = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/DateZoneCell", typeof(GameObject)));
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		DateZoneCell cell = obj.GetComponent<DateZoneCell>();
		cell.SetData(_dateMap, _zoneID);
		return cell;
	}

	public void SetData(SSDateMap _dateMap, int _zoneID)
	{
		dateMap = _dateMap;
		zoneID = _zoneID;

		foreach (DateCell cell in cellList)
			Destroy(cell.gameObject);
		cellList.Clear();

		DatingZoneInfo zone = GameData.Instance.user.DateZone;
		for (int i = 0; i < zone.PlaceCount; ++i)
		{
			DatingPlaceInfo placeInfo = zone.GetPlace(i);
			// An id of 12045 gives 12 % 10 - 1 = 1, so that place goes to zone 1.
			if ((placeInfo.Placeid / 1000) % 10 - 1 != zoneID)
				continue;

			GameObject obj = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/DateCell", typeof(GameObject)));
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			int index = cellList.Count;
			// Columns are centered on x = 0. Index 5 is column 1 of row 1, at x = (1 - 1.5) * 260
			// = -130 and y = -160.
			obj.transform.localPosition = new Vector3((index % CellsPerRow - (CellsPerRow - 1) * 0.5f) * CellWidth, -(index / CellsPerRow) * CellHeight, 0f);
			DateCell cell = obj.GetComponent<DateCell>();
			cell.SetData(dateMap, placeInfo);
			cellList.Add(cell);
		}
	}

	public int GetZoneID()
	{
		return zoneID;
	}

	public DateCell GetDateCell(int placeID)
	{
		// Searches linearly and returns null when the zone has no cell for that place.
		foreach (DateCell cell in cellList)
		{
			if (cell.GetPlaceID() == placeID)
				return cell;
		}
		return null;
	}
}
