/*
 * Binds the reminder beep's enable adjustment to PIDReminderBeepTonesEnabled and links it by name
 * to the ReminderBeepTonesLevel adjustment. The inherited enable base class does the syncing and
 * writing.
 */
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAReminderBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        public HIAReminderBeepToneEnabled()
        {
            // Used as the taper lookup key in OnParentSet, so it must match the taper table entry
            // exactly, including the plural "Tones".
            m_name = "ReminderBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.PIDReminderBeepTonesEnabled;
            m_frequencyAdjustmentName = "";
            m_levelAdjustmentName = "ReminderBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.EnableTone);
        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
