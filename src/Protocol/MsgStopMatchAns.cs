/// <summary>
/// Reply with an optional WorldTourRecord in field 1 and an optional UserInfo in field 2, each
/// paired with its own Has check.
/// </summary>
public sealed class MsgStopMatchAns : PBMessage<MsgStopMatchAns, MsgStopMatchAns.Builder>
{
	[PBField(1)] public WorldTourRecord MyWorldTour => Get<WorldTourRecord>();
	public bool HasMyWorldTour => Has();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgStopMatchAns, Builder>
	{
	}
}
