/// <summary>
/// Car effects that change the drift rules in a battle, by CarEffect.ECarEffectId.
/// </summary>
public enum ECarEffect
{
	NONE = 0,
	GREAT_NITRO = 1,
	PERFECT = 2,
}
