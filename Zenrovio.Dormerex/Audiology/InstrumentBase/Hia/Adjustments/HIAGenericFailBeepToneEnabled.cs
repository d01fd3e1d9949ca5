/*
 * Sets up the on/off switch for the fail alert tone, naming its firmware parameter and the
 * frequency and level adjustments tied to it, and stops it from being switched off.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public sealed class HIAGenericFailBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase {
        public HIAGenericFailBeepToneEnabled() {
            m_name = "GenericFailBeepToneEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.Hia_PRM_FAIL_UI_ALERT_TONE_ENABLED;
            m_frequencyAdjustmentName = "GenericFailBeepToneFrequency";
            m_levelAdjustmentName = "GenericFailBeepToneLevel";
            m_ToolTipTextBase = "zzzGenericFailBeepToneEnabled";
        }

        protected override void OnParentSet() {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // The taper has two states: position 0 is off and position 1 is on.
            m_taper.EnabledStates = new[] {false, true};
            CalculateAndSetPerformanceString(m_position);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e) {
            // A request for position 0 is turned back into the old position. The base therefore
            // re-applies the current state, and the switch cannot be turned off through this path.
            if (e.NewPosition == 0) {
                e.NewPosition = e.OldPosition;
            }

            base.ChangeThingsThatAffectMyself(e);
        }
    }
}
