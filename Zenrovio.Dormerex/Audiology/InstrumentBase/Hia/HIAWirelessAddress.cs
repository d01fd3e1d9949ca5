using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <LongDescription>
    /// Class that converts the integer wirelessAddress stored in HIAInstrument
    /// to a 24 bit hex address that can be stored in the instrument
    /// </LongDescription>
    public class HIAWirelessAddress
    {
        /// <summary>
        /// Only the low 24 bits are read back through Low, Mid and High.
        /// </summary>
        private int address;   // 24 bit hex address converted to int

        public int Value
        {
            get
            {
                return address;
            }

        }

        // Low order 8 bits
        public double Low
        {
            get
            {
                return this.getLow();
            }
        }

        // Middle 8 bits
        public double Mid
        {
            get
            {
                return this.getMid();
            }
        }

        // High order 8 bits
        public double High
        {
            get
            {
                return this.getHigh();
            }
        }


        public HIAWirelessAddress(int value)
        {
            address = value;
        }

        /// <summary>
        /// Each part should be 0–255. Larger values spill into the neighbouring byte, and a result
        /// above int.MaxValue makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        public HIAWirelessAddress(uint high, uint mid, uint low)
            : this(Convert.ToInt32(high << 16 | mid << 8 | low))
        { }


        private double getLow()
        {
            // Convert.ToUInt32 throws OverflowException for a negative address.
            return Convert.ToUInt32(address) & 0x000000FF;
        }

        private double getMid()
        {
            return (Convert.ToUInt32(address) & 0x0000FF00) >> 8;
        }

        private double getHigh()
        {
            // Example: 0x123456 gives High 0x12, Mid 0x34 and Low 0x56.
            return (Convert.ToUInt32(address) & 0x00FF0000) >> 16;
        }

    }




}
