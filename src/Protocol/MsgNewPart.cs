/*
 * Message carrying only a list of ItemInfo in field 1, with no count helper and no setters.
 */
using System.Collections.Generic;

public sealed class MsgNewPart : PBMessage<MsgNewPart, MsgNewPart.Builder>
{
	[PBField(1)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();

	public sealed class Builder : PBBuilder<MsgNewPart, Builder>
	{
	}
}
