/// <summary>
/// Holds only EnumTabGroup, whose sole member COMMON_TICKET is 3.
/// </summary>
public sealed class Store : PBMessage<Store, Store.Builder>
{

	public static class Types
	{
		public enum EnumTabGroup
		{
			COMMON_TICKET = 3,
		}
	}

	public sealed class Builder : PBBuilder<Store, Builder>
	{
	}
}
