/// <summary>
/// Read-only pair of strings, Charid and Sid, with no setters.
/// </summary>
public sealed class UserId : PBMessage<UserId, UserId.Builder>
{
	[PBField(1)] public string Charid => Get<string>();
	[PBField(2)] public string Sid => Get<string>();

	public sealed class Builder : PBBuilder<UserId, Builder>
	{
	}
}
