/*
 * Configures the low-battery alert frequency control. The constructor records the tone, level and
 * voice parameters and the names of the related level and alert controls. OnParentSet fetches the
 * taper, fixes one shared display string and builds a voice flag list with one false entry per
 * taper position. After each change, instruments with indicator support get every low-battery tone
 * and voice parameter mirrored into its ANYTIME twin. The warble frequency list is fixed and does
 * not depend on the instrument.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    /// <summary>
    /// Low-battery alert frequency. It offers no frequency choice, and no position uses a voice cue
    /// even though a saved speech cue of 1 is kept.
    /// </summary>
    public class HIALowBatteryBeepTonesFrequency : HIABeepTonesFrequencyAdjustmentBase , IIndicatorFrequency {
        /// <summary>
        /// The constructor only assigns fields, so no instrument access happens until a parent is
        /// set.
        /// </summary>
        public HIALowBatteryBeepTonesFrequency() {
            m_name = "LowBatteryBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_UI_ALERT_BEEP_FREQUENCY);
            m_adjustmentSupportsFrequencies = false;
            m_frequencyFirmwareParameter = ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_TONE_FREQ;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL;
            // The as-tone, voice index and voice level parameters set here are among those copied
            // to ANYTIME below, alongside the tone frequency and tone level.
            m_asToneParameter = ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_AS_TONE;
            m_speechIndexParameter = ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_VOICE_INDEX;
            m_speechLevelParameter = ParamIdentifierAcoustic.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL;
            m_indicatorLevelAdjustmentName = "LowBatteryBeepTonesLevel";
            m_indicatorAlertAdjustmentName = "LowBatteryBeepTonesAlert";
            m_savedSpeechCue = 1;
            // The list starts empty here and is filled only in OnParentSet, so before a parent is
            // set it holds no entry for any position.
            m_positionsForVoice = new List<bool>();
        }


        /// <summary>
        /// When indicators are supported, each low-battery tone and voice parameter, internal and
        /// public, is copied to its ANYTIME copy at index 0. A parameter added to this alert also
        /// needs its own copy line here, or its ANYTIME value will drift.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e) {
            // Each of the eight copies reads index 0 of the source parameter and writes index 0 of
            // its ANYTIME parameter, passing false as the last argument. No write targets a
            // parameter that another line reads, so the order of the lines does not change the
            // result. Without indicator support, no ANYTIME parameter is written.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators)) {
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_TONE_FREQ_INTERNAL_ANYTIME, 0, 
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_TONE_FREQ_INTERNAL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL_INTERNAL_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL_INTERNAL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL_INTERNAL_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL_INTERNAL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_AS_TONE_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_AS_TONE, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_VOICE_INDEX_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_VOICE_INDEX, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_VOICE_LEVEL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_ACU_LOW_BATTERY_ALERT_TONE_LEVEL, 0), false);
                (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_TONE_FREQ_ANYTIME, 0,
                            (ParentInstrument as HIAInstrument).GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.Hia_PRM_LOW_BATTERY_ALERT_TONE_FREQ, 0), false);
            }
        }

        protected override void OnParentSet() {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Every position shares a single low-battery performance string.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.
                FillPerformanceStringList(Name, new[] {AudiologyTranslator.GetString(AudiologyStringKeys.HIA_PERFORMANCE_LOW_BATTERY_ALERT)}, Taper);
            // Entry 0 becomes the current string at once, so the low-battery text is shown before
            // any position change.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            // In this document's other adjustments, CalculateAndSetPerformanceString checks this
            // same flag before refilling the list.
            m_performanceListFilled = true;
            // The voice flags are cleared and rebuilt with one entry per taper position. Enable is
            // set only when the taper has more than one position.
            m_positionsForVoice.Clear();
            // Example: a taper of 3 positions enables the control and yields three false flags,
            // while a taper of 1 disables it and yields one false flag.
            SetEnabled(Taper.Count > 1);
            for (int i = 0; i < Taper.Count; i++) {
                m_positionsForVoice.Add(false);
            }
        }

        /// <summary>
        /// Four warble frequencies: 500, 1000, 1500 and 2000.
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies() {
            // A new array is built on every call, so a caller that changes it does not affect
            // later calls. The values do not depend on the taper or the instrument.
            return new[] {500, 1000, 1500, 2000};
        }
    }
}
