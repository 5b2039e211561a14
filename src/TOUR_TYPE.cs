/// <summary>
/// How a world tour match was made: LIVE is against a player online.
/// </summary>
public enum TOUR_TYPE
{
	LIVE = 1,
}
