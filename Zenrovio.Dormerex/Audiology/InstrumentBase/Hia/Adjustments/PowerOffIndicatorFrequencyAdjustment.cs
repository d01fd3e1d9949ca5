/*
 * Sets up the frequency selector for the power-off indicator. The constructor names the firmware
 * parameters and memory block that the inherited beep-tone frequency logic reads and writes.
 * OnParentSet needs the parent instrument, so it loads the taper there and builds the performance
 * strings. Every taper position is marked as not a voice position, and the adjustment is enabled
 * only when the taper has more than one position. The two readonly fields are looked up once per
 * instance through CommonAdjustmentFunctions and passed on when warble-tone frequencies are
 * requested.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class PowerOffIndicatorFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        private readonly int _tstWarbleToneSpecificationIndex = CommonAdjustmentFunctions.GetToneSpecificationIndexInTST(IndicatorID.PowerOffIndicator, IndicatorPresentationType.Tone);

        /// <summary>
        /// The number of tones available for display.
        /// </summary>
        private readonly int _tstWarbleToneCount = CommonAdjustmentFunctions.GetToneCountInTST(IndicatorID.PowerOffIndicator, IndicatorPresentationType.Tone);

        /// <summary>
        /// Constructor fills in all the data members for this class
        /// </summary>
        public PowerOffIndicatorFrequencyAdjustment()
        {
            m_name = "PowerOffIndicatorFrequency";
            m_asToneParameter = ParamIdentifier.PwrOffIndAsTone;
            m_speechIndexParameter = ParamIdentifier.TonesSpeechIndex;
            m_toneSpecificationIndexFirmwareParameter = ParamIdentifier.TonesIndex;
            m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.PwrOffIndToneLevelAnsi;
            m_speechLevelParameter = (ParamIdentifierAcoustic)ParamIdentifier.TonesSpeechLevelPressure;
            m_frequencyFirmwareParameter = ParamIdentifier.PwrOffIndToneFrequency;
            m_chanIndexFirmwareParameter = ParamIdentifier.TonesChannelIndex;
            m_memoryTypeID = MemoryTypeID.PowerOffInd;

            m_positionsForVoice = new List<bool>();
        }

        /// <summary>
        /// OnParentSet sets the taper and the performance strings for this adjustment.
        /// </summary>
        protected override void OnParentSet()
        {
            // Here we use the PowerOff Indicator Frequency (hardcoded) because we want it's Taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // Only one label, the power-off tone text, is supplied with the taper. The entry for
            // position 0 becomes the initial performance string, and the list is marked filled so
            // code that checks m_performanceListFilled does not rebuild it.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, new[] {
                                              AudiologyTranslator.GetString(AudiologyStringKeys.spb_HIAPowerOffIndicatorFrequencyTone) }, Taper);
            m_performanceString = m_performanceStringList[0];
            m_performanceListFilled = true;

            // Clearing first keeps the list at exactly Taper.Count entries even if OnParentSet
            // runs again. For example, a three-position taper gives three false entries.
            m_positionsForVoice.Clear();
            SetEnabled(Taper.Count > 1);

            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }

        }

        public int[] GetWarbleToneFrequencies()
        {
            return CommonAdjustmentFunctions.GetWarbleToneFrequencies(ParentInstrument, _tstWarbleToneCount, _tstWarbleToneSpecificationIndex);
        }
    }
}
