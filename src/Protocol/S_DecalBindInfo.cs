public sealed class S_DecalBindInfo : PBMessage<S_DecalBindInfo, S_DecalBindInfo.Builder>
{
	public sealed class Builder : PBBuilder<S_DecalBindInfo, Builder>
	{
	}
}
