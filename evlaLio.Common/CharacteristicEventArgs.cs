/*
 * Event argument types that pair a hearing-aid Side, held by the SideEventArgs base, with a
 * payload. The generic CharacteristicEventArgs stores one value, set only by its constructor. The
 * int, string and bool subclasses fix that value's type, and further subclasses add one extra
 * number (a memory index, return level or mute state) beside it.
 */
using System.Collections.Generic;

namespace evlaLio.Common
{
    public class CharacteristicEventArgs<T> : SideEventArgs
    {
        public CharacteristicEventArgs(Side side, T value) : base(side)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public class IntCharacteristicEventArgs : CharacteristicEventArgs<int>
    {
        public IntCharacteristicEventArgs(Side side, int value) : base(side, value)
        {
        }
    }

    public class IntListEventArgs : SideEventArgs
    {
		List<int> _list;
        /// <summary>
        /// Copies the sequence into a new list here, so later changes to the source don't show up.
        /// IntList hands out that same copy, and receivers can change it.
        /// </summary>
        public IntListEventArgs(Side side, IEnumerable<int> value) : base(side)
        {
            _list = new List<int>(value);
        }

        public List<int> IntList => _list;
    }

    public class StringCharacteristicEventArgs : CharacteristicEventArgs<string>
    {
        public StringCharacteristicEventArgs(Side side, string value) : base(side, value)
        {
        }
    }

    public class BoolCharacteristicEventArgs : CharacteristicEventArgs<bool>
    {
        public BoolCharacteristicEventArgs(Side side, bool value) : base(side, value)
        {
        }
    }

    public class MemoryCharacteristicEventArgs : StringCharacteristicEventArgs
    {
        public MemoryCharacteristicEventArgs(Side side, int memoryIndex, string value) : base(side, value)
        {
			MemoryIndex = memoryIndex;
        }

		public int MemoryIndex { get; private set; }
    }

	public class MuteReceivedEventArgs : IntCharacteristicEventArgs
	{
		public int ReturnLevel;

		public MuteReceivedEventArgs(Side side, int value, int returnLevel) : base(side, value)
        {
			ReturnLevel = returnLevel;
		}
	}

	public class TinnitusLevelEventArgs : IntCharacteristicEventArgs
    {
		public int MuteState;

		public TinnitusLevelEventArgs(Side side, int value, int muteState) : base(side, value)
        {
            MuteState = muteState;
        }
	}

    public class HaInfoEventArgs : SideEventArgs
    {
        public HaInfoEventArgs(Side side, IEnumerable<byte> bytes) : base(side)
        {
            // Keeps the sequence reference as given, without copying, so a lazy source is
            // enumerated again on each read of Bytes.
            Bytes = bytes;
        }

        public IEnumerable<byte> Bytes { get; }
    }
}
