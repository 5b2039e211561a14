/// <summary>
/// Pairs a DecalIndex with one ModelHigh string.
/// </summary>
public sealed class S_DecalBindInfo : PBMessage<S_DecalBindInfo, S_DecalBindInfo.Builder>
{
	[PBField(1)] public int DecalIndex => Get<int>();
	[PBField(2)] public string ModelHigh => Get<string>();

	public sealed class Builder : PBBuilder<S_DecalBindInfo, Builder>
	{
	}
}
