using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// The tone the volume control beep tones are played with.
    /// </summary>
    public class HIAVolumeControlBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        /// <summary>
        /// The names must match those of the volume control enabled and level adjustments; the
        /// level parameter is shared with the level adjustment.
        /// </summary>
        public HIAVolumeControlBeepTonesFrequencyAdjustment()
            : base()
        {
            m_name = "VolumeControlBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVolumeControlBeepTonesFrequencyAdjustment_ToolTip);
            m_chanIndexFirmwareParameter = ParamIdentifier.VolumeControlBeepTonesIndex;
            m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)ParamIdentifier.VolumeControlBeepTonesLevel;
            m_indicatorLevelAdjustmentName = "VolumeControlBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
        }

        /// <summary>
        /// Loads the taper and its performance strings; no position offers a voice cue.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(
                Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABeepTonesFrequencyAdjustmentBase_WarbleTone) }, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // With a single position there is nothing to choose.
            SetEnabled(Taper.Count > 1);

            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        /// <summary>
        /// Coarse and fine starting frequencies of the warble search.
        /// </summary>
        public virtual int[] GetWarbleToneFrequencies()
        {
            return new int[] { 1500, 2000 };
        }
    }
}
