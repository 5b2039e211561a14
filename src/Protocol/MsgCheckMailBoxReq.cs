/// <summary>
/// Asks for the mail boxes, sending one bool, OpenPopup, as field 1.
/// </summary>
public sealed class MsgCheckMailBoxReq : PBMessage<MsgCheckMailBoxReq, MsgCheckMailBoxReq.Builder>
{
	[PBField(1)] public bool OpenPopup => Get<bool>();

	public sealed class Builder : PBBuilder<MsgCheckMailBoxReq, Builder>
	{
		public Builder SetOpenPopup(bool v) => Set(v);
	}
}
