using UnityEngine;

/// <summary>
/// One date spot on a zone page of the date map: its name, a ticket mark for ticket spots and a
/// lock while the spot is not open. A click on an open spot asks the map to start the date there.
/// </summary>
public class DateCell : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UISprite ticketSprite;
	[SerializeField] private UISprite lockSprite;

	/// <summary>
	/// Coins a date at a spot without a ticket costs.
	/// </summary>
	[HideInInspector] public int dateCost;

	private SSDateMap dateMap;
	private S_DatingPlace datingPlace;
	private DatingPlaceInfo placeInfo;

	public void SetData(SSDateMap _dateMap, DatingPlaceInfo _placeInfo)
	{
		dateMap = _dateMap;
		placeInfo = _placeInfo;
		datingPlace = GameData.Instance.GetDatingPlace(placeInfo.Placeid);
		dateCost = (int)GameData.Instance.GetVConstNumber("dateCoinCost", 0);

		gameObject.name = placeInfo.Placeid.ToString();
		if (nameLabel != null)
			nameLabel.text = datingPlace != null ? GameData.Instance.GetContentText(datingPlace.Name) : string.Empty;
		if (ticketSprite != null)
			ticketSprite.enabled = datingPlace != null && datingPlace.HasTicketid;
		if (lockSprite != null)
			lockSprite.enabled = !IsOpen();
	}

	/// <summary>
	/// A spot is open while bit 0 of its state (locked) is clear, as the date tickets read it.
	/// </summary>
	public bool IsOpen()
	{
		return placeInfo != null && (placeInfo.State & 1) == 0;
	}

	public int GetPlaceID()
	{
		return placeInfo != null ? placeInfo.Placeid : -1;
	}

	public S_DatingPlace GetDatingPlace()
	{
		return datingPlace;
	}

	private void OnClickCell()
	{
		if (dateMap != null && datingPlace != null && IsOpen())
			dateMap.OnClickDateCell(this);
	}
}
