/// <summary>
/// Track themes by number; CITY is the background used when a track names none.
/// </summary>
public enum EnumThemaType
{
	CITY = 1,
}
