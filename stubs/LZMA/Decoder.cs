// Stand-in for the LZMA SDK (SevenZip.Compression.LZMA): the decoder component the game's LZMAtools adds to an object, handing the work to the served SharpCompress package.
using System.IO;
using SharpCompress.Compressors.LZMA;
using UnityEngine;

namespace SevenZip.Compression.LZMA
{
	public class Decoder : MonoBehaviour
	{
		/// <summary>The owner; its bDecompressing flag is cleared when a Code call has finished.</summary>
		public MonoBehaviour lzmaTools;

		byte[] properties;

		/// <summary>The dictionary size held in bytes 1-4 of the 5 property bytes (little endian).</summary>
		public uint GetDecoderPropertiesDictionarySize(byte[] properties)
		{
			return (uint)(properties[1] | properties[2] << 8 | properties[3] << 16 | properties[4] << 24);
		}

		public void SetDecoderProperties(byte[] properties)
		{
			this.properties = (byte[])properties.Clone();
		}

		/// <summary>Decodes raw LZMA data from inStream into outSize bytes of outStream, then tells the owner it is done.</summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			ByteBufferPool pool = ByteBufferPool.GetPool((int)GetDecoderPropertiesDictionarySize(properties));
			pool.UsingCount++;
			try
			{
				SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();
				decoder.SetDecoderProperties(properties);
				decoder.Code(inStream, outStream, inSize, outSize, progress);
			}
			finally
			{
				pool.UsingCount--;
				if (lzmaTools != null)
				{
					System.Reflection.FieldInfo flag = lzmaTools.GetType().GetField("bDecompressing");
					if (flag != null)
						flag.SetValue(lzmaTools, false);
				}
			}
		}
	}
}
