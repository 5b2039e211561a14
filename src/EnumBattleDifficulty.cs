/// <summary>
/// How hard a battle is relative to the player, as the battle start message's RelativeDifficulty.
/// The short names are the same levels.
/// </summary>
public enum EnumBattleDifficulty
{
	eBattle_VeryEasy = 0,
	eBattle_Easy,
	eBattle_Normal,
	eBattle_Hard,
	eBattle_Impossible,

	VERYEASY = eBattle_VeryEasy,
	EASY = eBattle_Easy,
	NORMAL = eBattle_Normal,
	HELL = eBattle_Hard,
	HELL2 = eBattle_Impossible,
	BD_1_EASY = eBattle_VeryEasy,
	BD_2_SOSO = eBattle_Easy,
	BD_3_NORMAL = eBattle_Normal,
	BD_4_HARD = eBattle_Hard,
	BD_5_VERY_HARD = eBattle_Impossible,
	Training = eBattle_VeryEasy,
	Easy = eBattle_Easy,
	Normal = eBattle_Normal,
	Extreme = eBattle_Hard,
	Nightmare = eBattle_Impossible,
}
