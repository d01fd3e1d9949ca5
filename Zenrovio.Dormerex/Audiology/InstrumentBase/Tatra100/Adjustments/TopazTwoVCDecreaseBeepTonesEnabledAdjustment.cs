/*
 * Makes the inherited decrease-beep enable logic use a firmware parameter that
 * CommonAdjustmentFunctions resolves from the parent instrument's volume-control index and the key
 * "VCDecreaseBeepTonesEnabled".
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TopazTwoVCDecreaseBeepTonesEnabledAdjustment : HIAVCDecreaseBeepTonesEnabledAdjustment
    {
        #region Constructors

        public TopazTwoVCDecreaseBeepTonesEnabledAdjustment()
        {
        }

        #endregion

        #region Event Overriding
        /// <summary>
        /// The parameter is resolved on every call, right before the base write or sync, so the
        /// base logic sees the parameter resolved at that moment.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCDecreaseBeepTonesEnabled");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCDecreaseBeepTonesEnabled");
            base.OnSyncPositionWithParameters(trusted);
        }

        #endregion
    }
}
