/// <summary>
/// Link record with To, From and Type ints. To is field 1 and From is field 2.
/// </summary>
public sealed class GLink : PBMessage<GLink, GLink.Builder>
{
	[PBField(1)] public int To => Get<int>();
	[PBField(2)] public int From => Get<int>();
	[PBField(3)] public int Type => Get<int>();

	public sealed class Builder : PBBuilder<GLink, Builder>
	{
	}
}
