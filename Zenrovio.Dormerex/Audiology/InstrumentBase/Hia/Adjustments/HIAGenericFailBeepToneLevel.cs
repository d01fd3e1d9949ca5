/*
 * Configures the level control for the generic-failure alert by naming its tone and voice level
 * parameters and its paired frequency control. Where SSI commands are not supported, it also
 * copies each new position onto the reminder tone level, so the two stay in step.
 */
using Engineering;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIAGenericFailBeepToneLevel : HIABeepTonesLevelAdjustmentBase {
        public HIAGenericFailBeepToneLevel() {
            m_name = "GenericFailBeepToneLevel";
            m_ToolTipTextBase = "zzzGenericFailBeepToneLevel";
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_FAIL_UI_ALERT_TONE_LEVEL;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_FAIL_UI_ALERT_VOICE_LEVEL;
            m_speechLevelFirmwareParameter = ParamIdentifier.Hia_ACU_FAIL_UI_ALERT_VOICE_LEVEL;
            m_indicatorFrequencyAdjustmentName = "GenericFailBeepToneFrequency";
        }

        /// <summary>
        /// Without SSI command support, the reminder tone level is kept at this level's position
        /// whenever the instrument has that adjustment.
        /// </summary>
        protected override void AdditionalPositionChangeLogic() {
            // The adjustment is looked up by name twice. When the lookup yields null, the reminder
            // level is left untouched.
            if(!m_supportsSSICommand) {
                if(ParentInstrument.Adjustments["ReminderBeepTonesLevel"] != null) {
                    ParentInstrument.Adjustments["ReminderBeepTonesLevel"].Position = Position;
                }
            }
        }
    }
}
