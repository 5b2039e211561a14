// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): the bases of generated messages and builders.
using System.IO;

namespace Google.ProtocolBuffers
{
	public abstract class GeneratedMessageLite<TMessage, TBuilder> : IMessageLite
		where TMessage : GeneratedMessageLite<TMessage, TBuilder>
		where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
	{
		public abstract int SerializedSize { get; }
		public abstract void WriteTo(CodedOutputStream output);
		public abstract TBuilder ToBuilder();

		public void WriteTo(Stream output)
		{
			CodedOutputStream o = CodedOutputStream.CreateInstance(output);
			WriteTo(o);
			o.Flush();
		}

		/// <summary>
		/// Builds the bytes through a MemoryStream without consulting SerializedSize; the library
		/// fills an array of exactly SerializedSize bytes and throws if the write does not fill it.
		/// </summary>
		public byte[] ToByteArray()
		{
			MemoryStream ms = new MemoryStream();
			WriteTo(ms);
			return ms.ToArray();
		}

		public ByteString ToByteString()
		{
			return ByteString.CopyFrom(ToByteArray());
		}

		public IBuilderLite WeakToBuilder()
		{
			return ToBuilder();
		}
	}

	/// <summary>Root of all lite builders.</summary>
	public abstract class GeneratedBuilderLite
	{
	}

	public abstract class GeneratedBuilderLite<TMessage, TBuilder> : GeneratedBuilderLite, IBuilderLite
		where TMessage : GeneratedMessageLite<TMessage, TBuilder>
		where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
	{
		public abstract TMessage Build();
		public abstract TBuilder MergeFrom(CodedInputStream input);
		public abstract TBuilder MergeFrom(TMessage other);

		public TBuilder MergeFrom(byte[] data)
		{
			return MergeFrom(CodedInputStream.CreateInstance(data));
		}

		public TBuilder MergeFrom(ByteString data)
		{
			return MergeFrom(data.ToByteArray());
		}

		public TBuilder MergeFrom(Stream input)
		{
			return MergeFrom(CodedInputStream.CreateInstance(input));
		}

		public IBuilderLite WeakMergeFrom(CodedInputStream input)
		{
			return MergeFrom(input);
		}

		public IMessageLite WeakBuild()
		{
			return Build();
		}
	}
}
