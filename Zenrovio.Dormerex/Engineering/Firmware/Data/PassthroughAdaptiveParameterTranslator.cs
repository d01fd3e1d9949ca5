/*
 * Acts as an adaptive parameter translator that adapts nothing: lookups report that no value is
 * held, and setters, refresh and mode calls do nothing. No parameter is ever dirty, and the
 * current values are an empty sequence. One shared instance serves every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// The translator used when none is set: no parameter is adapted, so nominal and instrument
    /// values are the same and nothing is ever dirty here.
    /// </summary>
    internal sealed class PassthroughAdaptiveParameterTranslator : IAdaptiveParameterTranslator
    {
        /// <summary>
        /// Sharing one instance works because the class holds no state, and the private constructor
        /// keeps this the only instance.
        /// </summary>
        public static readonly PassthroughAdaptiveParameterTranslator Instance = new PassthroughAdaptiveParameterTranslator();

        private PassthroughAdaptiveParameterTranslator()
        {
        }

        // Nothing ever changes here, so the event is never raised.
        public event EventHandler ValuesChanged
        {
            // Handlers are discarded when added, so none is kept alive or ever called.
            add { }
            remove { }
        }

        public bool TryGetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double instrumentValue)
        {
            instrumentValue = 0;
            // False tells the caller that no instrument value is held; the zero is there only
            // because an out parameter must be assigned.
            return false;
        }

        public void SetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double instrumentValue)
        {
        }

        public bool TryGetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double nominalValue)
        {
            nominalValue = 0;
            return false;
        }

        public void SetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double nominalValue)
        {
        }

        public bool IsDirtyFlagSet(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel)
        {
            // No flags are tracked, so every memory type, parameter and channel reads clean.
            return false;
        }

        public void ClearDirtyFlag(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel)
        {
        }

        public void RefreshAfterInstrumentRead(MemoryTypeID memoryType)
        {
        }

        public void MarkAsAdaptationPending()
        {
        }

        public void EnablePassthroughMode(bool enable, bool treatPassthroughParametersAsDirty = false)
        {
        }

        public IEnumerable<AdaptedParameterValue> GetCurrentValues()
        {
            // Empty rather than null, so callers can enumerate the result directly.
            return Enumerable.Empty<AdaptedParameterValue>();
        }
    }
}
