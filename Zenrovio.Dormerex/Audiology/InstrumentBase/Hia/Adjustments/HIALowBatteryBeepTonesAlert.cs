/*
 * Handles the low battery alert style adjustment, which uses its style parameter in the
 * CP-modified memory. On instruments that support indicators, each change also copies the style
 * value into the anytime style parameter so the two parameters hold the same value.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIALowBatteryBeepTonesAlert : HIABeepTonesAlertAdjustmentBase {
        public HIALowBatteryBeepTonesAlert() {
            m_name = "LowBatteryBeepTonesAlert";
            m_alertFirmwareParameter = ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_STYLE;
            m_memoryTypeID = MemoryTypeID.MemTypeCPModified;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_LOW_BATTERY_ALERT_STYLE);
        }

        protected override void OnParentSet() {
            // The taper is looked up by the name set in the constructor.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e) {
            // Copies whatever value the style parameter holds at this point into the anytime
            // parameter. Without the Indicators feature, the anytime parameter is left unchanged.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators)) {
                (ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_STYLE_ANYTIME,
                                                     (ParentInstrument as HIAInstrument).GetParamValue(m_memoryTypeID, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_STYLE));
            }
        }
    }
}
