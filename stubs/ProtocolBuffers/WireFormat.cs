// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): tags and wire types, and the parse error.
using System;

namespace Google.ProtocolBuffers
{
	public static class WireFormat
	{
		public enum WireType : uint
		{
			Varint = 0,
			Fixed64 = 1,
			LengthDelimited = 2,
			StartGroup = 3,
			EndGroup = 4,
			Fixed32 = 5,
		}

		public static uint MakeTag(int fieldNumber, WireType type)
		{
			return (uint)(fieldNumber << 3) | (uint)type;
		}

		public static int GetTagFieldNumber(uint tag)
		{
			return (int)(tag >> 3);
		}

		public static WireType GetTagWireType(uint tag)
		{
			return (WireType)(tag & 7);
		}
	}

	public class InvalidProtocolBufferException : System.IO.IOException
	{
		public InvalidProtocolBufferException(string message) : base(message)
		{
		}
	}
}
