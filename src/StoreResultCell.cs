/*
 * Shows one result entry. StoreResultCellData is built from a car, an item or a girl record and
 * precomputes display fields. StoreResultCell.SetData then chooses the car, girl or item layout by
 * which reference is set, checked in that order. Cars render to a texture through a coroutine,
 * items load their icon by item type, and reward type info adds a label and a background.
 * sortOrder ranks entries by reward type.
 */
using UnityEngine;

public class StoreResultCellData
{
	public string title;

	public string price;

	public string sprite;

	public int grade;

	public string name;

	public ItemInfo itemInfo;

	public CarInfo carInfo;

	public S_GirlInfo sGirlInfo;

	public StoreResultCellData()
	{
	}

	/// <summary>
	/// Stores a copy built from _carInfo and takes name from the car type's ModelHigh. Title, price
	/// and grade stay unset, because SetData reads cars straight from carInfo.
	/// </summary>
	public StoreResultCellData(CarInfo _carInfo, int acquisitionTyp = 0)
	{
		carInfo = CarInfo.CreateBuilder (_carInfo).Build ();
		S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);
		name = sCar.ModelHigh;
	}

	/// <summary>
	/// Keeps the item and fills title, price, sprite and grade through GetItemData.
	/// </summary>
	public StoreResultCellData(ItemInfo itemInfo)
	{
		this.itemInfo = itemInfo;
		GetItemData(itemInfo);
	}

	/// <summary>
	/// Stores a copy. SetData shows the girl by name and by image number 2.
	/// </summary>
	public StoreResultCellData(S_GirlInfo _sGirlInfo)
	{
		sGirlInfo = S_GirlInfo.CreateBuilder (_sGirlInfo).Build ();
	}

	/// <summary>
	/// Ranks by the item's reward type, or else the car's. No reward info gives 7, type 4 gives 8,
	/// type 6 gives 9, and types below 4 give 10. Any other type, or girl-only data, gives 1.
	/// Example: a car with reward type 2 returns 10.
	/// </summary>
	public int sortOrder
	{
		get
		{
			if (itemInfo != null)
			{
				if (!itemInfo.HasRewardTypeInfo)
					return 7;
				if (itemInfo.RewardTypeInfo.RewardType == 4)
					return 8;
				if (itemInfo.RewardTypeInfo.RewardType == 6)
					return 9;
				if (itemInfo.RewardTypeInfo.RewardType < 4)
					return 10;
			}
			else if (carInfo != null)
			{
				if (!carInfo.HasRewardTypeInfo)
					return 7;
				if (carInfo.RewardTypeInfo.RewardType == 4)
					return 8;
				if (carInfo.RewardTypeInfo.RewardType == 6)
					return 9;
				if (carInfo.RewardTypeInfo.RewardType < 4)
					return 10;
			}
			return 1;
		}
	}

	/// <summary>
	/// Looks the item type up first as a part, then as a girl. A part shows its performance in the
	/// price label and keeps its grade. A girl only sets sGirlInfo, so SetData takes the girl
	/// layout. Any other item shows "X n" for DeltaNum with grade 0, and a DeltaNum that is present
	/// and zero leaves every field unset.
	/// </summary>
	private void GetItemData(ItemInfo itemInfo)
	{
		S_Part sPart = GameData.Instance.GetParts(itemInfo.Itemtype);
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(itemInfo.Itemtype);
		if (sPart != null)
		{
			title = GameData.Instance.GetContentText(sPart.Name);
			price = CommonFunction.CalculatePerformance(itemInfo.Attributes).ToString();
			sprite = itemInfo.Itemtype.ToString();
			grade = sPart.Grade;
		}
		else if (sGirlInfo != null)
		{
			this.sGirlInfo = sGirlInfo;
		}
		else
		{
			S_Item sItem = GameData.Instance.GetItemType(itemInfo.Itemtype);
			if (itemInfo.HasDeltaNum && itemInfo.DeltaNum == 0)
			{
				return;
			}
			title = GameData.Instance.GetContentText(sItem.Name);
			if (itemInfo.HasDeltaNum)
			{
				price = "X " + itemInfo.DeltaNum.ToString();
			}
			sprite = itemInfo.Itemtype.ToString();
			grade = 0;
		}
	}
}

public class StoreResultCell : MonoBehaviour
{
	public UISprite bg;

	public UISprite spriteBG;

	public UISprite spriteRing;

	public UILabel title;

	public UILabel price;

	public UITexture sprite;

	public UIPanel spritePanel;

	public GameObject[] star;

	public StoreResultCellData data;

	public UILabel rewardTypeLabel;

	public UISprite acquisition;

	[SerializeField]
	private UISprite spriteUniqueBG;

	/// <summary>
	/// Checks carInfo first, then sGirlInfo, then falls back to the item layout. An item whose type
	/// matched a girl therefore shows as a girl.
	/// </summary>
	public void SetData(StoreResultCellData _data)
	{
		data = _data;
		if (data.carInfo != null)
		{
			S_Car sCar = GameData.Instance.GetCarType(data.carInfo.Cartype);
			GameData.Instance.GetCarNameWithPostfix(data.carInfo, title);
			// Uses the car's own attributes when present, otherwise the base attributes of its
			// type.
			int performance = CommonFunction.CalculatePerformance((!data.carInfo.HasAttributes) ? sCar.Attributes : data.carInfo.Attributes);
			SetPrice(performance.ToString());
			SetGrade(sCar.Grade);
			bg.width = 298;
			spriteBG.width = 272;
			spriteBG.height = 182;
			spriteBG.spriteName = "car_bg";
			spriteUniqueBG.enabled = sCar.UniqueCar;
			spriteUniqueBG.width = spriteBG.width;
			spriteUniqueBG.height = spriteBG.height;
			spriteRing.enabled = false;
			sprite.width = 246;
			sprite.height = 156;
			// The texture arrives through the callback. A null texture leaves the sprite
			// unchanged.
			StartCoroutine(OpponentCarWindow.Instance.IRenderCarToTexture(data.carInfo, delegate (Texture2D tex)
			{
				if (tex != null)
				{
					sprite.mainTexture = tex;
				}
			}, sprite.width, sprite.height, Color.clear, 25f / 255f, 106f / 255f));
			if (data.carInfo.HasRewardTypeInfo)
			{
				SetRewardType(data.carInfo.RewardTypeInfo);
			}
		}
		else if (data.sGirlInfo != null)
		{
			sprite.width = 160;
			sprite.height = 160;
			spritePanel.clipping = UIDrawCall.Clipping.SoftClip;
			SetTitle(GameData.Instance.GetGameText("NewHeroineContact"));
			SetPrice(GameData.Instance.GetContentText(data.sGirlInfo.Name));
			int imageNum = 2;
			sprite.mainTexture = (ResourceManager.Instance.Load("Image/GirlImage/" + data.sGirlInfo.Id.ToString() + "_" + imageNum.ToString()) as Texture);
			spriteRing.enabled = true;
			spriteBG.enabled = false;
			spriteUniqueBG.enabled = false;
		}
		else
		{
			// Decal items get a wide 226 by 135 image on a 240 by 160 background. Other items get
			// a square 160.
			if (GameData.Instance.GetIsDecalItem(data.itemInfo))
			{
				sprite.width = 226;
				sprite.height = 135;
				spriteBG.width = 240;
				spriteBG.height = 160;
			}
			else
			{
				sprite.width = 160;
				sprite.height = 160;
				spriteBG.width = 160;
				spriteBG.height = 160;
			}
			SetTitle(data.title);
			SetPrice(data.price);
			SetGrade(data.grade);
			SetSprite(data.sprite);
			spriteUniqueBG.enabled = false;
			spriteRing.enabled = false;
			if (data.itemInfo.HasRewardTypeInfo)
			{
				SetRewardType(data.itemInfo.RewardTypeInfo);
			}
		}
	}

	/// <summary>
	/// Types 1, 2 and 3 show grade S, A and B on bg3. Type 4 shows the container label, and type 6
	/// uses bg2 with the additional label. Types 5, 7, 8 and any unlisted type change nothing
	/// except the car offset. Showing a label lifts the title to y 114.
	/// </summary>
	private void SetRewardType(RewardTypeInfo rewardInfo)
	{
		System.Action showRewardLabel = delegate
		{
			rewardTypeLabel.enabled = true;
			title.transform.localPosition = new Vector3(0f, 114f, 0f);
		};
		if (data.carInfo != null)
		{
			// Cars with reward info move their background and image up by 5.
			spriteBG.transform.localPosition = new Vector3(0f, 5f, 0f);
			sprite.transform.localPosition = new Vector3(0f, 5f, 0f);
		}
		switch (rewardInfo.RewardType)
		{
		case 3:
			bg.spriteName = "bg3";
			showRewardLabel();
			rewardTypeLabel.text = string.Format(GameData.Instance.GetGameText("reward_grade"), "B");
			break;
		case 2:
			bg.spriteName = "bg3";
			showRewardLabel();
			rewardTypeLabel.text = string.Format(GameData.Instance.GetGameText("reward_grade"), "A");
			break;
		case 1:
			bg.spriteName = "bg3";
			showRewardLabel();
			rewardTypeLabel.text = string.Format(GameData.Instance.GetGameText("reward_grade"), "S");
			break;
		case 4:
			showRewardLabel();
			rewardTypeLabel.text = GameData.Instance.GetGameText("reward_container");
			break;
		case 5:
			break;
		case 6:
			showRewardLabel();
			bg.spriteName = "bg2";
			rewardTypeLabel.text = GameData.Instance.GetGameText("reward_additional");
			break;
		case 7:
			break;
		case 8:
			break;
		}
	}

	public void SetTitle(string title)
	{
		this.title.text = title;
	}

	public void SetPrice(string price)
	{
		this.price.text = price;
	}

	/// <summary>
	/// Expects the item type as decimal text, as GetItemData writes it. Null or empty keeps the
	/// current texture.
	/// </summary>
	public void SetSprite(string sprite)
	{
		if (sprite != null && !sprite.Equals(string.Empty))
		{
			this.sprite.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(int.Parse(sprite)).Build());
		}
	}

	/// <summary>
	/// Shows the first grade stars and shifts each one left by 15 per star beyond the first.
	/// Example: grade 3 moves stars 0 to 2 left by 30. The shift adds to the current positions, so
	/// a second call moves them again. A grade of 0 or less shows none.
	/// </summary>
	public void SetGrade(int grade)
	{
		int starShift = 15 * (grade - 1);
		for (int i = 0; i < grade; i++)
		{
			star[i].SetActive(true);
			Vector3 localPosition = star[i].transform.localPosition;
			localPosition.x -= starShift;
			star[i].transform.localPosition = localPosition;
		}
	}
}
