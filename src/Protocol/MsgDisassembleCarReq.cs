/*
 * Request whose field 1 is a repeated list of car IDs, filled one ID at a time.
 */
using System.Collections.Generic;

public sealed class MsgDisassembleCarReq : PBMessage<MsgDisassembleCarReq, MsgDisassembleCarReq.Builder>
{
	[PBField(1)] public IList<int> CarIDList => Get<IList<int>>();

	public sealed class Builder : PBBuilder<MsgDisassembleCarReq, Builder>
	{
		/// <summary>
		/// Call once per ID; the builder offers no way to set the whole list at once.
		/// </summary>
		public Builder AddCarID(int v) => Add(v);
	}
}
