using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Pairs a volume control position with the firmware parameter that belongs to it.
    /// </summary>
    public struct VCIndexAndFirmwareParameter
    {
        public VCPositionByReserveGain VCIndex { get; set; }

        public ParamIdentifier FirmwareParameter { get; set; }

        /// <summary>
        /// Chaining to this() zero-initializes the struct so that its auto-properties can be
        /// assigned in the constructor.
        /// </summary>
        public VCIndexAndFirmwareParameter(VCPositionByReserveGain vcIndex, ParamIdentifier paramIdentifier)
            : this()
        {
            VCIndex = vcIndex;
            FirmwareParameter = paramIdentifier;
        }
    }
}
