// Stand-in for NGUI: the inventory example (InvBaseItem, InvGameItem, InvEquipment, InvDatabase, UIItemSlot)
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item kind of a database: where it is worn and the level range of its copies.</summary>
[Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Head, Hands, Feet, Trinket }

	public int id16;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

/// <summary>One copy of an item kind, with its own quality and level.</summary>
[Serializable]
public class InvGameItem
{
	public enum Quality { Poor, Common, Fine, Good, Superior, Excellent, Rare, Epic, Heroic, Mythic, Legendary, Unique }

	[SerializeField] int mBaseItemID;
	public Quality quality = Quality.Common;
	public int itemLevel = 1;
	[NonSerialized] InvBaseItem mBaseItem;

	public InvGameItem(int id) { mBaseItemID = id; }
	public InvGameItem(int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

	public InvBaseItem baseItem { get { if (mBaseItem == null) mBaseItem = InvDatabase.FindByID(mBaseItemID); return mBaseItem; } }
	public string name { get { return baseItem != null ? quality + " " + baseItem.name : null; } }
}

/// <summary>The items worn by a character, one a slot.</summary>
public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems;

	/// <summary>Puts the item in its slot; gives back the item that was there.</summary>
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return item;
		return Replace(item.baseItem.slot, item);
	}

	/// <summary>Puts the item (or nothing) in the slot and gives back what was there; an item of another slot is handed back.</summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		InvBaseItem bi = item != null ? item.baseItem : null;
		if (slot == InvBaseItem.Slot.None || (bi != null && bi.slot != slot)) return item;
		if (mItems == null) mItems = new InvGameItem[Enum.GetValues(typeof(InvBaseItem.Slot)).Length];
		InvGameItem prev = mItems[(int)slot];
		mItems[(int)slot] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		if (mItems == null || slot == InvBaseItem.Slot.None) return null;
		return mItems[(int)slot];
	}
}

/// <summary>A list of item kinds; an item's ID is the database ID in the high 16 bits and the kind's id16 in the low ones.</summary>
public class InvDatabase : MonoBehaviour
{
	static readonly List<InvDatabase> mList = new List<InvDatabase>();

	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	/// <summary>The databases now enabled.</summary>
	public static InvDatabase[] list { get { return mList.ToArray(); } }

	void OnEnable() { if (!mList.Contains(this)) mList.Add(this); }
	void OnDisable() { mList.Remove(this); }

	public static InvBaseItem FindByID(int id32)
	{
		int dbID = id32 >> 16, id16 = id32 & 0xFFFF;
		foreach (InvDatabase db in mList)
		{
			if (db.databaseID != dbID) continue;
			foreach (InvBaseItem bi in db.items) if (bi != null && bi.id16 == id16) return bi;
		}
		return null;
	}
}

/// <summary>A slot that shows one item; clicking it swaps that item with the one being carried.</summary>
public abstract class UIItemSlot : MonoBehaviour
{
	static InvGameItem mCarried;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	void OnClick()
	{
		if (mCarried != null) mCarried = Replace(mCarried);
		else if (observedItem != null) mCarried = Replace(null);
	}
}
