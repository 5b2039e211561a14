using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists every girl who can ride along, best passenger bonus first; picking a card hands her ID to
/// the callback.
/// </summary>
public class PassengerSelectPopup : Popup
{
	[SerializeField] private UIScrollView scrollView;

	private List<PassengerSelectCell> cellList = new List<PassengerSelectCell>();
	private int cellWidth = 360;

	public void SetDepth()
	{
		// Child panels are raised by the popup's depth; the root panel is then set back.
		int originDepth = GetGameObject().GetComponent<UIPanel>().depth;
		foreach (UIPanel each in transform.GetComponentsInChildren<UIPanel>())
			each.depth += originDepth;
		GetComponent<UIPanel>().depth = originDepth;
	}

	public List<PassengerSelectCell> GetCellList()
	{
		return cellList;
	}

	public void SetPopup(System.Action<int> bCallback)
	{
		DestroyCellList();

		for (int i = 0; i < GameData.Instance.user.MyGirls.MyGirlInfoCount; ++i)
		{
			MyGirlInfo myGirlInfo = GameData.Instance.user.MyGirls.GetMyGirlInfo(i);
			if (myGirlInfo.State != (int)MyGirlInfo.GIRLSTATUS.MYPOSSIBLEGIRL)
				continue;

			GameObject cellObject = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/PassengerSelectCell"));
			if (cellObject == null)
				continue;
			cellObject.transform.parent = scrollView.transform;
			cellObject.transform.localScale = Vector3.one;
			PassengerSelectCell cell = cellObject.GetComponent<PassengerSelectCell>();
			cell.SetData(myGirlInfo.Girlid, 1, bCallback);
			cellList.Add(cell);
		}

		// Best passenger first; the ID keeps ties in a fixed order.
		cellList.Sort((a, b) => {
			int result = b.GetGirlPerformance().CompareTo(a.GetGirlPerformance());
			if (result == 0)
				result = b.GetCellGirlID().CompareTo(a.GetCellGirlID());
			return result;
		});
		for (int i = 0; i < cellList.Count; i++)
			cellList[i].transform.localPosition = new Vector3((i - 1) * cellWidth, 0f, 0f);

		scrollView.ResetPosition();
	}

	private void DestroyCellList()
	{
		foreach (PassengerSelectCell each in cellList)
			Destroy(each.gameObject);
		cellList.Clear();
	}

	public override void Close(bool byScript = true)
	{
		DestroyCellList();
		base.Close(byScript);
	}

	private void OnClickClose()
	{
		Close(false);
	}
}
