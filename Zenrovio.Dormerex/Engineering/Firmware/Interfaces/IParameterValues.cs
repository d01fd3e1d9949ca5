/*
 * Reads and writes working parameter values, each addressed by memory type, parameter identifier
 * and channel, and lets callers subscribe to changes of a single value. Three setters offer a
 * plain write, a write that overrides read-only, and a write that clips to the limits. Each setter
 * returns a double.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The working values of a firmware's parameters, keyed by memory type, parameter and channel.
    /// </summary>
    public interface IParameterValues
    {
        IFirmwareData FirmwareData { get; }

        /// <summary>
        /// The adaptive translator is settable, so it can be attached or replaced after
        /// construction.
        /// </summary>
        IAdaptiveParameterTranslator AdaptiveParameterTranslator { get; set; }

        double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel);

        double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);

        double SetParamValueOverrideReadOnly(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);

        double SetParamValueClipIfOutOfBounds(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue);

        /// <summary>
        /// The handler is a SettingChanged_EventHandler, whose arguments carry the parameter,
        /// channel, memory type and new value.
        /// </summary>
        void SubscribeToValueChanged(MemoryTypeID memType, ParamIdentifier paramId, int channel, SettingChanged_EventHandler eventHandler);

        bool GetParamValue_OnlyIfPreviouslySet(MemoryTypeID memType, ParamIdentifier paramId, int channel, out double value);

        void SetParametersToDefault(MemoryTypeID memType);
    }
}
