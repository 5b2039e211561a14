// Stand-in for the LZMA SDK (SevenZip.Compression.LZMA): the pool of decoder windows, one per dictionary size, counting the decoders that use it.
using System.Collections.Generic;

namespace SevenZip.Compression.LZMA
{
	public class ByteBufferPool
	{
		static readonly Dictionary<int, ByteBufferPool> pools = new Dictionary<int, ByteBufferPool>();

		/// <summary>How many decoders hold a window of this size right now.</summary>
		public int UsingCount;

		public static ByteBufferPool GetPool(int size)
		{
			lock (pools)
			{
				ByteBufferPool pool;
				if (!pools.TryGetValue(size, out pool))
				{
					pool = new ByteBufferPool();
					pools[size] = pool;
				}
				return pool;
			}
		}
	}
}
