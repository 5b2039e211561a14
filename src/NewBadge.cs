/*
 * Tracks a flag value for each cell index of one girl and persists the list in PlayerPrefs under
 * "NewBadge" plus the girl id. Saved text is a series of "cellIndex#flag" pieces, each followed by
 * '|'. The constructor parses it, the insert and delete methods edit the list in memory, and
 * SaveNewBadgeString writes it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewBadgeData
{
	public int cellIndex;
	public int fmFlag;
	
	public NewBadgeData(int _cellIndex, int _fmFlag)
	{
		cellIndex = _cellIndex;
		fmFlag = _fmFlag;
	}
}

public class NewBadge {
	List<NewBadgeData> newBadgeDataList;
	int girlId;

	public NewBadge(int _girlId)
	{
		girlId = _girlId;
		newBadgeDataList = GetNewBadge(_girlId);
	}

	public List<NewBadgeData> GetNewBadge(int _girlId)
	{
		// Stays null when nothing is saved for the girl; the list field then remains null until
		// InsertNewBadgeData creates it.
		List<NewBadgeData> newBadge = null;
		string prefKey = "NewBadge" + _girlId;

		if (PlayerPrefs.HasKey(prefKey) == true)
		{
			newBadge = new List<NewBadgeData>();

			string savedString = PlayerPrefs.GetString(prefKey);
			string[] entries = savedString.Split("|".ToCharArray());

			if (entries != null && entries.Length > 0)
			{
				for (int i = 0; i < entries.Length; i++)
				{
					// The trailing '|' leaves an empty last piece, which is skipped, so "3#1|7#2|"
					// yields two entries.
					if (entries[i].Equals(string.Empty) == false)
					{
						string[] entryParts = entries[i].Split("#".ToCharArray());
						if (entryParts != null && entryParts.Length > 0)
						{
							// Int32.Parse throws on a malformed piece, and an entry without '#'
							// makes entryParts[1] throw an index error.
							newBadge.Add(new NewBadgeData(Int32.Parse(entryParts[0]), Int32.Parse(entryParts[1])));
						}
					}
				}
			}
		}
		return newBadge;
	}

	public string CreateNewBadgeString()
	{
		string badgeString = string.Empty;

		if (newBadgeDataList != null && newBadgeDataList.Count > 0)
		{
			foreach (NewBadgeData newBadgeData in newBadgeDataList)
			{
				// Entries (3, 1) and (7, 2) produce "3#1|7#2|".
				badgeString += newBadgeData.cellIndex + "#" + newBadgeData.fmFlag + "|";
			}
			return badgeString;
		}
		// An empty or null list gives null, so SaveNewBadgeString writes nothing and any
		// previously saved string stays in place.
		return null;
	}

	public void InsertNewBadgeData(NewBadgeData _newBadgeData)
	{
		// Keeps cell indexes unique: a matching entry gets the new flag instead of a second entry
		// being added.
		if (newBadgeDataList != null)
		{
			if (newBadgeDataList.Count > 0)
			{
				foreach (NewBadgeData newBadgeData in newBadgeDataList)
				{
					if (newBadgeData.cellIndex == _newBadgeData.cellIndex)
					{
						newBadgeData.fmFlag = _newBadgeData.fmFlag;
						return;
					}
				}
			}
		}
		else
		{
			newBadgeDataList = new List<NewBadgeData>();
		}
		newBadgeDataList.Add(_newBadgeData);
	}

	public void DeleteNewBadgeData(NewBadgeData _newBadgeData)
	{
		if (newBadgeDataList != null && newBadgeDataList.Count > 0)
		{
			foreach (NewBadgeData data in newBadgeDataList)
			{
				if (data.cellIndex == _newBadgeData.cellIndex)
				{
					// Returning straight after Remove keeps the enumeration from continuing over
					// the changed list.
					newBadgeDataList.Remove(data);
					return;
				}
			}
		}
	}

	public void SaveNewBadgeString()
	{
		string newBadgeString = CreateNewBadgeString();

		if (newBadgeString != null)
		{
			PlayerPrefs.SetString("NewBadge" + girlId, newBadgeString);
		}
	}

	public void DeleteNewBadgeString()
	{
		PlayerPrefs.DeleteKey("NewBadge" + girlId);
	}

	public void DeleteNewBadgeString(int _girlId)
	{
		PlayerPrefs.DeleteKey("NewBadge" + _girlId);
	}

	/// <summary>
	/// True only when the cell is stored with a lower flag than the given one. Stored 3#1 checked
	/// against (3, 2) gives true, against (3, 1) gives false, and a cell not stored gives false.
	/// </summary>
	public bool CheckNewBadge(NewBadgeData _newBadgeData)
	{
		if (newBadgeDataList != null && newBadgeDataList.Count > 0)
		{
			foreach (NewBadgeData data in newBadgeDataList)
			{
				if (data.cellIndex == _newBadgeData.cellIndex)
				{
					if (data.fmFlag < _newBadgeData.fmFlag)
						return true; // 변경사항이 있다. ⇒ isCheck = true;
					else
						return false; // 변경사항이 없다. ⇒ isCheck = false;
				}
			}
		}
		return false; // 변경사항이 없다. ⇒ isCheck = false;
	}
}
