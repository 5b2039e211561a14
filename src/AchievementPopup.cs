/*
 * Builds the achievement list as a column of AchievementCell instances under the scroll view and
 * keeps it current while the popup is open. SetData removes the old cells, adds one per held state
 * that has achievement data, sorts them and stacks them downward. Open hooks SetData to
 * onAchievementChange and Close unhooks it, so the two calls must come in pairs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's achievements: one AchievementCell per achievement state the player holds, those
/// with a reward to take first.
/// </summary>
public class AchievementPopup : Popup
{
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private float cellHeight = 120f;

	private List<AchievementCell> cellList = new List<AchievementCell>();

	public void SetData()
	{
		foreach (AchievementCell cell in cellList)
			Destroy(cell.gameObject);
		cellList.Clear();

		foreach (MyMemoryState state in GameData.Instance.user.MyMemorySet.MemoryList)
		{
			S_Achievement sAch = GameData.Instance.GetAchievement(state.Id);
			if (sAch == null)
				continue;

			GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/AchievementCell")) as GameObject;
			if (obj == null)
				continue;
			obj.transform.parent = scrollView.transform;
			obj.transform.localScale = Vector3.one;
			AchievementCell cell = obj.GetComponent<AchievementCell>();
			cell.SetData(sAch);
			cellList.Add(cell);
		}

		// Sorts by ascending GetSortingOrder. List.Sort is not stable, so cells with equal orders
		// may swap places between rebuilds.
		cellList.Sort((a, b) => a.GetSortingOrder().CompareTo(b.GetSortingOrder()));
		// Cell i sits cellHeight * i below the top, so with 120 the third cell is at y = -240.
		for (int i = 0; i < cellList.Count; i++)
			cellList[i].transform.localPosition = new Vector3(0f, -cellHeight * i, 0f);
		scrollView.ResetPosition();
	}

	public override void Open()
	{
		base.Open();
		// A reward taken or shared changes a cell's state and the order
		GameEvent.Instance.onAchievementChange += SetData;
	}

	public override void Close(bool byScript = true)
	{
		base.Close(byScript);
		GameEvent.Instance.onAchievementChange -= SetData;
	}

	public void SetDepth()
	{
		// Adds the popup's own depth to every panel below it. GetComponentsInChildren includes the
		// popup's own panel, so its depth is put back afterwards: with depth 10, a child at 2
		// becomes 12. Each call adds the depth again.
		int depth = GetComponent<UIPanel>().depth;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
			panel.depth += depth;
		GetComponent<UIPanel>().depth = depth;
	}

	private void OnClickClose()
	{
		Close(false);
	}
}
