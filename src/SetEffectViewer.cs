using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The bonus rows of a parts set: the set gives its second, third and fourth value once that many
/// of its pieces are on the car. Rows the car reaches are lit.
/// </summary>
public class SetEffectViewer : MonoBehaviour
{
	[SerializeField] private Transform contentObject;
	[SerializeField] private float rowHeight = 30f;

	private List<SetEffectCell> rowList = new List<SetEffectCell>();

	/// <summary>
	/// carID -1 means no car: every row shows unlit.
	/// </summary>
	public void SetData(int carID, int setID, int rowCount)
	{
		S_SetEffect setEffect = GameData.Instance.GetSetEffect(setID);
		int equipped = CountSetParts(carID, setID);

		while (rowList.Count < rowCount)
		{
			GameObject o = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/SetCell")) as GameObject;
			if (o == null)
				return;
			o.transform.parent = contentObject != null ? contentObject : transform;
			o.transform.localScale = Vector3.one;
			o.transform.localPosition = new Vector3(0f, -rowHeight * rowList.Count, 0f);
			rowList.Add(o.GetComponent<SetEffectCell>());
		}

		for (int i = 0; i < rowList.Count; i++)
		{
			// Row i needs i+2 pieces.
			int pieces = i + 2;
			if (i >= rowCount || setEffect == null)
			{
				rowList[i].LoadData(-1, "-", false);
				continue;
			}
			int value = GetValue(setEffect, pieces);
			string desc = string.Format(GameData.Instance.GetGameText("set_effect_carattr"), value.ToString());
			rowList[i].LoadData(pieces, desc, equipped >= pieces);
		}
	}

	private static int GetValue(S_SetEffect setEffect, int pieces)
	{
		switch (pieces)
		{
		case 2: return setEffect.SetEffectValue2;
		case 3: return setEffect.SetEffectValue3;
		default: return setEffect.SetEffectValue4;
		}
	}

	private static int CountSetParts(int carID, int setID)
	{
		Dictionary<int, ItemInfo> slotDataMap;
		if (carID < 0 || !GameData.Instance.partOfCar.TryGetValue(carID, out slotDataMap))
			return 0;

		int count = 0;
		foreach (ItemInfo item in slotDataMap.Values)
		{
			S_Part part = GameData.Instance.GetPartsWithItemInfo(item);
			if (part != null && part.HasSetid && part.Setid == setID)
				count++;
		}
		return count;
	}
}
