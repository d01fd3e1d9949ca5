using System;
using System.Collections.Generic;

namespace Zenrovio.Framework
{
    /// <summary>
    /// Size-capped dictionary that drops the least recently added or marked key once the count
    /// exceeds maxCount. Only Add and MarkKeyAsMostRecent change the recency order.
    /// </summary>
    public class RecentlyUsedDictionary<TKey, TValue>
    {
        private int _maxCount;
        private Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        // Most recently used (most important) key is at front/index 0, oldest is at end.
        private List<TKey> _keyOrder = new List<TKey>();

        public RecentlyUsedDictionary(int maxCount)
        {
            _maxCount = maxCount;
        }

        // This is NOT an accessor. Retrieving a key does not
        // update the most-recently-used attribute.
        public TValue this[TKey key]
        {
            get
            {
                return _items[key];
            }
        }

        public bool ContainsKey(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public int MaxCount
        {
            get
            {
                return _maxCount;
            }
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get
            {
                return _items.Keys;
            }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get
            {
                return _items.Values;
            }
        }

        /// <summary>
        /// When the key already exists, the new value is discarded and the stored value is kept;
        /// only the key's position moves to the front.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            // If the key is already in the dictionary, this add call
            // essentially updates an item's most-recently-used attribute.
            if (_items.ContainsKey(key))
            {
                MarkKeyAsMostRecent(key);
                return;
            }

            // The key isn't already in the dictionary, so add a new item. This will
            // be our most-recently-used item.
            _items.Add(key, value);
            _keyOrder.Insert(0, key);

            // Check the # of items we want to hold in here. If we're over, cut the
            // least important (least-recently-used) item.
            if (_keyOrder.Count > _maxCount)
            {
                _items.Remove(_keyOrder[_keyOrder.Count - 1]);
                _keyOrder.RemoveAt(_keyOrder.Count - 1);
            }
        }

        public void Remove(TKey key)
        {
            _keyOrder.Remove(key);
            _items.Remove(key);
        }

        /// <summary>
        /// Keys that are absent (index -1) or already at the front (index 0) are left where they
        /// are.
        /// </summary>
        public void MarkKeyAsMostRecent(TKey key)
        {
            int indexOfKeyBeingMarked = _keyOrder.IndexOf(key);
            if (indexOfKeyBeingMarked > 0)
            {
                _keyOrder.RemoveAt(indexOfKeyBeingMarked);
                _keyOrder.Insert(0, key);
            }
        }
    }
}
