/*
 * Sets up the fail alert tone frequency adjustment with its tone-frequency, level and speech
 * parameters and its linked level and alert adjustments. Frequency selection and speech are both
 * reported as unavailable. When the parent is set, it loads the taper and fills a one-label
 * performance string list. It enables the adjustment only when the taper has more than one
 * position, and marks every position as non-voice.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIAGenericFailBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase , IIndicatorFrequency {
        public HIAGenericFailBeepToneFrequency() {
            m_name = "GenericFailBeepToneFrequency";
            m_ToolTipTextBase = "zzzGenericFailBeepToneFrequency";
            m_frequencyFirmwareParameter = ParamIdentifier.Hia_PRM_FAIL_UI_ALERT_TONE_FREQ;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.Hia_ACU_FAIL_UI_ALERT_TONE_LEVEL;
            m_asToneParameter = ParamIdentifier.Hia_PRM_FAIL_UI_ALERT_AS_TONE;
            m_speechIndexParameter = ParamIdentifier.Hia_PRM_FAIL_UI_ALERT_VOICE_INDEX;
            m_speechLevelParameter = ParamIdentifierAcoustic.Hia_ACU_FAIL_UI_ALERT_VOICE_LEVEL;
            m_indicatorLevelAdjustmentName = "GenericFailBeepToneLevel";
            m_indicatorAlertAdjustmentName = "GenericFailBeepToneAlert";
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
        }

        protected override void OnParentSet() {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // The single label passed is the low battery alert text. Element 0 becomes the current
            // performance string, and the filled flag stops the list from being rebuilt later.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.
                FillPerformanceStringList(Name, new[] {AudiologyTranslator.GetString(AudiologyStringKeys.HIA_PERFORMANCE_LOW_BATTERY_ALERT)}, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // A taper with one position leaves nothing to choose, so the adjustment is disabled.
            SetEnabled(Taper.Count > 1);
            // The list is cleared first so that setting the parent again keeps one entry per taper
            // position instead of appending more.
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++) {
                m_positionsForVoice.Add(false);
            }
        }

		public bool IsSpeechAvailable {
			get { return false; }
		}

        /// <summary>
        /// Returns a fixed pair of frequencies that does not depend on the taper.
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies() {
            return new[] {500, 1000};
        }
    }
}
