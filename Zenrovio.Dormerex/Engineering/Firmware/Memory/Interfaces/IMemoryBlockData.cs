using System;

using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    /// <summary>
    /// IMemoryBlockData provides an abstraction for user interface and data processing code to work with 
    /// binary data independent from any particular data transfer channel and independent from any 
    /// SOC firmware layout.  Firmware updates and other data transfers must be handled by appropriate adapters.
    /// Adapters are not part of this interface. 
    /// </summary>
    public interface IMemoryBlockData : IByteBuffer
    {
        /// <summary>
        /// The block's own specification. Its ParentMemoryType gives the RAM equivalent, or NONE if
        /// there is none.
        /// </summary>
        IMemoryBlockSpecification MemoryBlockSpecification { get; }

        IMemoryBlockSpecification GetParentBlockSpecification();

        IMemoryBlockData ParentBlockData
        {
            get;
        }

        /// <summary>
        /// this properyl returns a copy of the bit struct of the data.  The datastructure refered to in the firmware
        /// the bit struct calling convention is to return a copy object where the setting of an element does not effect
        /// the original data segment.  This implementation is 
        /// only correct for reading data
        /// not using this function to set data values in a bitstruct
        /// </summary>
        /// <returns></returns>
        ulong Data(uint dspAddress);
        /// <summary>
        /// implementation of setting the dspAddress data location to the value
        /// given
        /// </summary>
        /// <param name="dspAddress"></param>
        /// <param name="value"></param>
        void Data(uint dspAddress, ulong value);

        /// <summary>
        /// The MemoryRange StartAddress and Length passed in are counted in words, not bytes.
        /// </summary>
        uint GetRangeLengthInWords(MemoryRange range);

        uint GetRangeEffectiveStart(MemoryRange range);

        uint CalcParentAddress(uint address);

        uint CalcParentRangeLength(uint address, uint length);

        /// <summary>
        /// Offsets and length here are in bytes, while Data works with DSP addresses. destBuffer is
        /// passed by ref, so an implementation may hand back a different array.
        /// </summary>
        void GetDataRange(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length);

        /// <summary>
        /// Offsets and length are in bytes, the same units as GetDataRange.
        /// </summary>
        void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length);
        /// <summary>
        /// Copy from existing array of unsigned 16-bit values starting at the designated target address (DSPAddress).
        /// </summary>
        /// <param name="source">array of values</param>
        /// <param name="DSPAddress">Starting DSP address within this buffer</param>
        void CopyFrom(ushort[] source, uint DSPAddress);
    }
}
