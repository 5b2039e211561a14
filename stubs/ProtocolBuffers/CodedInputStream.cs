// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): reads the protocol-buffer wire encoding.
using System;
using System.IO;
using System.Text;

namespace Google.ProtocolBuffers
{
	public sealed class CodedInputStream
	{
		private readonly byte[] buf;
		private int pos;
		private int limit;

		private CodedInputStream(byte[] b, int offset, int length)
		{
			buf = b;
			pos = offset;
			limit = offset + length;
		}

		public static CodedInputStream CreateInstance(byte[] b)
		{
			return new CodedInputStream(b, 0, b.Length);
		}

		public static CodedInputStream CreateInstance(byte[] b, int offset, int length)
		{
			return new CodedInputStream(b, offset, length);
		}

		/// <summary>
		/// Reads the stream to its end into memory before parsing starts, so all of it is consumed;
		/// the library's stream reader pulls chunks only as fields need them.
		/// </summary>
		public static CodedInputStream CreateInstance(Stream s)
		{
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			return CreateInstance(ms.ToArray());
		}

		public bool IsAtEnd { get { return pos >= limit; } }

		/// <summary>The next field tag, or 0 at the end of the input or of the current limit.</summary>
		public uint ReadTag()
		{
			if (IsAtEnd)
				return 0;
			uint tag = ReadRawVarint32();
			if (WireFormat.GetTagFieldNumber(tag) == 0)
				throw new InvalidProtocolBufferException("Invalid tag");
			return tag;
		}

		public byte ReadRawByte()
		{
			if (pos >= limit)
				throw new InvalidProtocolBufferException("Truncated message");
			return buf[pos++];
		}

		public ulong ReadRawVarint64()
		{
			ulong r = 0;
			for (int shift = 0; shift < 64; shift += 7) {
				byte b = ReadRawByte();
				r |= (ulong)(b & 0x7f) << shift;
				if ((b & 0x80) == 0)
					return r;
			}
			throw new InvalidProtocolBufferException("Malformed varint");
		}

		public uint ReadRawVarint32()
		{
			return (uint)ReadRawVarint64();
		}

		public byte[] ReadRawBytes(int size)
		{
			if (size < 0 || size > limit - pos)
				throw new InvalidProtocolBufferException("Truncated message");
			byte[] r = new byte[size];
			Buffer.BlockCopy(buf, pos, r, 0, size);
			pos += size;
			return r;
		}

		public int ReadInt32() { return (int)ReadRawVarint64(); }
		public long ReadInt64() { return (long)ReadRawVarint64(); }
		public uint ReadUInt32() { return ReadRawVarint32(); }
		public ulong ReadUInt64() { return ReadRawVarint64(); }
		public bool ReadBool() { return ReadRawVarint64() != 0; }
		public int ReadEnum() { return ReadInt32(); }
		public float ReadFloat() { return BitConverter.ToSingle(ReadRawBytes(4), 0); }
		public double ReadDouble() { return BitConverter.ToDouble(ReadRawBytes(8), 0); }
		public string ReadString() { return Encoding.UTF8.GetString(ReadRawBytes(ReadInt32())); }
		public ByteString ReadBytes() { return ByteString.CopyFrom(ReadRawBytes(ReadInt32())); }

		/// <summary>Limits reading to the next byteLimit bytes; returns the old limit for PopLimit.</summary>
		public int PushLimit(int byteLimit)
		{
			if (byteLimit < 0 || byteLimit > limit - pos)
				throw new InvalidProtocolBufferException("Truncated message");
			int old = limit;
			limit = pos + byteLimit;
			return old;
		}

		public void PopLimit(int oldLimit)
		{
			limit = oldLimit;
		}

		/// <summary>Skips the field whose tag was just read; false for an end-group tag.</summary>
		public bool SkipField(uint tag)
		{
			switch (WireFormat.GetTagWireType(tag)) {
			case WireFormat.WireType.Varint: ReadRawVarint64(); return true;
			case WireFormat.WireType.Fixed64: ReadRawBytes(8); return true;
			case WireFormat.WireType.Fixed32: ReadRawBytes(4); return true;
			case WireFormat.WireType.LengthDelimited: ReadRawBytes(ReadInt32()); return true;
			// Any end-group tag, or the end of input, closes the group; the library instead throws
			// unless the group ends with an end-group tag of the same field number.
			case WireFormat.WireType.StartGroup:
				uint t;
				while ((t = ReadTag()) != 0 && SkipField(t)) {
				}
				return true;
			case WireFormat.WireType.EndGroup: return false;
			}
			throw new InvalidProtocolBufferException("Invalid wire type");
		}
	}
}
