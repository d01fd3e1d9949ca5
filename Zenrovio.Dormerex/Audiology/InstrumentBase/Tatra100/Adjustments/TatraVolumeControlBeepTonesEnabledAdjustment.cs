/*
 * Keeps the behaviour of the base volume control beep tones enabled adjustment with one change.
 * The step that sets additional parameters no longer works per adjustment: it hands the whole
 * parent instrument to a shared Tatra routine that syncs the volume control beep tone adjustments
 * together.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.ComponentModel.Composition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Reflected for Tatra because the base does not set/get the appropriate parameters for us.
    /// </summary>
    public class TatraVolumeControlBeepTonesEnabledAdjustment : HIAVolumeControlBeepTonesEnabledAdjustment
    {
        #region Constructors

        public TatraVolumeControlBeepTonesEnabledAdjustment()
            : base()
        {
        }

        #endregion Constructors
        #region HIAVolumeControlBeepTonesEnabledAdjustment Overrides

        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Nothing from e is used, so every position change triggers the same full sync. The
            // cast throws InvalidCastException if the parent instrument is not an HIAInstrument.
            CommonAdjustmentFunctions.TatraSyncVCBeepToneAdjustments((HIAInstrument)m_parentInstrument);
        }

        #endregion
    } // End of TatraVolumeControlBeepTonesEnabledAdjustment
} // End of Zenrovio.Hia.Audiology.InstrumentBase.Tatra100.Adjustments
