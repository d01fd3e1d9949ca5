using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.BestFit;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Adjusts the Volume Control Min Beep Tones Frequency.
    /// </summary>
    public class TatraVCMinBeepTonesFrequencyAdjustment : HIAVCMinBeepTonesFrequencyAdjustment
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="TatraVCMinBeepTonesFrequencyAdjustment"/>
        /// </summary>
        public TatraVCMinBeepTonesFrequencyAdjustment()
            : base()
        {
            // The base class reads these four parameter identifiers; the sine generator value may
            // be raised later in OnParentSet.
            m_chanIndexFirmwareParameter = ParamIdentifier.VclcFrequency;
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.VclcGenEnable;
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.VclcGenType;
            m_asToneParameter = ParamIdentifier.VclcGenAsTone;
            // This starts at 0 and is changed only by the feature check at the end of OnParentSet.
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
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            // With no decrement level adjustment, the instrument keeps the base setup; either way,
            // the feature check below still runs.
            if (ParentInstrument.Adjustments[VolumeControlMaxBeepTonesLevelAdjustment.AdjustmentName + "_Decrement"] == null)
            {
                base.OnParentSet();
            }
            else
            {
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

                // Every taper position gets a false entry, so no position offers a voice cue.
                m_positionsForVoice.Clear();
                for (int i = 0; i < Taper.Count; i++)
                {
                    m_positionsForVoice.Add(false);
                }
            }
            // When this feature is supported, the sine generator enable value becomes 1 in both
            // branches.
            if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ProgramaticSineUniqueToneFlag))
            {
                m_sineGenEnable = 1d;
            }
        }
        #endregion AudiologyInstrumentAdjustmentBase Overrides
    } // End of TatraVCMinBeepTonesFrequencyAdjustment
} // End of Zenrovio.Hia.Audiology.InstrumentBase.Tatra100.Adjustments
