/*
 * Binds the self-diagnostics fail-tone alert adjustment to its firmware alert parameter and
 * tooltip, and loads its taper by name once the parent instrument is set. All other behaviour
 * comes from the alert base class.
 */
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagFailBeepToneAlert : HIABeepTonesAlertAdjustmentBase
    {
        public HIASelfDiagFailBeepToneAlert()
        {
            m_name = AdjustmentNames.SelfDiagFailBeepToneAlert;
            m_alertFirmwareParameter = ParamIdentifier.SelfDiagFailBeepToneAlert;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagFailToneMeasAlert);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
