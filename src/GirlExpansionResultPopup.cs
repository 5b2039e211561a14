/*
 * Fills a result panel that compares a girl's stars and performance numbers before and after a
 * rarity change. The caller supplies both rarities, and the before and after records are looked up
 * from them.
 */
using UnityEngine;

public class GirlExpansionResultPopup : Popup 
{
	[SerializeField]
	private GirlRarityBar beforeGirlRarityBar;

	[SerializeField]
	private GirlRarityBar afterGirlRarityBar;

	[SerializeField]
	private UILabel beforePerformanceLabel;

	[SerializeField]
	private UILabel afterPerformanceLabel;

	public void SetPopup(int girlID, int beforeRarity, int afterRarity)
	{
		useDamping = false;
		S_GirlInfo basicGirlInfo = GameData.Instance.GetBasicSGirlInfo(girlID);
		S_GirlInfo beforeGirlInfo = GameData.Instance.GetSGirlInfo(girlID, beforeRarity);
		S_GirlInfo afterGirlInfo = GameData.Instance.GetSGirlInfo(girlID, afterRarity);

		// Both bars take their star color from the base-rarity record, so only the star count
		// differs between them.
		beforeGirlRarityBar.SetNumStar(beforeRarity);
		beforeGirlRarityBar.SetStarColor(basicGirlInfo.Rarity);
		afterGirlRarityBar.SetNumStar(afterRarity);
		afterGirlRarityBar.SetStarColor(basicGirlInfo.Rarity);

		// Both values read familiarity level 4, the level an expansion needs, so the two labels
		// compare the same level.
		beforePerformanceLabel.text = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, beforeRarity)).ToString();
		afterPerformanceLabel.text = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, afterRarity)).ToString();
	}
}
