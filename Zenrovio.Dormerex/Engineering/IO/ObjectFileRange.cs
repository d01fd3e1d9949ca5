/*
 * Describes one contiguous range from an object file. Start address, length in words and memory
 * type live in a contained MemoryRange, while the data words sit in a separate array, and a list
 * type groups such ranges.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.IO
{
    public class ObjectFileRange 
    {
        /// <summary>
        /// Created together with the object so the address, length and type properties can delegate
        /// to it without null checks.
        /// </summary>
        private MemoryRange m_Range = new MemoryRange();
        private ulong[] m_Data;


        public ObjectFileRange()
            : base()
        {

        }

        public MemoryRange Range
        {
            get
            {
                return m_Range;
            }
        }

        /// <summary>
        /// Not tied to LengthInWords, so callers must keep the array length and the range length
        /// consistent themselves.
        /// </summary>
        public ulong[] Data
        {
            get
            {
                return m_Data;
            }

            set
            {
                m_Data = value;
            }
        }

        public UInt32 StartAddress
        {
            get
            {
                return m_Range.StartAddress;
            }

            set
            {
                m_Range.StartAddress = value;
            }
        }

        public UInt32 LengthInWords
        {
            get
            {
                return m_Range.Length;
            }

            set
            {
                m_Range.Length = value;
            }
        }

        public MemoryTypeID MemoryTypeID
        {
            get
            {
                return m_Range.MemoryTypeID;
            }

            set
            {
                m_Range.MemoryTypeID = value;
            }
        }

    }

    public class RangeCollection : List<ObjectFileRange>
    {
        public RangeCollection()
            : base()
        {
        }

    }

}
