/// <summary>
/// Read-only message carrying a single string, Accountid, with no setters.
/// </summary>
public sealed class SessionInfo : PBMessage<SessionInfo, SessionInfo.Builder>
{
	[PBField(1)] public string Accountid => Get<string>();

	public sealed class Builder : PBBuilder<SessionInfo, Builder>
	{
	}
}
