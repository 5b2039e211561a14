// Stand-in for the protobuf-csharp-port lite runtime (Google.ProtocolBuffers): writes the protocol-buffer wire encoding.
using System;
using System.IO;
using System.Text;

namespace Google.ProtocolBuffers
{
	public sealed class CodedOutputStream
	{
		private readonly Stream output;
		private readonly MemoryStream pending = new MemoryStream();

		private CodedOutputStream(Stream s)
		{
			output = s;
		}

		public static CodedOutputStream CreateInstance(Stream s)
		{
			return new CodedOutputStream(s);
		}

		/// <summary>
		/// Nothing reaches the array until Flush is called, unlike the library, which writes
		/// straight into the array. Writing past its end throws only at Flush, since the
		/// MemoryStream over it cannot grow.
		/// </summary>
		public static CodedOutputStream CreateInstance(byte[] b)
		{
			return new CodedOutputStream(new MemoryStream(b));
		}

		public void Flush()
		{
			pending.WriteTo(output);
			pending.SetLength(0);
			output.Flush();
		}

		public void WriteRawBytes(byte[] b) { pending.Write(b, 0, b.Length); }
		public void WriteRawBytes(byte[] b, int offset, int length) { pending.Write(b, offset, length); }

		public void WriteRawVarint64(ulong v)
		{
			while (v >= 0x80) {
				pending.WriteByte((byte)(v | 0x80));
				v >>= 7;
			}
			pending.WriteByte((byte)v);
		}

		public void WriteRawVarint32(uint v) { WriteRawVarint64(v); }
		public void WriteTag(int fieldNumber, WireFormat.WireType type) { WriteRawVarint32(WireFormat.MakeTag(fieldNumber, type)); }

		/// <summary>A negative value takes ten bytes, as its 64-bit sign extension.</summary>
		public void WriteInt32NoTag(int v) { WriteRawVarint64((ulong)(long)v); }
		public void WriteInt64NoTag(long v) { WriteRawVarint64((ulong)v); }
		public void WriteUInt32NoTag(uint v) { WriteRawVarint32(v); }
		public void WriteUInt64NoTag(ulong v) { WriteRawVarint64(v); }
		public void WriteBoolNoTag(bool v) { pending.WriteByte(v ? (byte)1 : (byte)0); }
		public void WriteEnumNoTag(int v) { WriteInt32NoTag(v); }
		public void WriteFloatNoTag(float v) { WriteRawBytes(BitConverter.GetBytes(v)); }
		public void WriteDoubleNoTag(double v) { WriteRawBytes(BitConverter.GetBytes(v)); }

		public void WriteStringNoTag(string v)
		{
			byte[] b = Encoding.UTF8.GetBytes(v);
			WriteRawVarint32((uint)b.Length);
			WriteRawBytes(b);
		}

		public void WriteBytesNoTag(ByteString v)
		{
			WriteRawVarint32((uint)v.Length);
			WriteRawBytes(v.ToByteArray());
		}

		public void WriteMessageNoTag(IMessageLite v)
		{
			WriteRawVarint32((uint)v.SerializedSize);
			v.WriteTo(this);
		}

		public static int ComputeRawVarint64Size(ulong v)
		{
			int n = 1;
			while (v >= 0x80) {
				v >>= 7;
				n++;
			}
			return n;
		}

		public static int ComputeRawVarint32Size(uint v) { return ComputeRawVarint64Size(v); }
	}
}
