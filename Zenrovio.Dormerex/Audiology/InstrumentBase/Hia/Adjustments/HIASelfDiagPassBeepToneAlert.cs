/*
 * Binds the self-diagnostics pass-tone alert adjustment to its firmware alert parameter and
 * tooltip, and loads its taper by name once the parent instrument is set. All other behaviour
 * comes from the alert base class.
 */
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagPassBeepToneAlert : HIABeepTonesAlertAdjustmentBase
    {
        public HIASelfDiagPassBeepToneAlert()
        {
            m_name = AdjustmentNames.SelfDiagPassBeepToneAlert;
            m_alertFirmwareParameter = ParamIdentifier.SelfDiagPassBeepToneAlert;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagToneMeasAlert);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
