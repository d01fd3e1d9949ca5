/*
 * Sets up the self-diagnostics fail beep-tone level adjustment by filling in the name, firmware
 * parameter identifiers and indicator frequency adjustment name that its base class works with.
 * Its one override, AdditionalPositionChangeLogic, copies this level onto the reminder tone level
 * when SSI commands are not supported.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagFailBeepToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        public HIASelfDiagFailBeepToneLevel()
        {
            m_name = AdjustmentNames.SelfDiagFailBeepToneLevel;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagFailBeepToneFrequency);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SelfDiagFailBeepToneLevel;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.SelfDiagFailAndReminderSpeechLevel;
            m_speechLevelFirmwareParameter = ParamIdentifier.SelfDiagFailAndReminderSpeechLevel;
            // The indicator frequency is taken from the shared fail-and-reminder frequency
            // adjustment, not a fail-only one.
            m_indicatorFrequencyAdjustmentName = AdjustmentNames.SelfDiagFailAndReminderBeepToneFrequency;
        }

        /// <summary>
        /// Without SSI command support, the reminder tone level follows this level. Setting its
        /// Position runs the reminder adjustment's own change logic.
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            // A null lookup skips the copy, so instruments without a reminder level adjustment are
            // left unchanged.
            if (!m_supportsSSICommand && ParentInstrument.Adjustments["ReminderBeepTonesLevel"] != null)
            {
                ParentInstrument.Adjustments["ReminderBeepTonesLevel"].Position = Position;
            }
        }
    }
}
