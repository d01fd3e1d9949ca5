/*
 * Turns objects into bytes and back with BinaryFormatter, and gzip-compresses or decompresses byte
 * arrays with Ionic.Zlib streams. BinaryCache calls Serialize and then GZipCompress when it stores
 * a value, and GZipDecompress and then Deserialize when it reads one.
 */
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zenrovio.Framework
{
    public static class BinSerializer
    {
        public static byte[] Serialize<T>(T objectToCopy)
        {
            using (var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, objectToCopy);
                return ms.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                var bf = new BinaryFormatter();
                // The cast throws if the bytes hold an object that is not a T.
                return (T)bf.Deserialize(ms);
            }
        }
    }

    public static class Compressor
    {
        public static byte[] GZipDecompress(byte[] compressedBytes, CompressionLevel level)
        {
            using (var compressedStream = new MemoryStream(compressedBytes))
            using (var resultStream = new MemoryStream())
            {
                // The whole decompressed stream is copied into resultStream before its bytes are
                // returned.
                using (var decompressorStream = new GZipStream(compressedStream, CompressionMode.Decompress, level))
                    decompressorStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }

        public static byte[] GZipCompress(byte[] data, CompressionLevel level)
        {
            using (var compressedStream = new MemoryStream())
            {
                // The compressor is disposed before ToArray so that it writes its final block and
                // trailer. Reading the buffer inside this using would return incomplete gzip data.
                using (var compressorStream = new GZipStream(compressedStream, CompressionMode.Compress, level))
                    compressorStream.Write(data, 0, data.Length);
                return compressedStream.ToArray();
            }
        }
    }
}
