/// <summary>
/// A world tour rank tier; UNRANK is a player not ranked yet.
/// </summary>
public enum WORLDTOUR_TIER
{
	UNRANK = 6,
}
