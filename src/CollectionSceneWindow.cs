using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scenario page of the collection: one row per story episode and per event found in the
/// story table; the focused row fills the shared script list.
/// </summary>
public class CollectionSceneWindow : MonoBehaviour
{
	[SerializeField] private Transform episodeRoot;
	[SerializeField] private Transform scriptRoot;
	[SerializeField] private GameObject focusFrame;
	[SerializeField] private float rowHeight = 110f;

	private List<CollectionEpiCell> cellList = new List<CollectionEpiCell>();

	/// <summary>
	/// Episode rows first, in episode order, then the event rows.
	/// </summary>
	public void SetData()
	{
		Destroy();

		List<int> episodes = new List<int>();
		List<int> events = new List<int>();
		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		for (int i = 0; i < table.StoryCollectionCount; ++i)
		{
			S_StoryCollection story = table.StoryCollectionList[i];
			List<int> list = story.ScenarioType == "Event" ? events : episodes;
			if (!list.Contains(story.Category))
				list.Add(story.Category);
		}
		episodes.Sort();
		events.Sort();

		foreach (int episode in episodes)
			AddCell(CollectionEpiCell.CellType.EPISODE, episode);
		foreach (int eventID in events)
			AddCell(CollectionEpiCell.CellType.EVENT, eventID);
	}

	private void AddCell(CollectionEpiCell.CellType cellType, int epiNumber)
	{
		GameObject obj = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionEpiCell")) as GameObject;
		if (obj == null)
			return;

		obj.transform.parent = episodeRoot;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(0f, -rowHeight * cellList.Count, 0f);
		CollectionEpiCell cell = obj.GetComponent<CollectionEpiCell>();
		cell.SetWindow(this);
		cell.SetData(cellType, epiNumber, false, scriptRoot);
		cellList.Add(cell);
	}

	/// <summary>
	/// Opens on the first row's scripts.
	/// </summary>
	public void ActivateWindow()
	{
		if (cellList.Count == 0)
			return;

		FocusFrame(cellList[0].gameObject);
		cellList[0].AttachScriptList();
	}

	/// <summary>
	/// Moves the focus frame onto the row.
	/// </summary>
	public void FocusFrame(GameObject cellObject)
	{
		if (focusFrame == null || cellObject == null)
			return;

		focusFrame.SetActive(true);
		focusFrame.transform.parent = cellObject.transform;
		focusFrame.transform.localPosition = Vector3.zero;
		focusFrame.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Removes every row and script cell.
	/// </summary>
	public void Destroy()
	{
		if (focusFrame != null)
		{
			focusFrame.transform.parent = transform;
			focusFrame.SetActive(false);
		}

		foreach (CollectionEpiCell cell in cellList)
		{
			if (cell != null)
				Destroy(cell.gameObject);
		}
		cellList.Clear();

		if (scriptRoot != null)
		{
			foreach (Transform child in scriptRoot)
				Destroy(child.gameObject);
			scriptRoot.DetachChildren();
		}
	}
}
