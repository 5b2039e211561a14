// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): an immutable byte sequence.
using System;
using System.Text;

namespace Google.ProtocolBuffers
{
	public sealed class ByteString : IEquatable<ByteString>
	{
		public static readonly ByteString Empty = new ByteString(new byte[0]);
		private readonly byte[] bytes;

		private ByteString(byte[] b)
		{
			bytes = b;
		}

		public static ByteString CopyFrom(byte[] b)
		{
			return CopyFrom(b, 0, b.Length);
		}

		public static ByteString CopyFrom(byte[] b, int offset, int count)
		{
			byte[] c = new byte[count];
			Buffer.BlockCopy(b, offset, c, 0, count);
			return new ByteString(c);
		}

		public static ByteString CopyFromUtf8(string s)
		{
			return new ByteString(Encoding.UTF8.GetBytes(s));
		}

		public int Length { get { return bytes.Length; } }
		public byte this[int i] { get { return bytes[i]; } }

		public byte[] ToByteArray()
		{
			return (byte[])bytes.Clone();
		}

		public void WriteTo(System.IO.Stream s)
		{
			s.Write(bytes, 0, bytes.Length);
		}

		public bool Equals(ByteString o)
		{
			return !ReferenceEquals(o, null) && bytes.AsSpan().SequenceEqual(o.bytes);
		}

		public override bool Equals(object o)
		{
			return Equals(o as ByteString);
		}

		public override int GetHashCode()
		{
			int h = 23;
			foreach (byte b in bytes)
				h = h * 31 + b;
			return h;
		}
	}
}
