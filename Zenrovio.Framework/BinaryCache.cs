/*
 * Caches values of type T as gzip-compressed, binary-serialized bytes in a thread-safe dictionary
 * keyed by string. TryAdd serializes the item with BinSerializer and then compresses it with
 * Compressor. TryGet runs those two steps in reverse, so each read builds a new object from the
 * stored bytes.
 */
using Ionic.Zlib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Framework
{
    public class BinaryCache<T>
    {
        private CompressionLevel _level = CompressionLevel.BestCompression;
        private ConcurrentDictionary<string, byte[]> _cache = new ConcurrentDictionary<string, byte[]>();

        public void TryAdd(string key, T item)
        {           
            // Null or empty keys and null items are ignored. A key that is already present keeps
            // its first value, and the dictionary's own TryAdd also rejects a key that another
            // thread inserted after the check.
            if (!string.IsNullOrEmpty(key) && item != null && !_cache.ContainsKey(key))
            {
                _cache.TryAdd(key, Compressor.GZipCompress(BinSerializer.Serialize(item), _level));
            }
        }

        public T TryGet(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                //this really just tries to retrieve
                byte[] data = null;
                _cache.TryGetValue(key, out data);
                if (data != null)
                {
                    return BinSerializer.Deserialize<T>(Compressor.GZipDecompress(data, _level));
                }
            }
            // A null or empty key and a missing key both give default(T), which is null for
            // reference types.
            return default(T);
        }

        public List<string> GetKeys()
        {
            return _cache.Keys.ToList();
        }

        public double GetCacheSize()
        {
            // Adds up the compressed byte lengths, not the size of the rebuilt objects.
            return _cache.Values.Select(x => x == null ? 0 : x.Length).Sum();
        }

        public int GetCount()
        {
            return _cache.Count();
        }

        public void Clear()
        {
            _cache.Clear();
        }
    }
}
