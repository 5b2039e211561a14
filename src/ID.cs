/// <summary>
/// Ids the battle map tests against: the whole-map zone (the map then picks an open zone), the
/// first boss zone, and the race actions that count as a lost point (a missed or a bad shift).
/// </summary>
public enum ID
{
	ZONE_ALLMAP = 0,
	ZONE_HYDRA = 1,
	RACE_ACTION_LOSE = RACE_ACTION.MISS,
	RACE_ACTION_FAIL = RACE_ACTION.OK,
}
