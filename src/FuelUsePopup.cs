/*
 * Builds a horizontal list of fuel item cells from the user's items and closes it on request, then
 * runs a callback. SetData must be called first: it finds the scroll view, creates the cells and
 * stores the callback that OnClickClose calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class FuelUsePopup : Popup
{
	System.Action callBack;

	UIScrollView fuelScrollView;

	List<FuelUseCell> fuelCellList = new List<FuelUseCell>();
	
	void Start()
	{
	}

	public void LoadUIData()
	{
		GameObject fuelScrollObject = transform.FindChild("ScrollObject").gameObject;
		
		fuelScrollView = fuelScrollObject.GetComponentInChildren<UIScrollView>();
		
		fuelScrollView = GetComponentInChildren<UIScrollView>();
	}
	
	public void SetData(System.Action _callBack)
	{
		LoadUIData();

		InitScroll();
		callBack = _callBack;
	}

	public void SetDepth()
	{
		// Adds the popup panel's depth to every child panel, then sets the popup's own panel back.
		// For example, with depth 10, a child at 2 becomes 12.
		int panelDepth = GetGameObject().GetComponent<UIPanel>().depth;

		UIPanel[] panelArray = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel p in panelArray)
		{
			p.depth += panelDepth;
		}
		GetComponent<UIPanel>().depth = panelDepth;
	}
	
	private void InitScroll()
	{
		int xPos = -300;
		foreach(KeyValuePair<int, ItemInfo> i in GameData.Instance.itemArray)
		{
			ItemInfo itemInfo = i.Value;
			S_Item itemData = GameData.Instance.GetItemType(itemInfo.Itemtype);
			
			if (itemData == null)
				continue;
			
			// Only items whose type has category 605 get a cell; items with no type data are
			// skipped.
			if(itemData.Category == 605)
			{
				GameObject fuelCellsPrefab = ResourceManager.Instance.Load("Prefabs/Popup/FuelUseCell") as GameObject;
				GameObject obj = Instantiate(fuelCellsPrefab) as GameObject;
				
				obj.transform.parent = fuelScrollView.transform;
				// Cells start at x -300 and step 185 units, so the third cell is at 70.
				obj.transform.localPosition = new Vector3(xPos, 0, 0);
				xPos += 185;
				obj.transform.localScale = Vector3.one;

				string str = GameData.Instance.GetContentText(itemData.Description);
				// Takes the first whitespace-separated token in the description that parses as an
				// integer as the fuel amount; if no token parses, the amount is 0.
				string[] strarr = str.Split();				
				int amount = 0;
				foreach(string j in strarr)
				{
					bool res = int.TryParse(j, out amount);

					if(res == true)
						break;
				}

				FuelUseCell cell = obj.GetComponent<FuelUseCell>();
				cell.SetData(itemInfo, itemInfo.StackNum, amount);
				fuelCellList.Add(cell);
			}
		}

		// Orders the list by amount, largest first.
		fuelCellList.Sort(delegate(FuelUseCell lVal, FuelUseCell rVal){ 

			int result = rVal.amount.CompareTo(lVal.amount);
			return result;
		}
		);
	}

	void OnClickClose()
	{
		foreach(FuelUseCell a in fuelCellList)
		{
			a.Release();
			Destroy(a.gameObject);
		}

		fuelCellList.Clear();
		
		Close(false);
		
		// Runs after the popup closes; it needs the callback that SetData stored.
		callBack();
	}
}
