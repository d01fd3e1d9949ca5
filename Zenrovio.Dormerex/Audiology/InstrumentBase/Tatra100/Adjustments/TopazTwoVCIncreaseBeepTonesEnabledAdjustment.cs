/*
 * Makes the inherited increase-beep enable logic use a firmware parameter that
 * CommonAdjustmentFunctions resolves from the parent instrument's volume-control index and the key
 * "VCIncreaseBeepTonesEnabled".
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TopazTwoVCIncreaseBeepTonesEnabledAdjustment : HIAVCIncreaseBeepTonesEnabledAdjustment
    {
        #region Constructors

        public TopazTwoVCIncreaseBeepTonesEnabledAdjustment()
        {
        }

        #endregion

        #region Event Overriding
        /// <summary>
        /// Resolved again before each base call, both when writing a position and when syncing, so
        /// both paths use the same current parameter.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCIncreaseBeepTonesEnabled");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCIncreaseBeepTonesEnabled");
            base.OnSyncPositionWithParameters(trusted);
        }
        #endregion
    }
}
