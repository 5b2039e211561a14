/*
 * Runs a two-tab CG collection view: story CGs (category 3) and girl CGs (category 2). SetData
 * splits the girl memory collection table by category, sorts each list by Sort and rebuilds both
 * grids of CollectionGirlCell with open/total counts. It then starts ILoadCellImage on the
 * SSCollection, which loads each cell's image one at a time, story tab first. SetState switches
 * which tab and scroll view are shown. Exit or a rebuild destroys the cells after telling each to
 * skip any load still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionGirlWindow : MonoBehaviour
{
	private enum STATE
	{
		NONE,
		STORY_CG,
		GIRL_CG
	}
	
	[SerializeField]
	private GameObject storyScrollObject = null;
	[SerializeField]
	private UIScrollView storyScrollView = null;
	
	[SerializeField]
	private GameObject girlScrollObject = null;
	[SerializeField]
	private UIScrollView girlScrollView = null;
	
	[SerializeField]
	private GameObject storyOnTab = null;
	[SerializeField]
	private UILabel storyOnNumLabel = null;
	[SerializeField]
	private GameObject storyOffTab = null;
	[SerializeField]
	private UILabel storyOffNumLabel = null;
	[SerializeField]
	private GameObject girlOnTab = null;
	[SerializeField]
	private UILabel girlOnNumLabel = null;
	[SerializeField]
	private GameObject girlOffTab = null;
	[SerializeField]
	private UILabel girlOffNumLabel = null;
	
	
	/// <summary>
	/// ILoadCellImage checks this flag before each cell's load. Exit sets it, and SetData clears it
	/// again.
	/// </summary>
	private bool stopLoadImage = false;

	private List<CollectionGirlCell> storyCellList = new List<CollectionGirlCell>();
	private List<CollectionGirlCell> girlCellList = new List<CollectionGirlCell>();
	
	private SSCollection ssCollection = null;

	private STATE state = STATE.NONE;
	
	public void ActivateWindow(bool activate)
	{
		gameObject.SetActive(activate);
		if (activate)
		{
			SetState(STATE.STORY_CG);
		}
		else
		{
			// NONE matches no switch case, so the tabs keep their look. The stored state still
			// changes, so the next activation reapplies STORY_CG.
			SetState(STATE.NONE);
		}
	}
	public void Exit()
	{
		stopLoadImage = true;
		DestroyStoryCells();
		DestroyGirlCells();
	}
	public void OnUserdataChange()
	{
		// Rebuilds everything with the stored SSCollection, so SetData must have run once before.
		SetData(ssCollection);
	}
	public void SetData(SSCollection _ssCollection)
	{
		ssCollection = _ssCollection;
		List<S_Collection> storyList = new List<S_Collection>();
		List<S_Collection> girlList = new List<S_Collection>();
		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		for (int i = 0; i < table.CollectionCount; ++i)
		{
			S_Collection sCollection = table.GetCollection(i);
			if (sCollection.Category == 3)
			{
				storyList.Add(sCollection);
			}
			else if (sCollection.Category == 2)
			{
				girlList.Add(sCollection);
			}
		}
		storyList.Sort((S_Collection a, S_Collection b) =>
		{
			// Sorts ascending by the Sort field; the girl list below is sorted the same way.
			return a.Sort.CompareTo(b.Sort);
		});
		girlList.Sort((S_Collection a, S_Collection b) =>
		{
			return a.Sort.CompareTo(b.Sort);
		});
		
		int listCount = 0;
		int hasCount = 0;
		
		// story scene cg
		DestroyStoryCells();
		listCount = storyList.Count;
		for (int i = 0; i < listCount; ++i)
		{
			int x = (int)(i % 3);
			int y = (int)(i / 3);
			
			GameObject go = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionGirlCell")) as GameObject;
			go.transform.parent = storyScrollView.transform;
			go.transform.localScale = Vector3.one;
			// Three-column grid, 340 apart across and 197 down. Item 5 is column 2, row 1, at
			// (342, -37).
			go.transform.localPosition = new Vector3(x * 340.0f - 338.0f, y * -197.0f + 160.0f, 0.0f);
			CollectionGirlCell cell = go.GetComponent<CollectionGirlCell>();
			S_Collection sCollection = storyList[i];
			bool bOpen = GameData.Instance.collectionMap.ContainsKey(sCollection.Id);
			// Entry 3001 counts as open even when it is not in collectionMap.
			if (sCollection.Id == 3001)
			{
				bOpen = true;
			}
			if (bOpen)
			{
				++hasCount;
			}
			
			cell.SetData(ssCollection, bOpen, sCollection);
			storyCellList.Add(cell);
		}
		// Counter text, for example (4/9) for four open of nine.
		string storyNum = "(" + hasCount.ToString() + "/" + storyList.Count.ToString() + ")";

		// girl scene cg
		DestroyGirlCells();
		listCount = girlList.Count;
		// Reset so the girl count starts from zero, because listCount and hasCount are reused from
		// the story pass.
		hasCount = 0;
		for (int i = 0; i < listCount; ++i)
		{
			int x = (int)(i % 3);
			int y = (int)(i / 3);
			
			GameObject go = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionGirlCell")) as GameObject;
			go.transform.parent = girlScrollView.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(x * 340.0f - 338.0f, y * -197.0f + 160.0f, 0.0f);
			CollectionGirlCell cell = go.GetComponent<CollectionGirlCell>();
			
			S_Collection sCollection = girlList[i];
			bool bOpen = GameData.Instance.collectionMap.ContainsKey(sCollection.Id);			
			if (bOpen)
			{				
				++hasCount;				
			}

			cell.SetData(ssCollection, bOpen, sCollection);
			girlCellList.Add(cell);
		}
		string girlNum = "(" + hasCount.ToString() + "/" + girlList.Count.ToString() + ")";

		storyOnNumLabel.text = storyNum;
		// The same count goes on both the selected and unselected tab labels, so it shows in
		// either state.
		storyOffNumLabel.text = storyNum;
		girlOnNumLabel.text = girlNum;
		girlOffNumLabel.text = girlNum;
		
		stopLoadImage = false;
		// Runs on ssCollection rather than this object, so it keeps going even if this window is
		// deactivated.
		ssCollection.StartCoroutine(ILoadCellImage());
	}
	private void	SetState(STATE _state)
	{
		if (state != _state)
		{
			state = _state;
			switch (state)
			{
			case STATE.STORY_CG:
				storyOnTab.SetActive(true);
				storyOffTab.SetActive(false);
				girlOnTab.SetActive(false);
				girlOffTab.SetActive(true);
				storyScrollObject.SetActive(true);
				girlScrollObject.SetActive(false);
				storyScrollView.ResetPosition();
				break;
			case STATE.GIRL_CG:
				girlOnTab.SetActive(true);
				girlOffTab.SetActive(false);
				storyOnTab.SetActive(false);
				storyOffTab.SetActive(true);
				storyScrollObject.SetActive(false);
				girlScrollObject.SetActive(true);
				girlScrollView.ResetPosition();
				break;
			}
		}
	}
	public IEnumerator	ILoadCellImage()
	{
		foreach (CollectionGirlCell cell in storyCellList)
		{
			if (stopLoadImage) yield break;
			// Each cell load is waited for before the next starts, so stopping takes effect
			// between cells.
			yield return ssCollection.StartCoroutine(cell.ILoadCellImage());
		}
		foreach (CollectionGirlCell cell in girlCellList)
		{
			if (stopLoadImage) break;
			yield return ssCollection.StartCoroutine(cell.ILoadCellImage());
		}
	}
	
	
	private void	DestroyStoryCells()
	{
		foreach (CollectionGirlCell cell in storyCellList)
		{
			// Flagging before Destroy keeps a load still running on ssCollection from
			// instantiating a CG under a destroyed cell.
			cell.StopLoadCellImage();
			GameObject.Destroy(cell.gameObject);
		}
		storyCellList.Clear();		
	}
	private void	DestroyGirlCells()
	{
		foreach (CollectionGirlCell cell in girlCellList)
		{
			cell.StopLoadCellImage();
			GameObject.Destroy(cell.gameObject);
		}
		girlCellList.Clear();		
	}
	private void	OnClickStoryTab()
	{
		SetState(STATE.STORY_CG);
	}
	private void	OnClickGirlTab()
	{
		SetState(STATE.GIRL_CG);
	}
}
