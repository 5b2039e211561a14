/*
 * Represents one gift icon in a girl's memory list and opens a description popup for it on tap.
 * SetData stores the ids and item info and hides the new marker. SetIconState then decides whether
 * taps are answered and whether the marker shows. Tapping a newly opened gift clears its new
 * status in GameData and refreshes the memory popup before the description opens.
 */
using UnityEngine;

public class MemoryGiftCell : MonoBehaviour {


	public enum IconState{ OPEN, CLOSE, NEWOPEN, }

	[SerializeField] private UISprite newSprite;

	private int itemID;
	private int girlID;
	private float width;
	private float height;
	private S_GirlItemInfo girlItemInfo;

	private IconState iconState = IconState.CLOSE;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}

	public void SetData(int _itemID, int _girlID, S_GirlItemInfo _girlItemInfo = null)
	{
		itemID = _itemID;
		girlID = _girlID;
		girlItemInfo = _girlItemInfo;

		newSprite.enabled = false;
	}

	public void SetIconState(IconState _iconState)
	{
		iconState = _iconState;
		// Only NEWOPEN turns the marker on; other states leave it as it was.
		if (iconState == IconState.NEWOPEN)
			newSprite.enabled = true;
	}

	private void SetPosition(Vector3 localPos)
	{
		this.transform.localPosition = localPos;
	}

	// Update is called once per frame
	void Update () {
	
	}

	// 선물정보 띄워줌.

	public void OnClickIcon()
	{
		if (iconState == IconState.CLOSE)
			return;

		if (iconState == IconState.NEWOPEN)
		{
			newSprite.enabled = false;
			GameData.Instance.RemoveItemFromNewGiftArray(girlID, itemID);
			PopupManager.GetInstance().GetPopup<MemoryPopup>().Reflash();
		}

		Vector3 localPos = this.transform.localPosition;
		// Flags come from the cell's local position: x above 5 adds DIR and y above 120 adds TOP.
		// A cell at (10, 130) gets DIR | TOP, and one at (0, 0) gets neither.
		GiftItemDescPopup.RectType rectType = (GiftItemDescPopup.RectType)0;

		if(localPos.x > 5)
			rectType = rectType | GiftItemDescPopup.RectType.DIR;
		if(localPos.y > 120)
			rectType = rectType | GiftItemDescPopup.RectType.TOP;

		if (girlItemInfo != null)
		{
			if(((int)rectType & ((int)GiftItemDescPopup.RectType.DIR)) > 0 ) 
			{
			}
			else
			{
				this.transform.parent.GetComponent<UICenterOnChild>().CenterOn(this.transform , true);
			}

			GiftItemDescPopup giftItemDescPopup = PopupManager.GetInstance().GetPopup<GiftItemDescPopup>();
			
			if(giftItemDescPopup == null)
			{
				PopupManager.GetInstance().AddGiftDescPopup(
					rectType,
					this.transform,
					girlItemInfo.Name,
					girlItemInfo.Desc,
					128,128 );
			}
			else
			{
				// An open description popup is closed first, so only one is shown at a time.
				giftItemDescPopup.Close(true);
				PopupManager.GetInstance().AddGiftDescPopup(
					rectType,
					this.transform,
					girlItemInfo.Name,
					girlItemInfo.Desc,
					128,128 );
			}

		}


	}
}
