/// <summary>
/// Request with one int Cmd whose values are listed by Types.Cmd; SetCmd takes an int, so INIT is
/// passed as (int)Types.Cmd.INIT, that is 0.
/// </summary>
public sealed class MsgOpenWorldTourReq : PBMessage<MsgOpenWorldTourReq, MsgOpenWorldTourReq.Builder>
{
	[PBField(1)] public int Cmd => Get<int>();

	public static class Types
	{
		public enum Cmd
		{
			INIT = 0,
		}
	}

	public sealed class Builder : PBBuilder<MsgOpenWorldTourReq, Builder>
	{
		public Builder SetCmd(int v) => Set(v);
	}
}
