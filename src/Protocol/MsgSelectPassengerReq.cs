/// <summary>
/// Request carrying one int Passenger in field 1, set by SetPassenger.
/// </summary>
public sealed class MsgSelectPassengerReq : PBMessage<MsgSelectPassengerReq, MsgSelectPassengerReq.Builder>
{
	[PBField(1)] public int Passenger => Get<int>();

	public sealed class Builder : PBBuilder<MsgSelectPassengerReq, Builder>
	{
		public Builder SetPassenger(int v) => Set(v);
	}
}
