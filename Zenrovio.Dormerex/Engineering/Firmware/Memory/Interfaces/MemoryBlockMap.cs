/*
 * Implements IMemoryBlockMap as a thin wrapper over a private Dictionary from MemoryTypeID to
 * MemoryTypeID, passing every dictionary, collection and enumeration call straight to it, so it
 * behaves like that dictionary. With no access modifier it is internal to the assembly, and
 * MemoryBlockMapExtensions is what builds it for outside callers.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    sealed class MemoryBlockMap:IMemoryBlockMap
    {
        /// <summary>
        /// Holds every entry; keys are unique, and values may repeat.
        /// </summary>
        readonly Dictionary<MemoryTypeID,MemoryTypeID> _internalDictionary = new Dictionary<MemoryTypeID, MemoryTypeID>();

        #region IDictionary<MemoryTypeID,MemoryTypeID> Members

        /// <summary>
        /// Throws ArgumentException if the key is already present, unlike the indexer setter, which
        /// replaces the value.
        /// </summary>
        public void Add(MemoryTypeID key, MemoryTypeID value)
        {
            _internalDictionary.Add(key, value);
        }

        public bool ContainsKey(MemoryTypeID key)
        {
            return _internalDictionary.ContainsKey(key);
        }

        public ICollection<MemoryTypeID> Keys
        {
            get { return _internalDictionary.Keys; }
        }

        public bool Remove(MemoryTypeID key)
        {
            return _internalDictionary.Remove(key);
        }

        /// <summary>
        /// On a missing key this returns false and sets value to default(MemoryTypeID).
        /// </summary>
        public bool TryGetValue(MemoryTypeID key, out MemoryTypeID value)
        {
            return _internalDictionary.TryGetValue(key, out value);
        }

        public ICollection<MemoryTypeID> Values
        {
            get { return _internalDictionary.Values; }
        }

        public MemoryTypeID this[MemoryTypeID key]
        {
            get
            {
                // Throws KeyNotFoundException for a key that is not in the map.
                return _internalDictionary[key];
            }
            set
            {
                // Adds the key if absent, otherwise overwrites its value.
                _internalDictionary[key] = value;
            }
        }

        #endregion

        #region ICollection<KeyValuePair<MemoryTypeID,MemoryTypeID>> Members

        public void Add(KeyValuePair<MemoryTypeID, MemoryTypeID> item)
        {
            _internalDictionary.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _internalDictionary.Clear();
        }

        public bool Contains(KeyValuePair<MemoryTypeID, MemoryTypeID> item)
        {
            // Matches only when the key exists and its stored value also equals item.Value.
            return (_internalDictionary as ICollection<KeyValuePair<MemoryTypeID, MemoryTypeID>>).Contains(item);
        }

        public void CopyTo(KeyValuePair<MemoryTypeID, MemoryTypeID>[] array, int arrayIndex)
        {
            (_internalDictionary as ICollection<KeyValuePair<MemoryTypeID, MemoryTypeID>>).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _internalDictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return (_internalDictionary as ICollection<KeyValuePair<MemoryTypeID, MemoryTypeID>>).IsReadOnly; }
        }

        /// <summary>
        /// Removes nothing and returns false if the key exists with a different value.
        /// </summary>
        public bool Remove(KeyValuePair<MemoryTypeID, MemoryTypeID> item)
        {
            return (_internalDictionary as ICollection<KeyValuePair<MemoryTypeID, MemoryTypeID>>).Remove(item);
        }

        #endregion

        #region IEnumerable<KeyValuePair<MemoryTypeID,MemoryTypeID>> Members

        public IEnumerator<KeyValuePair<MemoryTypeID, MemoryTypeID>> GetEnumerator()
        {
            return _internalDictionary.GetEnumerator() as IEnumerator<KeyValuePair<MemoryTypeID, MemoryTypeID>>;
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator reuses the generic one, so both yield the same pairs in the
        /// same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
