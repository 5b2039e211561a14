using UnityEngine;

/// <summary>Shows a car's performance and its mastery.</summary>
public class CarPerformance : MonoBehaviour
{
	[SerializeField] UILabel performanceLabel;
	[SerializeField] UILabel masteryLabel;

	/// <summary>
	/// The performance shown is that of the total attributes (the base ones when there is no
	/// total); the mastery shows as used over capacity.
	/// </summary>
	public void SetCarPerfData(CarAttributes baseAttr, CarAttributes itemAttr, CarAttributes girlAttr, CarAttributes totalAttr, CarAttributes girlTotalAttr,
		CarAttributes masteryAttr, CarAttributes masteryTotalAttr, int mastery, int masteryCapacity, bool showMastery)
	{
		performanceLabel.text = CommonFunction.CalculatePerformance(totalAttr ?? baseAttr).ToString();
		masteryLabel.gameObject.SetActive(showMastery);
		masteryLabel.text = mastery + "/" + masteryCapacity;
	}
}
