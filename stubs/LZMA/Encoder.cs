// Stand-in for the LZMA SDK (SevenZip.Compression.LZMA): the encoder the game's LZMAtools calls, handing the work to the served SharpCompress package.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder
	{
		readonly LzmaEncoderProperties properties = new LzmaEncoderProperties();

		/// <summary>Writes the 5 property bytes (literal/position bits and dictionary size) that a decoder needs.</summary>
		public void WriteCoderProperties(Stream outStream)
		{
			byte[] props = new LzmaStream(properties, false, new MemoryStream()).Properties;
			outStream.Write(props, 0, props.Length);
		}

		/// <summary>Compresses inSize bytes of inStream (all of it when inSize is negative) to raw LZMA data.</summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			MemoryStream packed = new MemoryStream();
			using (LzmaStream lzma = new LzmaStream(properties, false, packed))
			{
				byte[] buffer = new byte[81920];
				long left = inSize < 0 ? long.MaxValue : inSize;
				long done = 0;
				while (left > 0)
				{
					int n = inStream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, left));
					if (n <= 0)
						break;
					lzma.Write(buffer, 0, n);
					left -= n;
					done += n;
					if (progress != null)
						progress.SetProgress(done, -1);
				}
			}
			byte[] data = packed.ToArray();
			outStream.Write(data, 0, data.Length);
		}
	}
}
