using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Remaps parameter values between the nominal value a caller sets and the value the
    /// instrument holds.
    /// </summary>
    public interface IAdaptiveParameterTranslator
    {
        /// <summary>
        /// Gets the value the instrument holds for the parameter; false when the translator keeps
        /// no separate instrument value for it.
        /// </summary>
        bool TryGetInstrumentValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, out double value);
    }
}
