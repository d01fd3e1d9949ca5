/*
 * Adds parameter selection based on the VC index to the VC-min beep-tone enabled adjustment.
 * Before every position change and every sync, it resolves the firmware parameter for
 * "VCMinBeepTonesEnabled" into m_enabledFirmwareParameter and then delegates to the base class. It
 * declares support for the NotCrosBiCros and BiCros device types only.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This is used for VA. It determines whether a tone plays when the VC min point is reached (and it changes to a different value).
    /// </summary>
    public class TopazTwoVCMinBeepTonesEnabledAdjustment : HIAVCMinBeepTonesEnabledAdjustment, ICrosBiCrosAdjustment
    {
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The parameter is resolved again on each call, so it tracks the instrument's current
            // state, and it is set before the base class acts on the change.
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VCMinBeepTonesEnabled");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // The sync path repeats the same lookup, so reads and writes use the same resolved
            // parameter.
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VCMinBeepTonesEnabled");
            base.OnSyncPositionWithParameters(trusted);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes => new[]
        {
            CrosBiCrosDeviceType.NotCrosBiCros,
            CrosBiCrosDeviceType.BiCros
        };

        #region Constructors
        public TopazTwoVCMinBeepTonesEnabledAdjustment()
            : base()
        {
        }
        #endregion
    }
}
