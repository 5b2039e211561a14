using UnityEngine;

/// <summary>
/// One row of a set bonus list: how many set pieces it needs and what it gives, greyed while not
/// reached. Index -1 is the blank row.
/// </summary>
public class SetEffectCell : MonoBehaviour
{
	[SerializeField] private UILabel setLabel;
	[SerializeField] private UILabel descLabel;

	public void LoadData(int setIndex, string desc, bool active)
	{
		Color color = active ? Color.white : Color.gray;
		if (setLabel != null)
		{
			setLabel.text = setIndex < 0 ? "-" : setIndex.ToString();
			setLabel.color = color;
		}
		if (descLabel != null)
		{
			descLabel.text = desc;
			descLabel.color = color;
		}
	}
}
