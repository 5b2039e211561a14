/*
 * Sends a cheat command string with a repeated string parameter list; AddParam adds each parameter
 * through Add.
 */
using System.Collections.Generic;

public sealed class MsgCheatReq : PBMessage<MsgCheatReq, MsgCheatReq.Builder>
{
	[PBField(1)] public string Cmd => Get<string>();
	[PBField(2)] public IList<string> ParamList => Get<IList<string>>();

	public sealed class Builder : PBBuilder<MsgCheatReq, Builder>
	{
		public Builder SetCmd(string v) => Set(v);
		public Builder AddParam(string v) => Add(v);
	}
}
