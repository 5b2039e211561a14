/*
 * Builds a two-tab gift collection screen for one girl, with one tab for items and one for
 * costumes, each shown as a scroll view of cells. SetData loads both memory lists through
 * GetMemory, lays out the cells with InitScroll coroutines, writes the unlocked/total counters and
 * opens on the costume tab. The tab callbacks swap which tab object is active, restyle the two
 * header buttons and close any open item description popup. DestroyData clears both lists and
 * destroys every cell in giftCellList, which holds the cells of both scroll views.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftTab : MonoBehaviour
{
	private enum FocusType
	{
		NONE = 0,
		CLOTHES,
		STUFF,
	}

	[SerializeField]
	private GameObject stuffTab;
	[SerializeField]
	private GameObject clothesAccTab;
	[SerializeField]
	private MemoryCategoryButton clothesAccButton;
	[SerializeField]
	private MemoryCategoryButton stuffButton;
	[SerializeField]
	private UIScrollView stuffScrollView;
	[SerializeField]
	private UIScrollView costumeScrollView;
	[SerializeField]
	private UILabel stuffCountLabel;
	[SerializeField]
	private UILabel clothesAccCountLabel;
	[SerializeField]
	private UISprite stuffIconSprite;
	[SerializeField]
	private UISprite clothesIconSprite;
	[SerializeField]
	private UILabel stuffLabel;
	[SerializeField]
	private UILabel clothesAccLabel;
	
	/// <summary>
	/// Tracks the active tab so that clicking it again is ignored; SetData resets it to CLOTHES.
	/// </summary>
	private FocusType fType = FocusType.CLOTHES;
	private List<MemoryCell> stuffList;
	private List<MemoryCell> costumeList;
	private GiftItemDescPopup	descPopup;

	private List<MemoryGiftCell> giftCellList = new List<MemoryGiftCell>();

	private int stuffCount;
	private int costumeCount;
	private int girlId;
	/**
	 * Main
	 */
	// Use this for initialization
	void Start()
	{

	}

	/**
	 * Data setting
	 */
	private void FocusStuff()
	{
		// Mirror image of FocusClothes: the focused header gets the larger offsets and its icon is
		// raised and fully opaque, while the other icon sits lower at 0.3 alpha.
		stuffButton.SetFocus(true, ()=> new Vector3(0.0f, 26.0f, 0.0f), ()=> new Vector3(0.0f, -17.0f, 0.0f));
		clothesAccButton.SetFocus(false, ()=> new Vector3(0.0f, 8.0f, 0.0f), null);
		
		stuffIconSprite.transform.localPosition 	= new Vector3(-146.0f, 4.0f, 0.0f);
		clothesIconSprite.transform.localPosition	= new Vector3(-146.0f, -2.0f, 0.0f);
		stuffIconSprite.alpha = 1.0f;
		clothesIconSprite.alpha = 0.3f;
	}

	private void FocusClothes()
	{
		clothesAccButton.SetFocus(true, ()=> new Vector3(0.0f, 30.0f, 0.0f), ()=> new Vector3(0.0f, -12.0f, 0.0f));
		stuffButton.SetFocus(false, ()=> new Vector3(0.0f, 9.0f, 0.0f), null);

		clothesIconSprite.transform.localPosition	= new Vector3(-146.0f, 8.0f, 0.0f);
		stuffIconSprite.transform.localPosition 	= new Vector3(-146.0f, -3.0f, 0.0f);
		clothesIconSprite.alpha = 1.0f;
		stuffIconSprite.alpha = 0.3f;
	}

	public void SetData(int _girlId, MyGirlInfo _myGirlInfo, S_GirlInfo _sGirlInfo)
	{
		this.girlId = _girlId;

		// Each list holds every memory in the girl's range for that category, locked or not, while
		// the out count covers only the unlocked ones.
		stuffList = GetMemory(this.girlId, "Item", out stuffCount);
		costumeList = GetMemory(this.girlId, "Costume", out costumeCount);

		// StartCoroutine runs each coroutine up to its first yield, so in the usual case both
		// grids are built before this call returns.
		InitAllScroll();
		fType = FocusType.CLOTHES;
		FocusClothes();

		// Renders an NGUI colour tag followed by unlocked/total; for example, 3 unlocked out of 10
		// gives "(3/10)" in that colour.
		stuffCountLabel.text = "[f5bb41](" + stuffCount + "/" + stuffList.Count + ")";
		clothesAccCountLabel.text = "[f5bb41](" + costumeCount + "/" + costumeList.Count + ")";

		// Sets whichever UILabel Unity finds first on this object or its children to the girl's
		// name followed by the localized tab title.
		GetComponentInChildren<UILabel>().text = GameData.Instance.GetContentText(_sGirlInfo.Name) + GameData.Instance.GetGameText("memory_gifttab_Title");

		clothesAccTab.SetActive(true);
		stuffTab.SetActive(false);
	}

	private void InitAllScroll()
	{
		StartCoroutine(InitScroll(stuffScrollView, stuffList));
		StartCoroutine(InitScroll(costumeScrollView, costumeList));
	}
	private IEnumerator InitScroll(UIScrollView scrollView, List<MemoryCell> list)
	{
		// Grid of seven columns 145 units apart, starting at (-435, 135); after the seventh cell
		// the next row starts 140 lower, so cell 8 lands at (-435, -5).
		int yPos = 135;
		int xPos = -435;
		int count = 1;
		foreach(MemoryCell memoryCell in list)
		{
			GameObject cellObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/MemoryGiftCell")) as GameObject;
			cellObject.transform.parent = scrollView.transform;
			cellObject.transform.localScale = Vector3.one;
			cellObject.transform.localPosition = new Vector3(xPos, yPos, 0.0f);
			cellObject.GetComponent<UIDragScrollView>().scrollView = scrollView;

			xPos += 145;
			if(count % 7 == 0)
			{
				yPos += -140;
				xPos = -435;
				// Reset to 0 and then incremented at the end of the loop, so each new row counts 1
				// to 7 again.
				count = 0;
			}

			MemoryGiftCell cell = cellObject.GetComponent<MemoryGiftCell>();
			UITexture	iconTexture = cellObject.GetComponentInChildren<UITexture>();

			S_GirlItemInfo sitemInfo = GameData.Instance.GetSGirlItemInfo(memoryCell.memory.Id);
			cell.SetData(memoryCell.memory.Id, girlId, sitemInfo);

			if(cell == null || iconTexture == null)
				yield return null;

			// A non-null state means the memory is unlocked and shows its real icon, marked new
			// while GameData still flags it; otherwise the cell is locked and shows the empty-slot
			// icon.
			if(memoryCell.memState != null)
			{
				S_GirlMemory girlMem = memoryCell.memory;
				if(GameData.Instance.GetIsNewGift(girlId,memoryCell.memory.Id))
				{
					cell.SetIconState(MemoryGiftCell.IconState.NEWOPEN);
				}
				else
				{
					cell.SetIconState(MemoryGiftCell.IconState.OPEN);
				}
				iconTexture.mainTexture = GameData.Instance.GetGirlItemTexture(sitemInfo);
			}
			else
			{
				cell.SetIconState(MemoryGiftCell.IconState.CLOSE);
				iconTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlItemIcon/emptyslot") as Texture;
			}

			giftCellList.Add(cell);

			++count;
		}

		// Adds a disabled UICenterOnChild, then ResetPosition returns the view to its start once
		// all cells are placed.
		scrollView.gameObject.AddComponent<UICenterOnChild>().enabled = false;
		scrollView.ResetPosition();
		yield return null;
	}

	public List<MemoryCell> GetMemory(int _girlId, string category, out int count)
	{
		count = 0;
		List<MemoryCell> list = new List<MemoryCell>();

		int rangeStart, rangeEnd;
		GameData.Instance.GetMemorySet(_girlId, category, out rangeStart, out rangeEnd);

		// rangeEnd is exclusive, so a range from 100 to 110 yields ten cells.
		for(int memoryID = rangeStart; memoryID < rangeEnd; ++memoryID)
		{
			S_GirlMemory girlMem = GameData.Instance.girlMemoryTable.GetGirlMemory(memoryID);

			MemoryState memState = GameData.Instance.GetGirlMemoryState(_girlId, girlMem.Id);
			if(memState != null)
			{
				++count;
			}
			list.Add(new MemoryCell(girlMem, memState));
		}

		return list;
	}

	public void ShowDesc()
	{
	}

	/**
	 * Callback
	 */
	private void OnClickStuff()
	{
		// Acts only on a real tab change; clicking the tab that is already active does nothing.
		if(fType != FocusType.STUFF)
		{
			fType = FocusType.STUFF;
			FocusStuff();

			stuffTab.SetActive(true);
			clothesAccTab.SetActive(false);

			// CHANGE: 탭 바뀔 때 아이템 설명창 닫음
			CloseDesc();
		}
	}
	
	private void OnClickClothesAcc()
	{
		if(fType != FocusType.CLOTHES)
		{
			fType = FocusType.CLOTHES;
			FocusClothes();

			stuffTab.SetActive(false);
			clothesAccTab.SetActive(true);

			// CHANGE: 탭 바뀔 때 아이템 설명창 닫음
			CloseDesc();
		}
	}

	public void OnClickIcon()
	{
	}

	public void CloseDesc()
	{
		GiftItemDescPopup popup = PopupManager.GetInstance().GetPopup<GiftItemDescPopup>();
		if(popup != null)
		{
			popup.CloseDesc();
		}
	}

	public void DestroyData()
	{
		CloseDesc();

		if(stuffList != null)
		{
			stuffList.Clear();
			stuffList = null;
		}

		if(costumeList != null)
		{
			costumeList.Clear();
			costumeList = null;
		}

		// Destroys the cell objects of both tabs, then clears the list so that a later SetData
		// starts empty.
		foreach(MemoryGiftCell giftCell in giftCellList)
		{
			Destroy(giftCell.gameObject);
		}
		giftCellList.Clear();
	}
}
