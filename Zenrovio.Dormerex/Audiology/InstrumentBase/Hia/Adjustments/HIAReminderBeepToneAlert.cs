/*
 * Binds the reminder beep's alert adjustment to PIDReminderBeepToneEnabled and a translated
 * alert-tone tooltip; the inherited alert base class does the syncing and writing. Loading the
 * taper when the parent is set throws if no taper is defined under this name.
 */
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAReminderBeepToneAlert : HIABeepTonesAlertAdjustmentBase
    {
        public HIAReminderBeepToneAlert()
        {
            m_name = "ReminderBeepToneAlert";
            m_alertFirmwareParameter = ParamIdentifier.PIDReminderBeepToneEnabled;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AlertTone);
        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
        }
    }
}
