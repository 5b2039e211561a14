/*
 * Fills an upgrade-details panel from an upgrade-info message: four bonus rows and a combined
 * chance. SetData resets the rows before any check, so a null message leaves a cleared panel. It
 * returns true only when the combined chance is non-zero.
 */
using UnityEngine;

public class UpgradeDetailContext : MonoBehaviour 
{
	//! variable
	[SerializeField]
	private UILabel title;	
	[SerializeField]
	private UILabel[] menu;
	[SerializeField]
	private UILabel[] context;
	[SerializeField]
	private UILabel statUpgradeAddChanceLabel;
	
	//! function
	public bool SetData(MsgUpgradeInfoAns msg)
	{
		float statUpgradeChance = 0f;

		// Rows with no bonus keep the dash; context and menu need at least four labels each.
		context[0].text = "-   ";
		context[1].text = "-   ";
		context[2].text = "-   ";
		context[3].text = "-   ";

		statUpgradeAddChanceLabel.text = string.Empty;

		if( null == msg )
		{
			return false;
		}

		title.text = GameData.Instance.GetGameText("upgrade_detail_title", null);

		menu[0].text = GameData.Instance.GetGameText("upgrade_detail_parts_grade_bonus", null);
		menu[1].text = GameData.Instance.GetGameText("upgrade_detail_car_level_bonus", null);
		menu[2].text = GameData.Instance.GetGameText("upgrade_detail_parts_option_bonus", null);
		menu[3].text = GameData.Instance.GetGameText("upgrade_detail_mechenic_bonus", null);

		if( true == msg.ChanceupBonus.HasPartsGradeBonus )
		{
			statUpgradeChance += msg.ChanceupBonus.PartsGradeBonus;
			// The 0.# format shows at most one decimal, so 3.0 appears as 3 and 12.5 as 12.5.
			context[0].text = string.Format("{0:0.#}", msg.ChanceupBonus.PartsGradeBonus) + "%";
		}

		if( true == msg.ChanceupBonus.HasCarLevelBonus )
		{
			statUpgradeChance += msg.ChanceupBonus.CarLevelBonus;
			context[1].text = string.Format("{0:0.#}", msg.ChanceupBonus.CarLevelBonus) + "%";
		}

		if( true == msg.ChanceupBonus.HasPartsOptionBonus )
		{
			statUpgradeChance += msg.ChanceupBonus.PartsOptionBonus;
			context[2].text = string.Format("{0:0.#}", msg.ChanceupBonus.PartsOptionBonus) + "%";
		}

		if( true == msg.ChanceupBonus.HasMechenicBonus )
		{
			statUpgradeChance += msg.ChanceupBonus.MechenicBonus;
			context[3].text = string.Format("{0:0.#}", msg.ChanceupBonus.MechenicBonus) + "%";
		}

		// Totals of 100 or more are cut to whole numbers. Totals just under 100, such as 99.96,
		// are held at 99.9 so the one-decimal format cannot round them up to 100.
		if( 100f <= statUpgradeChance )
		{
			statUpgradeChance = (int)statUpgradeChance;
		}
		else if( 99.9f < statUpgradeChance )
		{
			statUpgradeChance = 99.9f;
		}

		statUpgradeAddChanceLabel.text = string.Format("{0:0.#}", statUpgradeChance) + "%";

		if( statUpgradeChance == 0 )
		{
			statUpgradeAddChanceLabel.text = string.Empty;
			return false;
		}

		return true;
	}
}
