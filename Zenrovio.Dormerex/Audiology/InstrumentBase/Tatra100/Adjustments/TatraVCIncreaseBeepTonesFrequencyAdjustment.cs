using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.ComponentModel.Composition;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Adjusts the Volume Control Increase Beep Tones Frequency.
    /// </summary>
    public class TatraVCIncreaseBeepTonesFrequencyAdjustment : HIAVCIncreaseBeepTonesFrequencyAdjustment
    {

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="TatraVCIncreaseBeepTonesFrequencyAdjustment"/>
        /// </summary>
        public TatraVCIncreaseBeepTonesFrequencyAdjustment()
            : base()
        {
            // The base class reads these four parameter identifiers, so they must be assigned
            // before any sync uses them.
            m_chanIndexFirmwareParameter = ParamIdentifier.VcitFrequency;
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.VcitGenEnable;
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.VcitGenType;
            m_asToneParameter = ParamIdentifier.VcitGenAsTone;
            // The sine generator stays off and the unique tone stays on.
            m_sineGenEnable = 0d;
            m_uniqueEnable = 1d;
        }
        #endregion Constructors

        #region AudiologyInstrumentAdjustmentBase Overrides
        /// <summary>
        /// Fetches the array of performance strings for later use, and sets the value entry table equal to the 
        /// taper's entry table.
        /// </summary>
        protected override void OnParentSet()
        {
            // With no decrement level adjustment, the instrument keeps the base taper and voice
            // cue setup.
            if (ParentInstrument.Adjustments[VolumeControlMaxBeepTonesLevelAdjustment.AdjustmentName + "_Decrement"] == null)
            {
                base.OnParentSet();
                return;
            }


            //Disable voice cue
            m_positionsForVoice = new List<bool>();
            m_adjustmentSupportsFrequencies = false;

            // The "_WarbleOnly" taper and performance strings replace the normal ones, and
            // frequency indicators are switched off.
            m_taper = m_parentInstrument.TaperLookup.GetAdjustmentTaper(m_name + "_WarbleOnly");
            m_performanceStringList = m_parentInstrument.TaperLookup.FillPerformanceStringList(Name + "_WarbleOnly", new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.KlsjpVNJ) }, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);

            m_performanceListFilled = true;

            // Setting the adjustment as "disabled" will prevent it from being drawn in the navigation panel.
            SetEnabled(Taper.Count > 1);

            // Every taper position gets a false entry, so no position offers a voice cue; the list
            // length must equal Taper.Count.
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count;i++ )
            {
                m_positionsForVoice.Add(false);
            }
        }
        #endregion AudiologyInstrumentAdjustmentBase Overrides
    } // End of TatraVCIncreaseBeepTonesFrequencyAdjustment
} // End of Zenrovio.Hia.Audiology.InstrumentBase.Tatra100.Adjustments
