/*
 * Binds the reminder beep's level adjustment to its tone level and speech-cue level parameters.
 * When the SSI command is not supported, each position change is copied onto the
 * SelfDiagFailBeepToneLevel adjustment so the two levels move together.
 */
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAReminderBeepToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        public HIAReminderBeepToneLevel()
        {
            m_name = "ReminderBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToneLevel);

            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.PIDReminderBeepToneDBSPL;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.PIDReminderBeepToneSpeechCUEDBSPL;
            m_speechLevelFirmwareParameter = ParamIdentifier.PIDReminderBeepToneSpeechCUEDBSPL;
            
            // The partner frequency adjustment is the shared self-diagnostic-fail-and-reminder
            // one, not ReminderBeepToneFrequency.
            m_indicatorFrequencyAdjustmentName = "SelfDiagFailAndReminderBeepToneFrequency";
        }


        protected override void AdditionalPositionChangeLogic()
        {
            // levels for ReminderBeep are common to SSI package so manage it when SSI not supported.
            if (!m_supportsSSICommand && ParentInstrument.Adjustments["SelfDiagFailBeepToneLevel"] != null)
            {
                // Copies the position index, not the value, to the other level adjustment.
                ParentInstrument.Adjustments["SelfDiagFailBeepToneLevel"].Position = Position;
            }
        }
    }
}
