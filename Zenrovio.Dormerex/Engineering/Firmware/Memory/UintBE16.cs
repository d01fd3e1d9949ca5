using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This class is used to simplify object creation ans access to UintBE16 objects
    /// in the new bitStruct object family.
    /// </summary>
    public class UintBE16
    {
        /// <summary>
        /// The value is held in little-endian form. DataBig swaps on every get and set.
        /// </summary>
        ushort data;

        public UintBE16()
        {
            this.data = 0;
        }

        /// <summary>
        /// Swaps the lower two bytes of a ushort value.
        /// </summary>
        /// <param name="value">input ushort</param>
        /// <returns>swapped value</returns>
        public static ushort SwapBytes(ushort value)
        {
            // Example: 0x1234 becomes 0x3412. Applying it twice gives back the original value.
            return (ushort)(((value & 0x00FF) << 8) | ((value & 0xFF00) >> 8));
        }

        /// <summary>
        /// uint16 with little endian representation
        /// </summary>
        public ushort DataLittle
        {
            get { return this.data; }
            set { this.data = value; }   
        }

        /// <summary>
        /// uint16 with Big endian representation
        /// </summary>
        public ushort DataBig
        {
            // The swap is its own inverse, so setting DataBig and then reading DataBig returns the
            // same value.
            get { return swap(this.data); }
            set { this.data = swap(value); } 
        }

        /// <summary>
        /// implementation to fix bit order
        /// </summary>
        /// <param name="input">input value</param>
        /// <returns>swapped value</returns>
        private ushort swap(ushort input)
        {

            return (ushort)(((input & 0x00FF) << 8) | ((input & 0xFF00) >> 8));
        }

    }
}
