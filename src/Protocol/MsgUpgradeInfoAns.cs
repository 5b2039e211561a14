/// <summary>
/// Reply with a ChanceupBonus, an int SuccessChance and a MajorAttribute. The last two have Has
/// checks. Unlike the int-coded fields elsewhere, MajorAttribute is read directly as the nested
/// EnumMajorAttribute.
/// </summary>
public sealed class MsgUpgradeInfoAns : PBMessage<MsgUpgradeInfoAns, MsgUpgradeInfoAns.Builder>
{
	[PBField(1)] public ChanceupBonus ChanceupBonus => Get<ChanceupBonus>();
	[PBField(2)] public int SuccessChance => Get<int>();
	public bool HasSuccessChance => Has();
	[PBField(3)] public MsgUpgradeInfoAns.Types.EnumMajorAttribute MajorAttribute => Get<MsgUpgradeInfoAns.Types.EnumMajorAttribute>();
	public bool HasMajorAttribute => Has();

	public static class Types
	{
		public enum EnumMajorAttribute
		{
			/// <summary>
			/// Zero stands for no major attribute, and 1 to 4 each name one attribute.
			/// </summary>
			NONE_MAJOR = 0,
			ATTRIB_ACC = 1,
			ATTRIB_DRIFT = 2,
			ATTRIB_MAXSPD = 3,
			ATTRIB_STABILITY = 4,
		}
	}

	public sealed class Builder : PBBuilder<MsgUpgradeInfoAns, Builder>
	{
	}
}
