/// <summary>
/// Answer carrying Host, Port, Shardid and HopCount; only Host has a Has flag, the three ints have
/// none.
/// </summary>
public sealed class MsgLoginRedirectAns : PBMessage<MsgLoginRedirectAns, MsgLoginRedirectAns.Builder>
{
	[PBField(1)] public string Host => Get<string>();
	public bool HasHost => Has();
	[PBField(2)] public int Port => Get<int>();
	[PBField(3)] public int Shardid => Get<int>();
	[PBField(4)] public int HopCount => Get<int>();

	public sealed class Builder : PBBuilder<MsgLoginRedirectAns, Builder>
	{
	}
}
