/*
 * Compresses files or byte arrays into a small LZMA container and expands them back. Compression
 * is static and synchronous: Compress writes the encoder properties, then an 8-byte length of the
 * uncompressed input, then the encoded data, and closes both streams. Decompression needs a
 * component instance because IDecompress runs as a coroutine. It creates a hidden Decoder object,
 * reads the same header back and waits while the buffer pool for that dictionary size is in use.
 * It then decodes and waits for bDecompressing to be cleared before closing the streams and
 * destroying the helper.
 */
using UnityEngine;
using System;
using System.Collections;
using SevenZip.Compression.LZMA;

public class LZMAtools : MonoBehaviour
{
    /// <summary>
    /// IDecompress sets this when it starts and holds the streams open until it becomes false
    /// again; the Decoder gets a reference to this component.
    /// </summary>
    public bool bDecompressing=false;

    public static void CompressFileToLZMAFile(string inFile, string outFile)
    {
        System.IO.FileStream fin = new System.IO.FileStream(inFile, System.IO.FileMode.Open);
        System.IO.FileStream fout = new System.IO.FileStream(outFile, System.IO.FileMode.Create);

        Compress(fin, fout);
    }

    public static void CompressByteArrayToLZMAFile(byte[] inByteArray, string outFile)
    {
        System.IO.Stream instream = new System.IO.MemoryStream(inByteArray);
        System.IO.FileStream fout = new System.IO.FileStream(outFile, System.IO.FileMode.Create);

        Compress(instream, fout);
    }

    public static byte[] CompressByteArrayToLZMAByteArray(byte[] inByteArray)
    {
        System.IO.Stream instream = new System.IO.MemoryStream(inByteArray);
        System.IO.MemoryStream ms = new System.IO.MemoryStream();

        Compress(instream, ms);
        // Compress has already closed ms; MemoryStream.ToArray still returns the contents of a
        // closed stream.
        return ms.ToArray();
    }

    public  void DecompressLZMAFileToFile(string inFile, string outFile)
    {
        System.IO.FileStream fin = new System.IO.FileStream(inFile, System.IO.FileMode.Open);
        System.IO.FileStream fout = new System.IO.FileStream(outFile, System.IO.FileMode.Create);

        Decompress(fin, fout);
    }

    public void DecompressLZMAByteArrayToFile(byte[] inByteArray, string outFile)
    {
        System.IO.Stream instream = new System.IO.MemoryStream(inByteArray);
        System.IO.FileStream fout = new System.IO.FileStream(outFile, System.IO.FileMode.Create);

        Decompress(instream, fout);
    }

    /// <summary>
    /// The array is returned, so the decoding runs to its end here rather than as a coroutine.
    /// </summary>
    public byte[] DecompressLZMAByteArrayToByteArray(byte[] inByteArray)
    {
        System.IO.Stream instream = new System.IO.MemoryStream(inByteArray);
        System.IO.MemoryStream ms = new System.IO.MemoryStream();

        IEnumerator decompress = IDecompress(instream, ms);
        // Driving the iterator by hand skips the frame and WaitForSeconds delays it yields, so
        // each wait loop in IDecompress just keeps spinning through MoveNext.
        while (decompress.MoveNext()) { }
        return ms.ToArray();
    }

    private static void Compress(System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
        SevenZip.Compression.LZMA.Encoder coder = new SevenZip.Compression.LZMA.Encoder();
        coder.WriteCoderProperties(outputStream);
        // The length uses BitConverter's machine byte order and always takes 8 bytes. For a
        // 1000-byte input, the header is the 5 property bytes followed by 1000 stored as a long.
        outputStream.Write(System.BitConverter.GetBytes(inputStream.Length), 0, 8);
        coder.Code(inputStream, outputStream, inputStream.Length, -1, null);
        outputStream.Flush();
        outputStream.Close();
        inputStream.Close();
    }

	void Decompress(System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
        StartCoroutine(IDecompress(inputStream, outputStream));
    }

    IEnumerator IDecompress(System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
        bDecompressing = true;
        GameObject decompressObj = new GameObject("Decompress");
        decompressObj.hideFlags = HideFlags.HideAndDontSave;
        Decoder coder = decompressObj.AddComponent<Decoder>();
   
        yield return null;

        coder.lzmaTools = this;

        byte[] properties = new byte[5];
        inputStream.Read(properties, 0, 5);
        byte[] fileLengthBytes = new byte[8];
        inputStream.Read(fileLengthBytes, 0, 8);
        // Reading 5 then 8 bytes mirrors the header Compress writes; any other layout would decode
        // with wrong properties and a wrong output size.
        System.Int64 fileLength = System.BitConverter.ToInt64(fileLengthBytes, 0);

        uint dictionarySize = coder.GetDecoderPropertiesDictionarySize(properties);

        // Polls every half second while the pool for this dictionary size has more than one user,
        // so SetDecoderProperties runs only once at most one holder remains.
        while (ByteBufferPool.GetPool((int)dictionarySize).UsingCount > 1)
            yield return new WaitForSeconds(0.5f);

        coder.SetDecoderProperties(properties);
        coder.Code(inputStream, outputStream, inputStream.Length, fileLength, null);

        // This method only ever sets bDecompressing to true, so the streams stay open until other
        // code clears it.
        while (bDecompressing)
            yield return null;

        //Flush the output stream and close open streams.
        outputStream.Flush();
        outputStream.Close();
        inputStream.Close();

        // Both the component and its HideAndDontSave object are destroyed explicitly, since scene
        // unloads do not remove such objects.
        GameObject.DestroyImmediate(coder);
        GameObject.DestroyImmediate(decompressObj);
    }
}
