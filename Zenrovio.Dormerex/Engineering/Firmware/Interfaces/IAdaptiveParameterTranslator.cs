using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Maps between the nominal parameter values the fitting works with and the values written
    /// to the instrument, for the parameters an adaptive algorithm recalculates. Parameters it
    /// does not adapt report no values and are never dirty.
    /// </summary>
    public interface IAdaptiveParameterTranslator
    {
        /// <summary>
        /// Raised when the nominal values change, so that the parameter store can take them over.
        /// </summary>
        event EventHandler ValuesChanged;

        bool TryGetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double instrumentValue);

        void SetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double instrumentValue);

        bool TryGetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double nominalValue);

        void SetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double nominalValue);

        bool IsDirtyFlagSet(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel);

        void ClearDirtyFlag(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel);

        void RefreshAfterInstrumentRead(MemoryTypeID memoryType);

        void MarkAsAdaptationPending();

        void EnablePassthroughMode(bool enable, bool treatPassthroughParametersAsDirty = false);

        IEnumerable<AdaptedParameterValue> GetCurrentValues();
    }
}
