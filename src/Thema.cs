/// <summary>Track themes (TrackInfo.Thema), in the order BattleManager builds their tracks.</summary>
public enum Thema
{
	CA_01,
	CA_02,
	CA_03,
	UT_01,
	UT_02,
	UT_03,
	SV_01,
	SV_02,
	SV_03,
	CI_01,
	HW_01,
	HW_02,
	HW_03,
	HW_04,
	CA_04,
	CA_05,
	CA_06,
}
