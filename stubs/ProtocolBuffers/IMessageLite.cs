// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): the message and builder interfaces.
using System.IO;

namespace Google.ProtocolBuffers
{
	public interface IMessageLite
	{
		int SerializedSize { get; }
		void WriteTo(CodedOutputStream output);
		void WriteTo(Stream output);
		byte[] ToByteArray();
		ByteString ToByteString();
		IBuilderLite WeakToBuilder();
	}

	public interface IBuilderLite
	{
		IBuilderLite WeakMergeFrom(CodedInputStream input);
		IMessageLite WeakBuild();
	}
}
