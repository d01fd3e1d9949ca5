/*
 * Configures the frequency adjustment for the special feature beep tone, used on Cros and BiCros
 * devices. The constructor sets the firmware parameters for frequency, tone-or-speech choice,
 * phrase index and levels. It also disables frequency support from the start. When the parent is
 * attached, OnParentSet loads the taper, builds the display strings with a single translated None
 * text, and enables the control only if there is more than one position. It also marks every taper
 * position as a tone position rather than a voice position.
 */
using System.Collections.Generic;

using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust SpecialFeatureBeepToneFrequency
    /// </summary>
    public class HIASpecialFeatureBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, ICrosBiCrosAdjustment, IIndicatorFrequency
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIASpecialFeatureBeepToneFrequency()
        {
            m_name = "SpecialFeatureBeepToneFrequency";
            m_frequencyFirmwareParameter = ParamIdentifier.SpecialToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SpecialToneLevelMono;
            m_asToneParameter = ParamIdentifier.SpecialToneIsSpeech;
            m_speechIndexParameter = ParamIdentifier.SpecialTonePhraseIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.SpecialTonesSpeechLevelMono;
            m_indicatorLevelAdjustmentName = "SpecialFeatureBeepToneLevel";
            // Starts with frequencies unsupported. HIAShutdownToneFrequency leaves this at the
            // base default and clears it only when voice phrases arrive.
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            m_memoryTypeID = MemoryTypeID.SignalProcessing;

        }

        /// <summary>
        /// Performed after parent is set
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Builds the display strings from the taper plus one translated None text, the same
            // call pattern the standby and telephone frequency adjustments use.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, new[] { AudiologyTranslator.GetString(AudiologyStringKeys.NoneString) }, this.Taper);
            // Entry 0 becomes the initial display string, so the list built above must not be
            // empty.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            // Records that the list is already built; HIASelfLearningEnable checks the same flag
            // before filling its list.
            m_performanceListFilled = true;
            // A taper with one position or none leaves the control disabled, since there is
            // nothing to choose between.
            this.SetEnabled(this.Taper.Count > 1);

            // Clearing first keeps a repeated OnParentSet from growing the list beyond one entry
            // per taper position.
            m_positionsForVoice.Clear();
            for (int i = 0; i < this.Taper.Count; i++)
            {
                // False marks a tone position. HIAShutdownToneFrequency.UpdateTaper appends true
                // entries after these for voice phrases.
                m_positionsForVoice.Add(false);
            }

        }

        /// <summary>
        /// Gets the supported cros bi-cros device types
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                // Same two device types as the special feature enable adjustment.
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.Cros, CrosBiCrosDeviceType.BiCros };
            }
        }

        /// <summary>
        /// Gets a collection of special feature beep tone warble frequency values
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies()
        {
            // warble tone frequencies
            return new int[] { 500, 800, 1000 };
        }
    }
}
