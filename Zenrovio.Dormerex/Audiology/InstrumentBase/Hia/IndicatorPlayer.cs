/*
 * Lets callers that hold a raw firmware parameter number read and write HIAInstrument parameters:
 * each method casts the int to ParamIdentifier and calls the instrument's method of the same name,
 * passing its result back unchanged.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Parameter access by the firmware's numeric parameter id, for the indicator and default
    /// settings that are written by number rather than by name.
    /// </summary>
    public static class IndicatorPlayer
    {
        public static double SetParamValue(this HIAInstrument instrument, MemoryTypeID memoryTypeID, int paramID, double value)
        {
            // Takes no channel index, so the instrument's channel-less overload decides which
            // channel is set.
            return instrument.SetParamValue(memoryTypeID, (ParamIdentifier)paramID, value);
        }

        public static double SetParamValue(this HIAInstrument instrument, MemoryTypeID memoryTypeID, int paramID, int channelIndex, double value, bool clipIfValueOutOfBounds)
        {
            // Casting an int to an enum does not check that the value is defined, so any number
            // reaches the instrument as given.
            return instrument.SetParamValue(memoryTypeID, (ParamIdentifier)paramID, channelIndex, value, clipIfValueOutOfBounds);
        }

        public static double GetParamValue(this HIAInstrument instrument, MemoryTypeID memoryTypeID, int paramID, int channelIndex)
        {
            return instrument.GetParamValue(memoryTypeID, (ParamIdentifier)paramID, channelIndex);
        }

        public static IParamDefinition GetParamDefinition(this HIAInstrument instrument, MemoryTypeID memoryTypeID, int paramID, int channelIndex)
        {
            return instrument.GetParamDefinition(memoryTypeID, (ParamIdentifier)paramID, channelIndex);
        }
    }
}
