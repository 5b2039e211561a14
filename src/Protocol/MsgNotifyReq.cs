/// <summary>
/// Request carrying two ints, Msgtype and Seq, both set through chainable builder setters.
/// </summary>
public sealed class MsgNotifyReq : PBMessage<MsgNotifyReq, MsgNotifyReq.Builder>
{
	[PBField(1)] public int Msgtype => Get<int>();
	[PBField(2)] public int Seq => Get<int>();

	public sealed class Builder : PBBuilder<MsgNotifyReq, Builder>
	{
		public Builder SetMsgtype(int v) => Set(v);
		public Builder SetSeq(int v) => Set(v);
	}
}
