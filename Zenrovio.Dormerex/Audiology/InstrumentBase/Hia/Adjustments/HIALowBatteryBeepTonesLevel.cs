/*
 * Sets up the low-battery alert level control. The constructor records the acoustic tone and voice
 * level parameters, the plain voice level parameter, the paired frequency control's name and the
 * memory type used for reads and writes. On each change, instruments with indicator support have
 * the stored tone and voice levels copied into their ANYTIME parameters at index 0.
 */
using Engineering;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    /// <summary>
    /// Low-battery alert level. When indicators are supported, the tone and voice levels are copied
    /// to their ANYTIME copies.
    /// </summary>
    public class HIALowBatteryBeepTonesLevel : HIABeepTonesLevelAdjustmentBase {
        public HIALowBatteryBeepTonesLevel() {
            m_name = "LowBatteryBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_UI_ALERT_BEEP_LEVEL);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL;
            m_speechLevelFirmwareParameter = ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL;
            m_indicatorFrequencyAdjustmentName = "LowBatteryBeepTonesFrequency";
            // The same memory type is used both for reading the levels and for writing the ANYTIME
            // copies below.
            m_memoryTypeID = MemoryTypeID.MemTypeCPModified;
        }

        /// <summary>
        /// The copies read the stored values back, so ANYTIME receives what the instrument holds
        /// rather than the requested position. Without indicator support, nothing here is written.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e) {
            // Both levels are copied on every change, so ANYTIME matches even when only one of
            // them moved.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators)) {
                (ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL_ANYTIME, 0,
                                            (ParentInstrument as HIAInstrument).GetParamValue(m_memoryTypeID, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL_ANYTIME, 0,
                                            (ParentInstrument as HIAInstrument).GetParamValue(m_memoryTypeID, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL, 0), false);
            }
        }
    }
}
