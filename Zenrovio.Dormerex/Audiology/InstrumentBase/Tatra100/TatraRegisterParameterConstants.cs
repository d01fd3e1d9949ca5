using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Register parameters that can take direct register writes for fine-tuning.
    /// </summary>
    public static class TatraRegisterParameterConstants
    {
        public static List<RegisterMemoryParameterMap> ParameterList
        {
            get
            {
                // A new list on every get, so callers may change the returned list without
                // affecting later callers.
                return new List<RegisterMemoryParameterMap>
                       {
                           new RegisterMemoryParameterMap(ParamIdentifier.ASIC_RW_ENABLE),
                           // Register to enable/disable direct register writes for fine-tuning (0/1)
                           new RegisterMemoryParameterMap(ParamIdentifier.SENSOR_POLL_RATE),       // This parameter modifies the SM to limit the rate of transmitting sensor data. This rate is in Hz, and is limited by the SM update rate.
                           new RegisterMemoryParameterMap(ParamIdentifier.DFA_ENABLE)             // Digital feed forward anti-howl
                       };
            }
        }

        public static MemoryTypeID RegisterMemoryType
        {
            get { return MemoryTypeID.REGISTER_MEMORY; }
        }

        /// <summary>
        /// Fixed at 16 regardless of the instrument.
        /// </summary>
        public static int MaxChannels
        {
            get { return 16; }
        }
    }
}
