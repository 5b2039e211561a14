/// <summary>
/// Reads the frame header PBConn writes: the tag and the body size as varints
/// (CodedOutputStream.WriteInt32NoTag) from the bytes received so far.
/// </summary>
public class MsgStream
{
	private readonly byte[] buff;
	private int pos;
	private readonly int end;

	public MsgStream(byte[] buff, int offset, int size)
	{
		this.buff = buff;
		pos = offset;
		end = offset + size;
	}

	/// <summary>False, and nothing read, when the bytes of the varint have not all arrived.</summary>
	public bool ReadInt32(ref int value)
	{
		ulong v = 0;
		for (int i = pos, shift = 0; i < end && shift < 70; ++i, shift += 7) {
			v |= (ulong)(buff[i] & 0x7f) << shift;
			if ((buff[i] & 0x80) == 0) {
				value = (int)v;
				pos = i + 1;
				return true;
			}
		}
		return false;
	}

	/// <summary>Position in the buffer of the next unread byte.</summary>
	public int GetPos()
	{
		return pos;
	}

	/// <summary>Bytes left after the position.</summary>
	public int GetSize()
	{
		return end - pos;
	}
}
