using System;
using System.Collections;

namespace Zenrovio.Framework.Collections
{
    /// <summary>
    /// A dictionary implementation that uses an array to store key/value pairs. Keys are mapped directly to an internal array index where values are stored.
    /// </summary>
    [Serializable]
    public class ArrayDictionary : IDictionary
    {
        /// <summary>
        /// Keys map to slot hashcode minus _minHashcode, so slot 0 holds the key whose hash code
        /// equals the minimum.
        /// </summary>
        private int _minHashcode;
        private int _maxHashcode;
        /// <summary>
        /// Empty slots hold NoValueObject.Value rather than null, so a stored null still counts as
        /// present.
        /// </summary>
        private object[] _array;

        /// <summary>
        /// Initializes a new instance of the ArrayDictionary class. Value enumerator count is inclusive.
        /// </summary>
        /// <param name="minimumHashcode"></param>
        /// <param name="maximumHashcode"></param> Inclusively set to enum value
        public ArrayDictionary(int minimumHashcode, int maximumHashcode)
        {
            if (maximumHashcode < minimumHashcode)
            {
                throw new ArgumentException("The maximum hashcode value specified is less than the minumum value specified.");
            }
            _minHashcode = minimumHashcode;
            _maxHashcode = maximumHashcode;
            // Size is inclusive of both ends: a range of 2..5 gives 4 slots. A very wide range can
            // overflow the int size or exhaust memory.
            _array = new object[_maxHashcode - _minHashcode + 1];
            // Fills every slot with the no-value marker; without it all keys would read as present
            // with null values.
            Clear();
        }

        public ArrayDictionary(Type enumType)
        {
            int min;
            int max;
            // The array spans every integer between the smallest and largest enum values,
            // including gaps between them.
            TypeUtl.GetMinAndMaxInt32EnumValues(enumType, out min, out max);
            _minHashcode = min;
            _maxHashcode = max;
            _array = new object[_maxHashcode - _minHashcode + 1];
            Clear();
        }

        /// <summary>
        /// Gets a value indicating whether the array dictionary is read-only (false).
        /// </summary>
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a new dictionary enumerator which can iterate over key-value pairs.
        /// </summary>
        /// <returns></returns>
        public virtual IDictionaryEnumerator GetEnumerator()
        {
            return new ArrayDictionaryEnumerator(this);
        }

        /// <summary>
        /// Gets or sets the value at the given key.
        /// </summary>
        /// <param name="key">The key</param>
        /// <returns>The value</returns>
        public virtual object this[object key]
        {
            get
            {
                // Reading a missing key returns null instead of throwing, so null here cannot tell
                // absent from a stored null; use Contains for that.
                object retVal = _array[GetAndValidateHashCode(key) - _minHashcode];
                if (retVal != NoValueObject.Value)
                    return retVal;
                else return null;
            }
            set
            {
                _array[GetAndValidateHashCode(key) - _minHashcode] = value;
            }
        }

        /// <summary>
        /// Removes an entry from the dictionary given the key.
        /// </summary>
        /// <param name="key">The key</param>
        public virtual void Remove(object key)
        {
            _array[GetAndValidateHashCode(key) - _minHashcode] = NoValueObject.Value;
        }

        /// <summary>
        /// Returns true if the specified key exists in the dictionary.
        /// </summary>
        /// <param name="key">The key</param>
        /// <returns>True if the dictionary contains an entry with the key</returns>
        public virtual bool Contains(object key)
        {
            // Compared by reference against the single marker instance.
            return (_array[GetAndValidateHashCode(key) - _minHashcode] != NoValueObject.Value ? true : false);
        }

        /// <summary>
        /// Clears the entire dictionary of entries.
        /// </summary>
        public virtual void Clear()
        {
            // Runs over the whole inclusive range, the same bounds used to size the array.
            for (int i = 0; i <= (_maxHashcode - _minHashcode); i++)
            {
                _array[i] = NoValueObject.Value;
            }
        }

        /// <summary>
        /// Gets an ICollection of values.
        /// </summary>
        public virtual ICollection Values
        {
            get
            {
                ArrayList retVal = new ArrayList();
                foreach (object entry in _array)
                {
                    if (entry != NoValueObject.Value)
                    {
                        retVal.Add(entry);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Adds a key-value pair to the dictionary.
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public virtual void Add(object key, object value)
        {
            // Checks the slot for the marker, so a key holding a stored null still counts as
            // existing.
            if (Contains(key))
            {
                throw new ArgumentException("An element with the same key already exists.");
            }
            this[key] = value;
        }

        /// <summary>
        /// Gets a collection of keys in the dictionary.
        /// </summary>
        public virtual ICollection Keys
        {
            get
            {
                ArrayList retVal = new ArrayList();
                for (int i = 0; i <= (_maxHashcode - _minHashcode); i++)
                {
                    if (_array[i] != NoValueObject.Value)
                    {
                        // Keys come back as boxed ints rebuilt from the slot index, not the
                        // original key objects, for example enum keys return as their int values.
                        retVal.Add(i + _minHashcode);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the array dictionary has a fixed size (false).
        /// Note that in this implementation the array dictionary has a fixed size
        /// at the time of construction and can therefore throw an IndexOutOfRangeException if
        /// attempting to access a key outside that range.
        /// </summary>
        public virtual bool IsFixedSize
        {
            // Reports false even though the range of keys is fixed at construction.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the dictionary is synchronized in a thread-safe way.
        /// </summary>
        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the number of entries in the dictionary.
        /// </summary>
        public virtual int Count
        {
            get
            {
                int retVal = 0;
                foreach (object entry in _array)
                {
                    if (entry != NoValueObject.Value)
                    {
                        retVal++;
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Copies the entries in the dictionary to the given array beginning at the index
        /// indicated. Entries are in the order of their key. Each entry is stored as a
        /// DictionaryEntry in the array.
        /// </summary>
        /// <param name="array">The array</param>
        /// <param name="index">Beginning index to begin copying</param>
        public virtual void CopyTo(Array array, int index)
        {
            // Entries are written in ascending key order; the target must have room from index
            // onward or SetValue throws.
            foreach (DictionaryEntry entry in this)
            {
                array.SetValue(entry, index++);
            }
        }

        /// <summary>
        /// Synchronization root.
        /// </summary>
        public virtual object SyncRoot
        {
            // Returns null, so callers cannot lock on this as a synchronization root.
            get { return null; }
        }

        /// <summary>
        /// Gets an enumerator for the dictionary.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ArrayDictionaryEnumerator(this);
        }

        /// <summary>
        /// Returns the key's hash code as an int and throws
        /// an exception if the key is null or if the key's
        /// hash code is outside the range supported by this
        /// collection.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected virtual int GetAndValidateHashCode(object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key is a null reference");
            }
            // Any key whose GetHashCode lands in range is accepted, so two different key types
            // with equal hash codes share one slot.
            int hashcode = key.GetHashCode();
            if (hashcode < _minHashcode || hashcode > _maxHashcode)
            {
                throw new ArgumentException("The key hashcode is outside of the allowable range.");
            }
            return hashcode;
        }

        /// <summary>
        /// A dictionary enumerator for the ArrayDictionary.
        /// </summary>
        protected class ArrayDictionaryEnumerator : IDictionaryEnumerator
        {
            private ArrayDictionary _arrayDictionary;
            private IEnumerator _keyEnumerator;
            private DictionaryEntry _currentEntry;

            /// <summary>
            /// Initializes a new instance of dictionary enumerator.
            /// </summary>
            /// <param name="arrayDictionary"></param>
            public ArrayDictionaryEnumerator(ArrayDictionary arrayDictionary)
            {
                _arrayDictionary = arrayDictionary;
                // Keys are snapshotted when the enumerator is created; later adds are not seen,
                // and removed keys still show up, reading back as null.
                _keyEnumerator = _arrayDictionary.Keys.GetEnumerator();
            }

            /// <summary>
            /// Gets the current DictionaryEntry at the current position of the enumerator.
            /// </summary>
            public object Current
            {
                get
                {
                    object currentKey = _keyEnumerator.Current;
                    return _currentEntry;
                }
            }

            /// <summary>
            /// Moves the enumerator to the next entry.
            /// </summary>
            /// <returns></returns>
            public bool MoveNext()
            {
                bool retVal = _keyEnumerator.MoveNext();
                if (retVal)
                {
                    _currentEntry.Key = _keyEnumerator.Current;
                    // Goes through the indexer, so the value is read when the enumerator moves,
                    // not when it is created.
                    _currentEntry.Value = _arrayDictionary[_currentEntry.Key];
                }
                return retVal;
            }

            /// <summary>
            /// Resets the enumerator to the location before the first entry.
            /// </summary>
            public void Reset()
            {
                _keyEnumerator.Reset();
                _currentEntry = new DictionaryEntry();
            }

            /// <summary>
            /// Gets the current entry and returns is as a DictionaryEntry type.
            /// </summary>
            public DictionaryEntry Entry
            {
                get { object currentKey = _keyEnumerator.Current; return _currentEntry; }
            }

            /// <summary>
            /// Gets the current key in the collection.
            /// </summary>
            public object Key
            {
                get { return _currentEntry.Key; }
            }

            /// <summary>
            /// Gets the current the value in the collection.
            /// </summary>
            public object Value
            {
                get { return _currentEntry.Value; }
            }
        }
    }

    /// <summary>
    /// An internal class used to represent the array dictionary no value state.
    /// </summary>
    internal class NoValueObject
    {
        private NoValueObject()
        {
        }
        /// <summary>
        /// Private constructor with a single instance, so reference equality against this field is
        /// a reliable test for an empty slot.
        /// </summary>
        public static readonly NoValueObject Value = new NoValueObject();
    }
}
