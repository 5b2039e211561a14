/*
 * Lists the player's girls who can receive a gift as horizontally scrolling cells, with page dots
 * and a sort toggle. SetPopup rebuilds everything: it destroys old cells, adds one cell per
 * eligible girl, resets the scroll view, builds one dot per three cells, sorts by performance, and
 * then starts loading each girl's image by URL. Update turns the scroll offset into a page number
 * every frame to drive the dots. Close stops the loading coroutine, destroys the cells and dots
 * and unloads unused assets before the base close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GiftGirlListPopup : Popup 
{
	/// <summary>
	/// Values double as toggle indices: OnSortToggle casts the toggle index to this enum, and
	/// SetSortType turns the toggle on by its integer value.
	/// </summary>
	public enum SORTTYPE
	{
		NONE,
		PERFORMANCE,
		GRADE,
	}

	[SerializeField] UIGrid pageIndicatorGrid;
	[SerializeField] UIGrid pageIndicatorBGGrid;
	[SerializeField] UIAtlas pageIndicatorAtlas;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIButtonToggleGroup toggleGroup;
	
	System.Action<int> iCallback;
	SORTTYPE sortType;
	List<UISprite> pageIndicatorSpriteList = new List<UISprite>();
	List<UISprite> pageIndicatorBGSpriteList = new List<UISprite>();
	List<GiftGirlCell> cellList = new List<GiftGirlCell>();
	int currentPage = -1;
	/// <summary>
	/// Spacing between cells; the first cell sits one width left of the scroll origin.
	/// </summary>
	int cellWidth = 360;
	int selectedGirlID = -1;
	/// <summary>
	/// -1 means no rarity filter; any other value admits only girls of exactly that rarity.
	/// </summary>
	int specializedRarity = -1;

	void Start()
	{
	}

	/// <summary>
	/// Adds this popup's depth to every panel underneath it, then restores the root's own depth,
	/// because GetComponentsInChildren also returns the root. E.g. root 10 and child 2: the child
	/// becomes 12, and the root goes to 20 and back to 10.
	/// </summary>
	public void SetDepth()
	{
		int originDepth = GetGameObject().GetComponent<UIPanel>().depth;

		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel each in panels)
		{
			each.depth += originDepth;
		}

		this.GetComponent<UIPanel>().depth = originDepth;
	}

	public List<GiftGirlCell> GetCellList()
	{
		return cellList;
	}

	void Update()
	{
		// A page is 1080 units, three cells of 360. With the scroll view at x = -1200: (1200 +
		// 360) / 1080 = 1.44, which truncates to 1, plus 1 gives page 2.
		int page = (int)((-scrollView.transform.localPosition.x + cellWidth) / 1080.0f) + 1;
		SetPageIndicator(page);
	}
	
	public void SetPopup(System.Action<int> _iCallback, int _specializedRarity = -1)
	{

		// The coroutine is started by name, so it must also be stopped by name; this ends any load
		// left from an earlier call.
		StopCoroutine("ISetGirlTexture");

		iCallback = _iCallback;
		specializedRarity = _specializedRarity;
		DestroyCellList();
		
		// AddCell advances posX by ref, giving -360, 0, 360 and so on.
		int posX = -cellWidth;
		for (int i = 0; i < GameData.Instance.user.MyGirls.MyGirlInfoCount; ++i)
		{
			int girlID = 0;

			MyGirlInfo myGirlInfo = GameData.Instance.user.MyGirls.GetMyGirlInfo(i);
			girlID = myGirlInfo.Girlid;

			// Only MYPOSSIBLEGIRL girls qualify. With a rarity filter the rarity must match;
			// without one, GetIsGirlLimitExpanded must hold.
			if (myGirlInfo.State != (int)MyGirlInfo.GIRLSTATUS.MYPOSSIBLEGIRL)
				continue;
				       
			if (specializedRarity != -1)
			{
				if (myGirlInfo.Rarity == specializedRarity)
				{
					AddCell(girlID, ref posX);
				}
			}
			else
			{

                if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
                {
                    AddCell(girlID, ref posX);
                }
			} 
		}
		
		scrollView.ResetPosition();
		
		// Three cells per page: 7 cells give (7-1)/3+1 = 3 pages, and 0 cells give 1, since -1/3
		// truncates to 0.
		InitPageIndicator((cellList.Count - 1) / 3 + 1);
		
		// Sorting lays the cells out again, so it runs after all of them have been added.
		SetSortType(SORTTYPE.PERFORMANCE);

		StartCoroutine("ISetGirlTexture");
	}
	
	/// <summary>
	/// Requests every image in a single pass and then ends. The textures arrive later through the
	/// callbacks, and each is applied to its own cell with clamp wrapping.
	/// </summary>
	IEnumerator ISetGirlTexture()
	{
		foreach(GiftGirlCell each in cellList)
		{
			ResourceLoadManager.GetInstance().GetWWW(
				GameData.Instance.GetGirlSpriteURL(each.GetCellGirlID()),
				delegate(Texture2D tex, bool bFlag)
				{
					if(tex != null)
					{
						tex.wrapMode = TextureWrapMode.Clamp;
						each.SetGirlTexture(tex);
					}
				}, eWWWType.WEB_HTTP_CACHE);
		}

		yield break;
	}

	/// <summary>
	/// Every cell gets this popup's callback, so a selection goes straight to SetPopup's caller.
	/// The map index is fixed at 1.
	/// </summary>
	void AddCell(int girlID, ref int xPos)
	{
		GameObject cell = (GameObject)GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/GiftGirlCell"));
		cell.transform.parent = scrollView.transform;
		cell.transform.localPosition = new Vector3(xPos, 0.0f, 0.0f);
		xPos += cellWidth;
		cell.transform.localScale = Vector3.one;
		GiftGirlCell cellScript = cell.GetComponent<GiftGirlCell>();
		cellScript.SetData(girlID, 1, iCallback);
		cellScript.target = this.gameObject;
		cellScript.functionName = "OnClickSelectGirl";
		
		cellList.Add(cellScript);
	}
	
	void DestroyCellList()
	{
		foreach(GiftGirlCell each in cellList)
		{
			Destroy(each.gameObject);
		}
		
		cellList.Clear();
	}
	
	void DestroyDynamicObject()
	{
		DestroyCellList();
		DestroyIndicatorSprites();
	}
	
	/// <summary>
	/// Removes the old dots first, then adds for each page a foreground dot (page1, depth +30) and
	/// a background dot (page0, depth +20) to their grids, spaced 50 units apart.
	/// </summary>
	void InitPageIndicator(int pageCount)
	{
		DestroyIndicatorSprites();
		
		for (int i = 0; i < pageCount; ++i)
		{
			UISprite sprite = NGUITools.AddSprite(pageIndicatorGrid.gameObject, pageIndicatorAtlas, "page1");
			sprite.MakePixelPerfect();
			NGUITools.AdjustDepth(sprite.gameObject, 30);
			pageIndicatorGrid.cellWidth = 50.0f;
			pageIndicatorGrid.Reposition();
			
			pageIndicatorSpriteList.Add(sprite);
			
			sprite = NGUITools.AddSprite(pageIndicatorBGGrid.gameObject, pageIndicatorAtlas, "page0");
			sprite.MakePixelPerfect();
			NGUITools.AdjustDepth(sprite.gameObject, 20);
			pageIndicatorBGGrid.cellWidth = 50.0f;
			pageIndicatorBGGrid.Reposition();
			
			pageIndicatorBGSpriteList.Add(sprite);
		}
	}
	
	/// <summary>
	/// Acts only when the page changes. currentPage is stored clamped to the number of dots, and
	/// only the dot whose 1-based position equals page stays enabled, e.g. page 2 of 3 shows the
	/// second dot.
	/// </summary>
	void SetPageIndicator(int page)
	{
		if (currentPage != page)
		{
			currentPage = Mathf.Clamp(page, 1, pageIndicatorSpriteList.Count);
			
			for (int i = 0; i < pageIndicatorSpriteList.Count; ++i)
			{
				pageIndicatorSpriteList[i].enabled = (i + 1 == page) ? true : false;
			}
		}
	}
	
	/// <summary>
	/// Both orders are descending. PERFORMANCE breaks ties by bonus percentage, then grade, then
	/// girl ID; GRADE breaks ties by performance, then girl ID. The ID comparison keeps the order
	/// fixed for distinct girls.
	/// </summary>
	void SetSortType(SORTTYPE _sortType)
	{
		sortType = _sortType;
		
		int result = 0;
		
		switch (sortType)
		{
		case SORTTYPE.PERFORMANCE:
			cellList.Sort(delegate(GiftGirlCell a, GiftGirlCell b)
			              {
				result = b.GetGirlPerformance().CompareTo(a.GetGirlPerformance());
				if (result == 0)
				{
					result = b.GetBonusPercentage().CompareTo(a.GetBonusPercentage());
				}
				if (result == 0)
				{
					result = b.GetGirlGrade().CompareTo(a.GetGirlGrade());
				}
				if (result == 0)
				{
					result = b.GetCellGirlID().CompareTo(a.GetCellGirlID());
				}
				return result;
			});
			break;
		case SORTTYPE.GRADE:
			cellList.Sort(delegate(GiftGirlCell a, GiftGirlCell b)
			              {
				result = b.GetGirlGrade().CompareTo(a.GetGirlGrade());
				if (result == 0)
				{
					result = b.GetGirlPerformance().CompareTo(a.GetGirlPerformance());
				}
				if (result == 0)
				{
					result = b.GetCellGirlID().CompareTo(a.GetCellGirlID());
				}
				return result;
			});
			break;
		}
		
		toggleGroup.SetToggleOn((int)sortType);
		
		// Positions follow the sorted order from -cellWidth: index 0 at -360, index 1 at 0, index
		// 2 at 360.
		for (int i = 0; i < cellList.Count; ++i)
		{
			cellList[i].gameObject.transform.localPosition = new Vector3(cellWidth * i - cellWidth, 0.0f, 0.0f);
		}
		
		// Resetting currentPage makes the next Update redraw the dots even if the page number is
		// unchanged.
		currentPage = -1;
		scrollView.ResetPosition();
	}
	
	void OnSortToggle(UIButtonToggle toggle)
	{
		UXAudio.OnCheckBox();

		SORTTYPE sortType = (SORTTYPE)toggle.index;
		SetSortType(sortType);
	}
	
	void DestroyIndicatorSprites()
	{
		foreach (UISprite indicatorSprite in pageIndicatorSpriteList)
		{
			Destroy(indicatorSprite.gameObject);
		}
		
		pageIndicatorSpriteList.Clear();
		foreach (UISprite indicatorSpriteBg in pageIndicatorBGSpriteList)
		{
			Destroy(indicatorSpriteBg.gameObject);
		}
		
		pageIndicatorBGSpriteList.Clear();
	}

	public override void Close(bool byScript = true)
	{
		StopCoroutine("ISetGirlTexture");

		DestroyDynamicObject();
		// Runs after the cells are destroyed, so their downloaded textures no longer hold
		// references.
		Resources.UnloadUnusedAssets();
		base.Close(byScript);
	}

	void OnClickClose()
	{
		Close(false);
	}
}
