/*
 * Gzip compression of data files (share-data texts, compressed file lists, the saved server
 * cache), through System.IO.Compression.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

public static class ZipUtils
{
    public static byte[] Compress(byte[] data)
    {
        var ms = new MemoryStream();
        // The GZipStream must be disposed before ms.ToArray, because disposing it writes the last
        // compressed block and the gzip footer into ms.
        using (var gz = new GZipStream(ms, CompressionLevel.Fastest))
            gz.Write(data, 0, data.Length);
        return ms.ToArray();
    }

    public static byte[] DecompressFast(byte[] data)
    {
        var ms = new MemoryStream();
        using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            gz.CopyTo(ms);
        return ms.ToArray();
    }

    public static byte[] Decompress2(byte[] data)
    {
        return DecompressFast(data);
    }

    public static string Decompress2(byte[] data, Encoding encoding)
    {
        // Decodes the decompressed bytes with the caller's encoding, for example Encoding.UTF8 for
        // a text file.
        return encoding.GetString(DecompressFast(data));
    }
}
