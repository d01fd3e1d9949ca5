/*
 * Adds parameter selection based on the VC index to the VC-max beep-tone enabled adjustment.
 * Before every position change and every sync, it resolves the firmware parameter for
 * "VCMaxBeepTonesEnabled" from the parent instrument into m_enabledFirmwareParameter and then
 * delegates to the base class. It declares support for the NotCrosBiCros and BiCros device types.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This is used for VA. It determines whether a tone plays when the VC max point is reached (and it changes to a different value).
    /// </summary>
    public class TopazTwoVCMaxBeepTonesEnabledAdjustment : HIAVCMaxBeepTonesEnabledAdjustment, ICrosBiCrosAdjustment
    {
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The parameter is resolved on every call rather than once in the constructor, so it
            // reflects the instrument's state at the time of the change, and it is assigned before
            // the base logic runs.
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VCMaxBeepTonesEnabled");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VCMaxBeepTonesEnabled");
            base.OnSyncPositionWithParameters(trusted);
        }

        /// <summary>
        /// A new two-element array is built on each access; no other device types are listed.
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes => new[]
        {
            CrosBiCrosDeviceType.NotCrosBiCros,
            CrosBiCrosDeviceType.BiCros
        };

        #region Constructors
        public TopazTwoVCMaxBeepTonesEnabledAdjustment()
            : base()
        {
        }
        #endregion
    }
}
