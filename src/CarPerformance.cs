using UnityEngine;

/// <summary>Shows a car's performance: the base figure, what the parts and the passenger add, the total, and the mastery.</summary>
public class CarPerformance : MonoBehaviour
{
	[SerializeField] UILabel performanceLabel;
	[SerializeField] UILabel basePerformanceLabel;
	[SerializeField] UILabel itemPerformanceLabel;
	[SerializeField] UILabel girlPerformanceLabel;
	[SerializeField] UILabel masteryPerformanceLabel;
	[SerializeField] UILabel masteryLabel;

	/// <summary>
	/// The total is that of the attributes with the passenger's when there are any, else the total
	/// attributes, else the base ones; what the parts, the passenger and the mastery add shows with
	/// its sign, empty for a set not given. The mastery shows as used over capacity.
	/// </summary>
	public void SetCarPerfData(CarAttributes baseAttr, CarAttributes itemAttr, CarAttributes girlAttr, CarAttributes totalAttr, CarAttributes girlTotalAttr,
		CarAttributes masteryAttr, CarAttributes masteryTotalAttr, int mastery, int masteryCapacity, bool showMastery)
	{
		performanceLabel.text = CommonFunction.CalculatePerformance(girlTotalAttr ?? totalAttr ?? baseAttr).ToString();
		basePerformanceLabel.text = CommonFunction.CalculatePerformance(baseAttr).ToString();
		itemPerformanceLabel.text = Bonus(itemAttr);
		girlPerformanceLabel.text = Bonus(girlAttr);

		masteryPerformanceLabel.gameObject.SetActive(showMastery);
		masteryLabel.gameObject.SetActive(showMastery);
		masteryPerformanceLabel.text = masteryTotalAttr == null ? Bonus(masteryAttr) : CommonFunction.CalculatePerformance(masteryTotalAttr) + " (" + Bonus(masteryAttr) + ")";
		masteryLabel.text = mastery + "/" + masteryCapacity;
	}

	private static string Bonus(CarAttributes attr)
	{
		return attr == null ? string.Empty : CommonFunction.CalculatePerformance(attr).ToString("+#;-#;+0");
	}
}
