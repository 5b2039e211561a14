/// <summary>
/// Girl ids with a meaning of their own: Default is no main girl chosen.
/// </summary>
public enum eGIRLS_TYPE
{
	Default = 0,
}
