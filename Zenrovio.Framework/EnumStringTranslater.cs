/*
 * Builds two lookup tables for an enum type: one from member value to name and one from name back
 * to value. The constructor fills both tables at once, and the property getters rebuild them only
 * if a table is null. Name lookups are case-sensitive through a Hashtable. In case-insensitive
 * mode they go through a nested IDictionary that upper-cases string keys with the invariant
 * culture before every access.
 */
using System.Collections;
using System.Globalization;
using Zenrovio.Framework.Collections;
using System;

namespace Zenrovio.Framework
{
    public class EnumStringTranslater
    {
        /// <summary>
        /// InitializeMaps throws when this type is null.
        /// </summary>
        private System.Type _enumType;
        private IDictionary _enumToStringMap;
        private IDictionary _stringToEnumMap;

        #region Class Properties
        ///--------------------------------------------------------------------
        /// <summary>
        /// Exposes the Enum to String mapping
        /// </summary>
        ///--------------------------------------------------------------------
        public IDictionary EnumToStringMap
        {
            get
            {
                if (_enumToStringMap == null)
                {
                    InitializeMaps();
                }

                return _enumToStringMap;
            }
        }

        ///--------------------------------------------------------------------
        /// <summary>
        /// Exposes the String to Enum mapping
        /// </summary>
        ///--------------------------------------------------------------------
        public IDictionary StringToEnumMap
        {
            get
            {
                if (_stringToEnumMap == null)
                {
                    InitializeMaps();
                }

                return _stringToEnumMap;
            }
        }
        #endregion

        ///--------------------------------------------------------------------
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="enumType">Type = Type of enumerated data that we are mapping</param>
        ///--------------------------------------------------------------------
        public EnumStringTranslater(System.Type enumType)
            : this(enumType, true)
        {
        }

        /// <summary>
        /// Set once by the constructor; InitializeMaps reads it to choose how the name table
        /// compares keys.
        /// </summary>
        private readonly bool _caseSensitive = true;


        /// <summary>
        /// Both maps are built right away, so a null enumType throws here rather than on first
        /// access. Example: with caseSensitive false and a member named Red, StringToEnumMap["red"]
        /// and StringToEnumMap["RED"] find the same member.
        /// </summary>
        public EnumStringTranslater(System.Type enumType, bool caseSensitive)
        {
            this._enumType = enumType;
            this._caseSensitive = caseSensitive;
            InitializeMaps();
        }

        ///--------------------------------------------------------------------
        /// <summary>
        /// This method will initialize the two dictionaries that contain the 
        /// mappings from Enum to String and Strting to Enum.
        /// </summary>
        ///--------------------------------------------------------------------
        private void InitializeMaps()
        {
            if (_enumType == null)
            {
                throw new Exception("Enumerated type not set before accessing mapping.");
            }

            // The value-to-name table is an ArrayDictionary built from the enum type. The name
            // table is sized to the number of entries GetValues returns.
            _enumToStringMap = new ArrayDictionary(_enumType);

            if (_caseSensitive)
            {
                _stringToEnumMap = new Hashtable(System.Enum.GetValues(_enumType).Length);
            }
            else
            {
                _stringToEnumMap = new StringToEnumMapCaseInsensitive(System.Enum.GetValues(_enumType).Length);
            }

            // Enums with aliased values can produce duplicate keys; keys already present are
            // skipped so the remaining members are still added.
            try
            {
                foreach (System.Enum enumValue in System.Enum.GetValues(_enumType))
                {
                    string bleh = enumValue.ToString();
                    if (!_enumToStringMap.Contains(enumValue))
                    {
                        _enumToStringMap.Add(enumValue, bleh);
                    }
                    if (!_stringToEnumMap.Contains(bleh))
                    {
                        _stringToEnumMap.Add(bleh, enumValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is printed to the console and swallowed. The maps keep whatever
                // entries were added before it, and construction still completes.
                Console.WriteLine(ex.ToString());
            }


        }

        /// <summary>
        /// Upper-cases string keys with the invariant culture in every keyed member, so "abc" and
        /// "ABC" are one key; keys of other types pass through unchanged. Keys lists the
        /// upper-cased forms. Enumeration, Values, Count and the other members forward directly to
        /// the inner Hashtable.
        /// </summary>
        private class StringToEnumMapCaseInsensitive : IDictionary
        {
            private Hashtable _map;
            public StringToEnumMapCaseInsensitive(int numberOfEntries)
            {
                _map = new Hashtable(numberOfEntries);
            }

            /// <summary>
            /// A null key throws NullReferenceException at GetType before the Hashtable sees it.
            /// The exact type test means only System.String keys are folded to upper case.
            /// </summary>
            private object ConvertKeyToUppercaseIfString(object key)
            {
                object returnKey = key;

                if (key.GetType() == typeof(System.String))
                {
                    returnKey = ((string)key).ToUpper(CultureInfo.InvariantCulture);
                }

                return returnKey;
            }

            public bool IsReadOnly
            {
                get
                {
                    return _map.IsReadOnly;
                }
            }

            public IDictionaryEnumerator GetEnumerator()
            {
                return _map.GetEnumerator();
            }

            public object this[object key]
            {
                get
                {
                    object convertedKey = ConvertKeyToUppercaseIfString(key);
                    return _map[convertedKey];
                }

                set
                {
                    object convertedKey = ConvertKeyToUppercaseIfString(key);
                    _map[convertedKey] = value;
                }
            }

            public void Remove(object key)
            {
                object convertedKey = ConvertKeyToUppercaseIfString(key);
                _map.Remove(convertedKey);
            }

            public bool Contains(object key)
            {
                object convertedKey = ConvertKeyToUppercaseIfString(key);
                return _map.Contains(convertedKey);
            }

            public void Clear()
            {
                _map.Clear();
            }

            public ICollection Values { get { return _map.Values; } }

            public void Add(object key, object value)
            {
                object convertedKey = ConvertKeyToUppercaseIfString(key);
                _map.Add(convertedKey, value);
            }


            public ICollection Keys { get { return _map.Keys; } }




            public bool IsFixedSize { get { return _map.IsFixedSize; } }

            public bool IsSynchronized { get { return _map.IsSynchronized; } }

            public int Count { get { return _map.Count; } }

            public void CopyTo(Array array, int index)
            {
                _map.CopyTo(array, index);
            }

            public object SyncRoot { get { return _map.SyncRoot; } }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _map.GetEnumerator();
            }
        }

    }
}
