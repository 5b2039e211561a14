/*
 * Shows one gift from a girl as an image with a name or amount label. The first kind present wins,
 * in this order: cash, coin, character exp, item, girl item, then car; from a list only the first
 * entry is shown. Currency kinds show an icon sprite, a fixed icon texture and the amount. Items
 * take their texture and name from GameData, and a car is rendered into a texture by a coroutine,
 * so its image appears later.
 */
using UnityEngine;

public class GiftPopup : Popup 
{
	public UITexture giftTexture = null;
	public UILabel giftNameLabel = null;
	public UISprite giftIconSprite = null;
	[SerializeField] UISprite carBGSprite;

	GiftFromGirl giftInfo = null;

	public void SetPopup(GiftFromGirl _giftInfo)
	{
		this.giftInfo = _giftInfo;

		// Width and the car background are reset first because only the car case changes them.
		giftTexture.width = 160;
		carBGSprite.enabled = false;

		if (giftInfo.HasCash == true)
		{
			giftIconSprite.gameObject.SetActive(true);
			giftIconSprite.spriteName = "ico_gold";
			giftIconSprite.MakePixelPerfect();

			giftTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/61002") as Texture;
			// N0 adds group separators and no decimals, e.g. 12345 becomes 12,345 in an English
			// culture. The exp amount is shown without formatting.
			giftNameLabel.text = giftInfo.Cash.ToString("N0");
		}
		else if (giftInfo.HasCoin == true)
		{
			giftIconSprite.gameObject.SetActive(true);
			giftIconSprite.spriteName = "ico_credit";
			giftIconSprite.MakePixelPerfect();

			giftTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/61001") as Texture;
			giftNameLabel.text = giftInfo.Coin.ToString("N0");
		}
		else if (giftInfo.HasCharexp == true)
		{
			giftIconSprite.gameObject.SetActive(true);
			giftIconSprite.spriteName = "ico_exp";
			giftIconSprite.MakePixelPerfect();

			giftTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/61003") as Texture;
			giftNameLabel.text = giftInfo.Charexp.ToString();
		}
		else if (giftInfo.ItemInfoCount > 0)
		{
			giftIconSprite.gameObject.SetActive(false);

			// If the entry or its type is not found, the texture and label keep whatever they held
			// before.
			ItemInfo itemInfo = giftInfo.GetItemInfo(0);
			if (itemInfo != null)
			{
				S_Item sItem = GameData.Instance.GetItemType(itemInfo.Itemtype);
				if (sItem != null)
				{
					giftTexture.mainTexture = GameData.Instance.GetItemTexture(itemInfo);
					giftNameLabel.text = GameData.Instance.GetContentText(sItem.Name);
				}
			}
		}
		else if (giftInfo.GirlItemInfoCount > 0)
		{
			giftIconSprite.gameObject.SetActive(false);

			GirlItemInfo girlItemInfo = giftInfo.GetGirlItemInfo(0);
			if (girlItemInfo != null)
			{
				S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
				if (sGirlItemInfo != null)
				{
					giftTexture.mainTexture = GameData.Instance.GetGirlItemTexture(sGirlItemInfo);
					giftNameLabel.text = GameData.Instance.GetContentText(sGirlItemInfo.Name);
				}
			}
		}
		else if (giftInfo.CarInfoCount > 0)
		{
			carBGSprite.enabled = true;
			giftIconSprite.gameObject.SetActive(false);

			CarInfo carInfo = giftInfo.GetCarInfo(0);
			if (carInfo != null)
			{
				S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);
				if (sCar != null)
				{
					// The car image is wider, and the width is set before the coroutine starts
					// because it is passed in as the render size.
					giftTexture.width = 245;
					StartCoroutine(OpponentCarWindow.Instance.IRenderCarToTexture(carInfo, tex =>
					{
						giftTexture.mainTexture = tex;
					},giftTexture.width, giftTexture.height, new Color(0,0,0,0), 0.098039215686275f, 0.415686274509804f));

					giftNameLabel.text = GameData.Instance.GetCarName(sCar.Name);
				}
			}
		}
	}
}
