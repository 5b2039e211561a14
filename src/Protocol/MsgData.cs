/*
 * Carries a named blob: Data is a Protocol Buffers ByteString and Name is a string.
 */
using Google.ProtocolBuffers;

public sealed class MsgData : PBMessage<MsgData, MsgData.Builder>
{
	[PBField(1)] public ByteString Data => Get<ByteString>();
	[PBField(2)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgData, Builder>
	{
	}
}
