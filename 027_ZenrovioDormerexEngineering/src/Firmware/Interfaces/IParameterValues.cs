using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The working values of the parameters of a firmware, per memory type, parameter and
    /// channel.
    /// </summary>
    public interface IParameterValues
    {
        IAdaptiveParameterTranslator AdaptiveParameterTranslator { get; }

        double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);

        double SetParamValueClipIfOutOfBounds(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);

        double SetParamValueOverrideReadOnly(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);
    }
}
