using System;
using System.Collections;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Maps MemoryGroupID names to their int values and back. It starts with the names of the enum;
    /// names met in definition files that the enum does not know are given new values above
    /// the enum's on first use, so blocks can still be told apart by id.
    /// </summary>
    public sealed class MemoryGroupIDStrings
    {
        private static readonly MemoryGroupIDStrings _instance = new MemoryGroupIDStrings();

        private readonly Hashtable _enumToString = new Hashtable();
        private readonly Hashtable _stringToEnum = new Hashtable();
        private int _nextValue;

        private MemoryGroupIDStrings()
        {
            foreach (MemoryGroupID value in Enum.GetValues(typeof(MemoryGroupID)))
            {
                _enumToString[(int)value] = value.ToString();
                _stringToEnum[value.ToString()] = (int)value;
                _nextValue = Math.Max(_nextValue, (int)value + 1);
            }
        }

        public static MemoryGroupIDStrings Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// int value to name.
        /// </summary>
        public Hashtable EnumToStringMap
        {
            get { return _enumToString; }
        }

        /// <summary>
        /// Name to int value.
        /// </summary>
        public Hashtable StringToEnumMap
        {
            get { return _stringToEnum; }
        }

        /// <summary>
        /// Returns the value of the name, registering the name under a new value first when it
        /// is not known yet.
        /// </summary>
        public int AddStringIfNeeded(string name)
        {
            lock (_stringToEnum)
            {
                if (_stringToEnum.Contains(name))
                {
                    return (int)_stringToEnum[name];
                }
                int value = _nextValue++;
                _stringToEnum[name] = value;
                _enumToString[value] = name;
                return value;
            }
        }
    }
}
