/*
 * Sets up the on/off control for the low-battery alert. The constructor names the enable
 * parameter, the frequency and level controls tied to it, and the memory type. The taper is looked
 * up by the control's own name once a parent instrument exists. After each change, on instruments
 * with indicator support, the stored enable value is copied into its ANYTIME parameter.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    /// <summary>
    /// Low-battery alert enable. When indicators are supported, the enable state is mirrored into
    /// its ANYTIME copy.
    /// </summary>
    public class HIALowBatteryBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase {
        public HIALowBatteryBeepTonesEnabledAdjustment() {
            m_name = "LowBatteryBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_ENABLED;
            m_frequencyAdjustmentName = "LowBatteryBeepTonesFrequency";
            m_levelAdjustmentName = "LowBatteryBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_UI_ALERT_BEEP_ENABLED);
            m_memoryTypeID = MemoryTypeID.MemTypeCPModified;
        }

        /// <summary>
        /// This runs only after the parent is set, because the taper lookup goes through the parent
        /// instrument's TaperLookup; before that, this class never assigns m_taper.
        /// </summary>
        protected override void OnParentSet() {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e) {
            // The enabled parameter is copied to ANYTIME after the base write, so both stay equal.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators)) {
                (ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_ENABLED_ANYTIME,
                                                     (ParentInstrument as HIAInstrument).GetParamValue(m_memoryTypeID, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_ENABLED));
            }
        }
    }
}
