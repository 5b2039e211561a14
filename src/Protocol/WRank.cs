/// <summary>
/// One ranking line: a Rank, an optional UserName and float TimeRecord, and the ranked player's
/// VisitInfo.
/// </summary>
public sealed class WRank : PBMessage<WRank, WRank.Builder>
{
	[PBField(1)] public string UserName => Get<string>();
	public bool HasUserName => Has();
	[PBField(2)] public float TimeRecord => Get<float>();
	public bool HasTimeRecord => Has();
	[PBField(3)] public VisitInfo Visit => Get<VisitInfo>();
	[PBField(4)] public int Rank => Get<int>();

	public sealed class Builder : PBBuilder<WRank, Builder>
	{
	}
}
