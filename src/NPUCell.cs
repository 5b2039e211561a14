/*
 * Fills a store reward cell with an icon, a name and an amount for either a store item group or,
 * when that is null, a single store item.
 */
using UnityEngine;

public class NPUCell : MonoBehaviour
{
	[SerializeField]
	private UITexture iconTexture;

	[SerializeField]
	private UILabel titleLable;

	[SerializeField]
	private UILabel CountLable;

	private string carIconPath = "Image/CarIcons/";

	public void SetData(S_StoreItemGroup sStoreItem, S_StoreItem ssItem)
	{
		if (sStoreItem != null)
		{
			// Item types below 20000 are treated as cars: for a group the icon is the fixed file
			// "Image/CarIcons/10000" and the name comes from the car table.
			if (sStoreItem.ItemType < 20000)
			{
				iconTexture.mainTexture = Resources.Load(carIconPath + 10000) as Texture;
			}
			else
			{
				iconTexture.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(sStoreItem.ItemType).Build());
			}
			if (sStoreItem.ItemType < 20000)
			{
				S_Car carType = GameData.Instance.GetCarType(sStoreItem.ItemType);
				titleLable.text = GameData.Instance.GetCarName(carType.Name);
			}
			else if (GameData.Instance.GetParts(sStoreItem.ItemType) != null)
			{
				S_Part parts = GameData.Instance.GetParts(sStoreItem.ItemType);
				titleLable.text = GameData.Instance.GetContentText(parts.Name);
			}
			else
			{
				S_Item itemType = GameData.Instance.GetItemType(sStoreItem.ItemType);
				titleLable.text = GameData.Instance.GetContentText(itemType.Name);
			}
			// Shows the amount with an x prefix, e.g. an amount of 3 shows "x3".
			CountLable.text = "x" + sStoreItem.Amount;
		}
		else
		{
			// In this branch the icon always comes from GetItemTexture, including for car types.
			iconTexture.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(ssItem.ItemType).Build());
			if (ssItem.ItemType < 20000)
			{
				S_Car carType2 = GameData.Instance.GetCarType(ssItem.ItemType);
				titleLable.text = GameData.Instance.GetCarName(carType2.Name);
			}
			else if (GameData.Instance.GetParts(ssItem.ItemType) != null)
			{
				S_Part parts2 = GameData.Instance.GetParts(ssItem.ItemType);
				titleLable.text = GameData.Instance.GetContentText(parts2.Name);
			}
			else
			{
				S_Item itemType2 = GameData.Instance.GetItemType(ssItem.ItemType);
				titleLable.text = GameData.Instance.GetContentText(itemType2.Name);
			}
			CountLable.text = "x" + ssItem.Amount;
		}
	}
}
