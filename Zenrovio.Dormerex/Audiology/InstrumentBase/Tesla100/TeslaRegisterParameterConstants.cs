using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100
{
    /// <summary>
    /// Register parameters of the Tesla firmware that a footprint loads for direct register writes:
    /// the first compression knee (gain, output and compression ratio) that the auto stream slopes
    /// are calculated from. Same register memory as the Tatra layout, on the 24 DSP channels of the
    /// Tesla firmware.
    /// </summary>
    public static class TeslaRegisterParameterConstants
    {
        public static List<RegisterMemoryParameterMap> ParameterList
        {
            get
            {
                // A new list on every get, like TatraRegisterParameterConstants.
                return new List<RegisterMemoryParameterMap>
                       {
                           new RegisterMemoryParameterMap(ParamIdentifier.SpecialGain1Knee),
                           new RegisterMemoryParameterMap(ParamIdentifier.SpecialPo1Knee),
                           new RegisterMemoryParameterMap(ParamIdentifier.SpecialCr1Knee)
                       };
            }
        }

        public static MemoryTypeID RegisterMemoryType
        {
            get { return MemoryTypeID.REGISTER_MEMORY; }
        }

        public static int MaxChannels
        {
            get { return 24; }
        }
    }
}
