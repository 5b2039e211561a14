/// <summary>
/// Where an achievement was shared, as told to the server.
/// </summary>
public enum E_ShareType
{
	FACEBOOK = 1,
	TWITTER = 2,
}
