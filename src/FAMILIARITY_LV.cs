/// <summary>
/// A girl's familiarity levels.
/// </summary>
public enum FAMILIARITY_LV
{
	LV1 = 1,
	LV2,
	LV3,
	LV4,
	LV5,
}
