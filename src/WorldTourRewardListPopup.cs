/*
 * Builds a popup that lists the world tour rewards for each of five rank tiers. SetPopup writes
 * the season title and then looks up each tier's range of reward entries. Cash and coin amounts go
 * into per-tier labels, and every other reward is spawned as a car, decal or other cell, laid out
 * left to right in that tier's row. Car cells are kept so that LoadCarImage can load them one
 * after another once layout is done. Update opens a tooltip popup when a new touch lands on a
 * spawned cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldTourRewardListPopup : Popup
{
	[SerializeField]
	private UILabel rankTagLabel;
	
	[SerializeField]
	private UILabel rewardTagLabel;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel[] cashTierLabel;

	[SerializeField]
	private UILabel[] coinTierLabel;
	
	[SerializeField]
	private GameObject itemInfoObject;

	[SerializeField]
	private UILabel itemNameLabel;
	
	[SerializeField]
	private UISprite itemBGSprite;
	/// <summary>
	/// Touch count from the last frame, so Update reacts only on the frame a touch begins and not
	/// on every frame it is held.
	/// </summary>
	private int prevTouchCount;
	
	private List<WorldTourRewardListCarCell> carCellList = new List<WorldTourRewardListCarCell>();

	private void Start()
	{
		rankTagLabel.text = GameData.Instance.GetGameText("world_tour_reward_list_rank");
		rewardTagLabel.text = GameData.Instance.GetGameText("world_tour_reward_list_reward");
	}

	/// <summary>
	/// Raises every UIPanel under this popup by the base depth so the children draw above it.
	/// GetComponentsInChildren also returns this object's own panel, so the last line sets that
	/// panel back to the base value.
	/// </summary>
	public void SetDepth()
	{
		int baseDepth = base.GetGameObject().GetComponent<UIPanel>().depth;

		UIPanel[] panelList = this.GetComponentsInChildren<UIPanel>();
		foreach (UIPanel panel in panelList) {
			panel.depth += baseDepth;
		}

		base.GetComponent<UIPanel>().depth = baseDepth;
	}

	public void SetPopup()
	{
		WorldTourInfo worldTourInfo = GameData.Instance.user.WorldTour;
		if( worldTourInfo.HasIsPreSeason && worldTourInfo.IsPreSeason == true ) {
			titleLabel.text = GameData.Instance.GetGameText( "world_tour_pretitle" );
		}
		else {
			string monthText = GameData.Instance.GetGameText("month_" + worldTourInfo.Month) + " " + worldTourInfo.Year;
			titleLabel.text = string.Format( GameData.Instance.GetGameText("world_tour_title"), monthText ) + " " +
				GameData.Instance.GetGameText("world_tour_season _" + worldTourInfo.Season) + " " + GameData.Instance.GetGameText("world_tour_reward_get");
		}


		WorldTourInfo worldTour = GameData.Instance.user.WorldTour;
		// The reward tables repeat: seasonId wraps into 1 to max, so with a max of 4 a SeasonId of
		// 5 uses table 2.
		int seasonId = worldTour.SeasonId % GameData.Instance.GetMaxWorldTourRewardSeason() + 1;
		// 랭크보상을 표시한다.
		for (int i = 0; i < 5; i++) {
			// Tier 0's row starts at y 113 and the others at 104 minus 92 per tier, so tier 1 sits
			// at 12 and tier 2 at -80.
			float y = 113;
			float x = 110;
			float offset = 0f;
			if (i > 0) {
				y = 104;
			}
			
			int indexStart;
			int indexEnd;
			// Tier i+1's rewards sit at indexStart up to, but not including, indexEnd; an empty
			// range leaves that row untouched.
			GameData.Instance.FindWorldTourReward( seasonId, i + 1, out indexStart, out indexEnd );
			int rewardCount = indexEnd - indexStart;
			for (int index = indexStart; index < indexEnd; index++) {
				S_WorldTourReward reward = GameData.Instance.GetWorldTourReward(index);
				ItemInfo item = ItemInfo.CreateBuilder()
					.SetItemtype( reward.Reward )
					.SetDeltaNum( reward.Amount ).Build();
				
				// 결과에 따라 알맞은 보상 아이템을 표시한다.
				switch (reward.Rid) {
				case 2:	// 캐쉬
					cashTierLabel[i].text = item.DeltaNum.ToString("N0");
					break;
				case 3: // 코인
					coinTierLabel[i].text = item.DeltaNum.ToString("N0");
					break;
				default:
					if (GameData.Instance.GetIsCarItem(item) == true) {
						GameObject rewardCarCellObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/WorldTourRewardListCarCell")) as GameObject;
						rewardCarCellObject.transform.parent = this.transform;
						rewardCarCellObject.transform.localScale = Vector3.one;
						rewardCarCellObject.transform.localPosition = new Vector3( x + offset, y - i * 92, 0 );	
						
						WorldTourRewardListCarCell carCell = rewardCarCellObject.GetComponent<WorldTourRewardListCarCell>();
						// SetData returns the cell width, and half of it is used. The first cell
						// sits at x. Each later cell is placed at x plus offset and then moved
						// right by its own half-width, and offset grows by half-width plus 10.
						// With half-widths 40 and 30, the first cell is at 110 and the second at
						// 190, leaving 10 units between their edges.
						float width = carCell.SetData( item, i )/2;
						
						if( offset != 0 ) {
							Vector3 localPosition = rewardCarCellObject.transform.localPosition;
							localPosition.x += width;
							offset += width;
							rewardCarCellObject.transform.localPosition = localPosition;
						}
						offset += width + 10;

						carCellList.Add( carCell );
					} else if( GameData.Instance.GetIsDecalItem( item ) == true ) {
						GameObject rewardDecalCellObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/WorldTourRewardListDecalCell")) as GameObject;
						rewardDecalCellObject.transform.parent = this.transform;
						rewardDecalCellObject.transform.localScale = Vector3.one;
						rewardDecalCellObject.transform.localPosition = new Vector3( x + offset, y - i * 92, 0 );
						
						WorldTourRewardListDecalCell decalCell = rewardDecalCellObject.GetComponent<WorldTourRewardListDecalCell>();
						float width = decalCell.SetData( item, i )/2;
						
						if( offset != 0 ) {
							Vector3 localPosition = rewardDecalCellObject.transform.localPosition;
							localPosition.x += width;
							offset += width;
							rewardDecalCellObject.transform.localPosition = localPosition;
						}
						offset += width + 10;
					} else {
						GameObject rewardOtherCellObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/WorldTourRewardListOtherCell")) as GameObject;
						rewardOtherCellObject.transform.parent = this.transform;
						rewardOtherCellObject.transform.localScale = Vector3.one;
						rewardOtherCellObject.transform.localPosition = new Vector3( x + offset, y - i * 92, 0 );
						
						WorldTourRewardListOtherCell otherCell = rewardOtherCellObject.GetComponent<WorldTourRewardListOtherCell>();
						float width = otherCell.SetData( item, i )/2;
						
						if( offset != 0 ) {
							Vector3 localPosition = rewardOtherCellObject.transform.localPosition;
							localPosition.x += width;
							offset += width;
							rewardOtherCellObject.transform.localPosition = localPosition;
						}
						offset += width + 10;
					}
					break;
				}
			}
		}
		// Images load only after every car cell of every tier exists.
		StartCoroutine(LoadCarImage());
	}

	public IEnumerator LoadCarImage()
	{
		foreach( WorldTourRewardListCarCell cell in carCellList ) {
			// Each cell's LoadData finishes before the next one starts, so images arrive in tier
			// order.
			yield return StartCoroutine(cell.LoadData());
		}

		yield return null;
	}
	
	void OnClickClose()
	{
		Close();
	}

	private void Update()
	{
		WorldTourRewardListCarCell carCell = null;
		WorldTourRewardListDecalCell decalCell = null;
		WorldTourRewardListOtherCell otherCell = null;
		
		// 터치시 툴팁을 표시하기위한 코드
		if( UICamera.touchCount > 0 && prevTouchCount == 0 && UICamera.hoveredObject != null ) {
			carCell = UICamera.hoveredObject.GetComponent<WorldTourRewardListCarCell>();
			decalCell = UICamera.hoveredObject.GetComponent<WorldTourRewardListDecalCell>();
			otherCell = UICamera.hoveredObject.GetComponent<WorldTourRewardListOtherCell>();
		}
		
		// Stored after the check above, so the next frame compares against this frame.
		prevTouchCount = UICamera.touchCount;
		
		// A cell hit by a new touch opens a tooltip popup with its item. Any other frame hides the
		// item info panel if it is showing.
		if( carCell != null ) {
			PopupManager.GetInstance().AddTooltipLinkPopup( carCell.GetItemInfo(), null );
		} else if( decalCell != null ) {
			PopupManager.GetInstance().AddTooltipLinkPopup( decalCell.GetItemInfo(), null );
		} else if( otherCell != null ) {
			PopupManager.GetInstance().AddTooltipLinkPopup( otherCell.GetItemInfo(), null );
		} else {
			if (itemInfoObject.activeSelf == true) {
				itemInfoObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Places the item name panel beside a cell, on the side nearer the popup's center. The
	/// background is 120 wide or the label width plus 40, whichever is larger. The shift is half of
	/// the background plus the cell width, plus 20: a label of 100 and a cell of 60 give a
	/// background of 140 and a shift of 120, to the left when the cell lies right of center.
	/// </summary>
	private void SetItemInfoObject( string componentName, GameObject position, float width )
	{	
		itemNameLabel.text = componentName;
		
		Vector3 pos = base.transform.InverseTransformPoint(position.transform.position);
		itemBGSprite.width = (int)Mathf.Max(120, itemNameLabel.printedSize.x + 40);
		int offset = (int)((itemBGSprite.width + width) * 0.5f + 20);
		offset *= pos.x > 0f ? -1 : 1;
		pos.x = pos.x + offset;
		itemInfoObject.transform.localPosition = pos;
	}
}
