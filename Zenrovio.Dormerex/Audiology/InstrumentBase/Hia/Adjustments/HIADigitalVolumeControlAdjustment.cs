/*
 * Digital variant of the physical volume control adjustment: it supplies the digital VC taper to
 * its base through FirmwareVolumeControlTaper. On a position change it mirrors the position to
 * DTMFVolumeControl when present, updates the digital VC range and recalculates the volume
 * indicators.
 */
using System.Text;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADigitalVolumeControlAdjustment : HIAPhysicalVolumeControlAdjustment
    {
        private Taper _digitalVCTaper;

        /// <summary>
        /// Null until OnParentSet has run.
        /// </summary>
        protected override Taper FirmwareVolumeControlTaper
        {
            get
            {
                return _digitalVCTaper;
            }
        }

        public HIADigitalVolumeControlAdjustment()
        {
        }

        public HIADigitalVolumeControlAdjustment(Style style)
        {
            m_name = "DigitalVolumeControl";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UT_VolumeControl);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HT_DigitalVolumeControl);
        }

        protected override void OnParentSet()
        {
            _digitalVCTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper( m_parentInstrument );
            m_taper = ( ParentInstrument as HIAInstrument ).TaperLookup.GetAdjustmentTaper(Name);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaParentInstrument = ParentInstrument as HIAInstrument;
            // DTMFVolumeControl is optional; when present it follows this adjustment's new
            // position through SetPositionInternally.
            if (hiaParentInstrument.Adjustments["DTMFVolumeControl"] != null)
            {
                ((HIAAdjustmentBase)hiaParentInstrument.Adjustments["DTMFVolumeControl"]).SetPositionInternally(
                    e.NewPosition);
            }

            // The range is updated after the DTMF mirror and before the volume indicators are
            // recalculated.
            CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition( hiaParentInstrument, this, e );

            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(
                    ParentInstrument, true, false );
        }
    }
}
