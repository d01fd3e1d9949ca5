using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// One adapted parameter: its nominal value and the value meant for the instrument.
    /// </summary>
    public class AdaptedParameterValue
    {
        public MemoryTypeID MemoryType { get; set; }

        public ParamIdentifier ParamIdentifier { get; set; }

        public int Channel { get; set; }

        public double NominalValue { get; set; }

        public double InstrumentValue { get; set; }
    }
}
