/*
 * Defines the frequency adjustment for the DTMF unlock beep tone, naming its frequency, tone,
 * speech index and acoustic level parameters and its companion level adjustment. Once a parent is
 * attached, it loads its taper and builds a performance string list. It enables itself only when
 * there is more than one position, and it marks every position as not a voice position.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADTMFUnlockBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        public HIADTMFUnlockBeepToneFrequency()
        {
            m_name = "DTMFUnlockBeepToneFrequency";

            m_frequencyFirmwareParameter = ParamIdentifier.eParamID_1497;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.AcousticIndicatorTonesLevel_LOW;
            m_asToneParameter = ParamIdentifier.eParamID_1491;
            m_speechIndexParameter = ParamIdentifier.eParamID_1498;
            m_speechLevelParameter = ParamIdentifierAcoustic.AcousticSpokenLevel_LOW;

            m_indicatorLevelAdjustmentName = "DTMFUnlockBeepToneLevel";

            // Frequencies are marked unsupported and the voice list starts empty until OnParentSet
            // fills it.
            this.m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            this.m_memoryTypeID = MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal;
        }

        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            // The performance list is built from one translated string and the taper, and its
            // first entry becomes the performance string immediately.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name,
                new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295894) },
                Taper);
            this.m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // A taper with one or zero positions leaves the adjustment disabled.
            this.SetEnabled(this.m_taper.Count > 1);

            // Clearing first keeps exactly one false entry per taper position if OnParentSet runs
            // again.
            this.m_positionsForVoice.Clear();
            for (int i = 0; i < this.m_taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        /// <summary>
        /// Returns a new array of three fixed frequencies, 500, 800 and 1000, on each call.
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies()
        {
            return new int[] { 500, 800, 1000 };
        }
    }
}
