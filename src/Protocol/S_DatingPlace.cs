/// <summary>
/// Names a dating place by Name and Id. Its optional Ticketid has a Has companion.
/// </summary>
public sealed class S_DatingPlace : PBMessage<S_DatingPlace, S_DatingPlace.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public int Ticketid => Get<int>();
	public bool HasTicketid => Has();
	[PBField(3)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_DatingPlace, Builder>
	{
	}
}
