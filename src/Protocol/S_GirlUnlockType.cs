/// <summary>
/// Declares no fields. Its enum has the single value GIRL_ENABLE_ITEM_ID at 0.
/// </summary>
public sealed class S_GirlUnlockType : PBMessage<S_GirlUnlockType, S_GirlUnlockType.Builder>
{

	public static class Types
	{
		public enum EnumGirlUnlockType
		{
			GIRL_ENABLE_ITEM_ID = 0,
		}
	}

	public sealed class Builder : PBBuilder<S_GirlUnlockType, Builder>
	{
	}
}
