using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.SwapFitFixServices
{
    /// <summary>
    /// In App - Consistency: Apply UCS to Both Sides
    ///  This service has not been developed to handle custom hardware instances.
    /// </summary>
    class SwapFitFixUserControlSwitchService_RockerOnly : SwapFitFixUserControlSwitchService
    {
        IAudiologyInstrument _instrument;
        public SwapFitFixUserControlSwitchService_RockerOnly(IAudiologyInstrument instrument)
            :base(instrument)
        {
            _instrument = instrument;
        }

        /// <summary>
        /// This hides the base property rather than overriding it. The rocker-only gate applies
        /// only when the property is accessed through this derived type. A base-typed reference
        /// runs the ungated base check, and FixProblem is inherited without any gate.
        /// </summary>
        public new bool ErrorExists
        {
            get
            {
                // The feature check runs first, so instruments without SingleRockerDispenserOnly
                // skip the parameter reads entirely.
                return _instrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.SingleRockerDispenserOnly) && base.ErrorExists;
            }
        }
    }
}
