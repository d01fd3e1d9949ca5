using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This class is used to simplify object creation ans access to UintBE24 objects
    /// in the new bitStruct object family.
    /// </summary>
    public class UintBE24
    {
        /// <summary>
        /// Stored as 64 bits, but only the low three bytes survive a trip through DataBig.
        /// </summary>
        ulong data;

        public UintBE24()
        {
            this.data = 0;
        }

        /// <summary>
        /// Swaps the lower three bytes of a ulong value.
        /// </summary>
        /// <param name="value">input ulong</param>
        /// <returns>swapped value</returns>
        public static ulong SwapBytes(ulong value)
        {
            // The middle byte stays and the outer two trade places: 0x123456 becomes 0x563412.
            // Bits above 24 are dropped, so 0x01123456 also gives 0x563412.
            return (((value & 0xFF) << 16) |
                     (value & 0x00FF00) |
                    ((value & 0xFF0000) >> 16));
        }

        /// <summary>
        /// uint24 with little endian representation
        /// </summary>
        public ulong DataLittle
        {
            get { return this.data; }
            set { this.data = value; }   
        }

        /// <summary>
        /// uint24 with Big endian representation
        /// </summary>
        public ulong DataBig
        {
            get { return swap(this.data); }
            // A value wider than 24 bits loses its upper bits here, while the DataLittle setter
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
            return (UintBE24.SwapBytes(input));
        }
    }
}
