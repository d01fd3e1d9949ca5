/*
 * Represents the volume control step size for digital rotary VC setups. The adjustment holds a
 * fixed position and passes its taper value to the reserve gain and attenuation limit adjustments.
 * Position changes only store the position and refresh the performance text; derived classes
 * extend ChangeThingsThatAffectMyself and ChangeThingsThatAffectOtherAdjustments. Setting the
 * parent loads the DRVC taper and leaves the adjustment disabled.
 */
using System;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAVolumeControlStepSizeForDRVCAdjustment : HIAInstrumentAdjustmentBase
    {
        public HIAVolumeControlStepSizeForDRVCAdjustment()
        {
            m_name = "VolumeControlStepSize";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIAVolumeControlStepSizeAdjustment_ToolTipStringKey);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIAVolumeControlStepSizeAdjustment_UndoStringKey);
        }

        override public AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }


        #region IInstrumentAdjustment Members

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Returns the DRVC taper name when the instrument has a DigitalVolumeControl adjustment or
        /// the fitting functions like a digital rotary VC, and the adjustment's own name otherwise.
        /// The same name also keys the performance string list.
        /// </summary>
        protected virtual string AdjustmentTaperName
        {
            get
            {
                var instr = m_parentInstrument;
                bool drvcVole = (instr.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)instr.FittingMDA).FunctionsLikeDigitalRotaryVC);

                if (instr.Adjustments.ContainsKey("DigitalVolumeControl")||
                    drvcVole)
                {
                    return "VolumeControlStepSize_DRVC";
                }
                else
                {
                    return this.m_name;
                }
            }
        }

        /// <summary>
        /// Always resets to position 0 without reading firmware. It then passes the taper value at
        /// 0 as StepSize to ReserveGain, which must exist as the DRVC reserve gain type, and to
        /// VolumeControlAttenuationLimit when that adjustment is present.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_position = 0;
            CalculateAndSetPerformanceString(m_position);

            var volctrlstepsizeForDRVC = this.ParentInstrument.Adjustments["ReserveGain"] as HIAReserveGainForDRVCAdjustment;
            volctrlstepsizeForDRVC.StepSize = Convert.ToInt32(this.Taper[m_position]);


            HIAVolumeControlAttenuationLimitAdjustment volumecontrolLimit =
                    this.ParentInstrument.Adjustments["VolumeControlAttenuationLimit"] as HIAVolumeControlAttenuationLimitAdjustment;

            if (volumecontrolLimit != null)
            {
                volumecontrolLimit.StepSize = Convert.ToInt32(this.Taper[m_position]);
            }
            
        }

        /// <summary>
        /// Loads the DRVC taper whatever AdjustmentTaperName returns, while the performance list is
        /// keyed by AdjustmentTaperName. m_enabled is assigned directly rather than through
        /// SetEnabled.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("VolumeControlStepSize_DRVC");
            CalculateAndSetPerformanceString(m_position);
            m_enabled = false;
        }
        #endregion

        /// <summary>
        /// The list is built once and cached. Code that swaps the taper must clear
        /// m_performanceListFilled first, as the DRUC switch methods in the derived class do.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(AdjustmentTaperName, this.Taper);
                m_performanceListFilled = true;
            }

            this.SetPerformanceString(m_performanceStringList[position]);
        }

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_position = e.NewPosition;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        } 
    }
}
