/// <summary>
/// Achievement ids (S_Achievement) of the in-race battle-point achievements: start boosts (BP1),
/// shifts and drifts (BP2), nitro (BP3), numbered by group.
/// </summary>
public enum EN_ACH
{
	RACEBP1_START1 = 101,
	RACEBP1_START2,
	RACEBP1_START3,
	RACEBP1_START4,
	RACEBP1_START5,
	RACEBP2_STR1 = 201,
	RACEBP2_STR2,
	RACEBP2_STR3,
	RACEBP2_STR4,
	RACEBP2_DRIFT1 = 211,
	RACEBP2_DRIFT2,
	RACEBP2_DRIFT3,
	RACEBP2_DRIFT4,
	RACEBP3_NITRO1 = 301,
	RACEBP3_NITRO2,
	RACEBP3_NITRO3,
	RACEBP3_NITRO4,
	RACEBP3_NITRO5,
}
