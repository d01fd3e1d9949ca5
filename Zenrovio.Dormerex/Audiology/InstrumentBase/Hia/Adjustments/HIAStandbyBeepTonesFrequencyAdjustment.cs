/*
 * Configures the frequency adjustment for the standby beep tone and lists its warble frequencies.
 * The constructor names the firmware parameters for frequency, tone-or-speech choice, phrase index
 * and levels. It also disables frequency support and fixes the memory type. OnParentSet loads the
 * taper, builds display strings with a translated None text, and enables the control only for more
 * than one position. It then marks each position as a tone position.
 */
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust StandbyBeepTonesFrequency
    /// </summary>
    public class HIAStandbyBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAStandbyBeepTonesFrequencyAdjustment()
        {
            m_name = "StandbyBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.StandbyBeepTonesFrequencyToolTip);
            m_frequencyFirmwareParameter = ParamIdentifier.StandbyToneFrequency;
            // Uses StandbyToneLevel and StandbyToneSpeechLevel without a Mono suffix, the same
            // parameters HIAStandbyBeepTonesLevelAdjustment writes.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.StandbyToneLevel;
            m_asToneParameter = ParamIdentifier.StandbyToneIsSpeech;
            m_speechIndexParameter = ParamIdentifier.StandbyTonePhraseIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.StandbyToneSpeechLevel;
            m_indicatorLevelAdjustmentName = "StandbyBeepTonesLevel";
            // Starts with frequencies unsupported, as the special feature and telephone frequency
            // adjustments do.
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            m_memoryTypeID = MemoryTypeID.SignalProcessing;
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, new[] { AudiologyTranslator.GetString(AudiologyStringKeys.NoneString) }, this.Taper);
            // Reads entry 0 as the starting display string, which needs the list built above to be
            // non-empty.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // With a single taper position or none there is nothing to select, so the control is
            // disabled.
            this.SetEnabled(this.Taper.Count > 1); 
            
            // The list is rebuilt from scratch on each call so that it holds exactly one entry per
            // taper position.
            m_positionsForVoice.Clear();
            for(int i = 0; i < this.Taper.Count; i++)
            {
                 // False for every position means none of the initial taper entries is a voice
                 // phrase.
                 m_positionsForVoice.Add(false);
            }
        }

        /// <summary>
        /// Gets a collection of indicator frequency warble tone frequencies
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies()
        {
            // warble tone frequencies
            return new int[] { 1000, 2000 };
        }
    }
}
