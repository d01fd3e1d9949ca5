/*
 * Configures the frequency adjustment for telephone beep tones and lists its warble frequencies.
 * The constructor names the firmware parameters for frequency, tone-or-speech choice, phrase index
 * and levels, and disables frequency support. OnParentSet loads the taper, builds display strings
 * with a translated None text and takes entry 0 as the starting text. It enables the control only
 * for more than one position and marks every position as a tone position.
 */
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust TelephoneBeepTonesFrequency
    /// </summary>
    public class HIATelephoneBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIATelephoneBeepTonesFrequencyAdjustment()
        {
            m_name = "TelephoneBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneBeepTonesFrequencyToolTip);
            m_frequencyFirmwareParameter = ParamIdentifier.TelephoneToneFrequency;
            // These level parameters match the ones HIATelephoneBeepTonesLevelAdjustment uses, so
            // both adjustments address the same firmware values.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.TelephoneToneLevelMono;
            m_asToneParameter = ParamIdentifier.TelephoneToneIsSpeech;
            m_speechIndexParameter = ParamIdentifier.TelephoneTonePhraseIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.TelephoneToneSpeechLevelMono;
            m_indicatorLevelAdjustmentName = "TelephoneBeepTonesLevel";
            // Starts with frequencies unsupported; HIAShutdownToneFrequency is the only frequency
            // adjustment here that leaves the base default.
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, new[] { AudiologyTranslator.GetString(AudiologyStringKeys.NoneString) }, this.Taper);
            // Entry 0 of the built list becomes the starting display string, so the list must not
            // be empty.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // One position or none means nothing to choose, so the control stays disabled.
            this.SetEnabled(this.Taper.Count > 1);

            // Cleared before refilling so that repeated calls leave exactly one false entry per
            // taper position.
            m_positionsForVoice.Clear();
            for (int i = 0; i < this.Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        /// <summary>
        /// Gets a collection of indicator frequency warble tone frequencies
        /// </summary>
        public int[] GetWarbleToneFrequencies()
        {
            // Four fixed values in a new array on each call. Unlike the standby and special
            // feature versions, this method is not virtual, so subclasses cannot override it.
            return new int[] { 500, 1000, 1500, 2000 };
        }
    }
}
