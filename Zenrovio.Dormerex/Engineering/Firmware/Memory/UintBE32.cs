using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This class is used to simplify object creation and access to UintBE32 objects
    /// in the new bitStruct object family.
    /// </summary>
    public class UintBE32
    {
        /// <summary>
        /// Stored as 64 bits, but only the low four bytes survive a trip through DataBig.
        /// </summary>
        ulong data;

        public UintBE32()
        {
            this.data = 0;
        }


        /// <summary>
        /// Swaps the lower four bytes of a ulong value.
        /// </summary>
        /// <param name="value">input ulong</param>
        /// <returns>swapped value</returns>
        public static ulong SwapBytes(ulong value)
        {
            // The four low bytes are reversed: 0x12345678 becomes 0x78563412. Bits above 32 are
            // dropped.
            return (((value & 0xFF) << 24) |
                    ((value & 0xFF00) << 8) |
                    ((value & 0xFF0000) >> 8) |
                    ((value & 0xFF000000) >> 24));
        }

        /// <summary>
        /// uint32 with little endian representation
        /// </summary>
        public ulong DataLittle
        {
            get { return this.data; }
            set { this.data = value; }   
        }

        /// <summary>
        /// uint32 with Big endian representation
        /// </summary>
        public ulong DataBig
        {
            get { return swap(this.data); }
            // A value wider than 32 bits loses its upper bits here, while the DataLittle setter
            // keeps all 64.
            set { this.data = swap(value); } 
        }

        /// <summary>
        /// implementation to fix bit order
        /// </summary>
        /// <param name="input">input value</param>
        /// <returns>swapped value</returns>
        private ulong swap(ulong input)
        {
            return UintBE32.SwapBytes(input);
        }

    }

}
