/*
 * Configures the reminder indicator's tone frequency adjustment. The constructor fixes the taper
 * key, the tone, speech and level parameters, and the name of the paired level adjustment.
 * OnParentSet runs once the parent instrument is known; it loads the taper and performance strings
 * and decides whether the adjustment can be used.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TopazTwoReminderBeepToneFrequency : HIAReminderBeepToneFrequency
    {
        #region Constructors
        public TopazTwoReminderBeepToneFrequency()
        {
            m_name = "ReminderBeepToneFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IndicatorToneFreqBase);
            m_frequencyFirmwareParameter = ParamIdentifier.ReminderIndicatorTone1GenIndex;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.ReminderIndicatorTone1Level;
            m_asToneParameter = ParamIdentifier.ReminderIndicatorToneIndex;
            m_speechIndexParameter = ParamIdentifier.ReminderIndicatorSpeechIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.ReminderIndicatorSpeechLevel;
            m_indicatorLevelAdjustmentName = "ReminderBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            // Created empty here and sized per taper position in OnParentSet, so the list has its
            // final length only after the parent is set.
            m_positionsForVoice = new List<bool>();
        }
        #endregion

        #region Event Overriding
        protected override void OnParentSet()
        {
            m_taper = ( (HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // A single warble-tone label is passed for the taper, and the first resulting string
            // becomes the current text; an empty result would fail at GetValue(0).
            m_performanceStringList = ( (HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name,
                new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABeepTonesFrequencyAdjustmentBase_WarbleTone) }, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // Enabled only with more than one taper position.
            SetEnabled(Taper.Count > 1);
            
            // Cleared first so a repeated attach does not grow the list: a 4-position taper always
            // ends with 4 false entries.
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }
        #endregion
    }
}
