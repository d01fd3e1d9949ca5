namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Collections.Generic;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.Instrument;

    /// <summary>
    /// Defines the Reserve Gain adjustment
    /// </summary>
    public class HIAReserveGainAdjustment : HIAReserveGainForDRVCAdjustment, IFunctionLikeDRUC
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIAReserveGainAdjustment"/> class
        /// </summary>
        public HIAReserveGainAdjustment()
            : base()
        {
            // The default step size is 4 dB at position 2; the 4 dB taper is loaded only once the
            // parent is set.
            this.m_position = 2;
            _stepSize = 4;
            this.ValidStepSizes = new List<int> { 2, 4 };
        }

        /// <summary>
        /// Interface method that allows the DRUC to start functioning as a DRVC
        /// by changing the taper to match the selected step size.
        /// </summary>
        /// <param name="newPosition">The current value of the DRUC</param>
        public void StartFunctioningLikeDRUC(int newPosition)
        {
            // The current step size is read from the VolumeControlStepSize adjustment so the taper
            // matches the volume control setting.
            _stepSize = (int)ParentInstrument.Adjustments["VolumeControlStepSize"].Value;
            // While acting like a DRUC the taper for the step size read above is used.
            LoadTapers();
            this.OnTaperChanged(System.EventArgs.Empty);
            using (var rgSync = new ReserveGainBandSynchronizer(ParentInstrument, 0))
            {
                // The requested position is capped at the position closest to the fitted maximum
                // reserve gain.
                int fitMaxAsPosition = this.Taper.FindNearestPositionForValue(rgSync.MaxReserveGain);
                newPosition = System.Math.Min(newPosition, fitMaxAsPosition);
            }

            // Performance strings belong to the old taper and must be rebuilt before the position
            // is set.
            m_performanceListFilled = false; //set to false to recalculate performance lists.
            CalculateAndSetPerformanceString(newPosition);
            m_ToolTipList = m_performanceStringList;
            this.SetPositionInternally(newPosition);
        }

        /// <summary>
        /// Interface method that allows the DRUC to stop functioning as a DRVC
        /// </summary>
        /// <param name="newPosition">The current value of the DRUC</param>
        public void StopFunctioningLikeDRUC(int newPosition)
        {
            _stepSize = (int)ParentInstrument.Adjustments["VolumeControlStepSize"].Value;
            LoadTapers();
            OnTaperChanged(System.EventArgs.Empty);
            using (var rgSync = new ReserveGainBandSynchronizer(ParentInstrument, 0))
            {
                int fitMaxAsPosition = this.Taper.FindNearestPositionForValue(rgSync.MaxReserveGain);
                newPosition = System.Math.Min(newPosition, fitMaxAsPosition);
            }
            m_performanceListFilled = false; //set to false to recalculate performance lists.
            CalculateAndSetPerformanceString(newPosition);
            this.SetPositionInternally(newPosition);
        }

        /// <summary>
        /// Gets and sets the StepSize for the DRVC Reserve Gain Adjustment
        /// </summary>
        public override int StepSize
        {
            get
            {
                return _stepSize;
            }

            set
            {
                if (ValidStepSizes.Contains(value))
                {
                    // The taper is reloaded when none exists yet, even if the step size is
                    // unchanged.
                    if (this.m_taper == null || value != _stepSize)
                    {
                        _stepSize = value;
                        switch (_stepSize)
                        {
                            case 2:
                                this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.AdjustmentTaperNameFor2dBStepSize);
                                break;                            
                            case 4:
                            default:
                                this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper("HIAReserveGainAdjustment_Step4dB");
                                break;
                        }

                        m_performanceListFilled = false; //set to false to recalculate performance lists.
                        // A position from the old taper may not exist in the new one, so the
                        // performance string is only refreshed when it still indexes in range.
                        if (m_position < m_taper.Count)
                        {
                            CalculateAndSetPerformanceString(m_position);
                        } 
                        this.OnTaperChanged(System.EventArgs.Empty);
                    }
                }
                else
                {
                    // Only step sizes in ValidStepSizes (2 or 4) are accepted.
                    throw new System.ArgumentOutOfRangeException("StepSize");
                }
            }
        }

        /// <summary>
        /// Called when [parent set].
        /// </summary>
        protected override void OnParentSet()
        {
            LoadTapers();
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Loads the tapers based on step size.
        /// </summary>
        private void LoadTapers()
        {
            switch (_stepSize)
            {
                case 2:
                    this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.AdjustmentTaperNameFor2dBStepSize);
                    break;
                case 4:
                default:
                    this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper("HIAReserveGainAdjustment_Step4dB");
                    break;
            }
        }

        /// <summary>
        /// Based on the selected position, the digital volume control range is set
        /// </summary>
        protected override void SetVolumeControlRange()
        {
            // When the fitting acts as a digital rotary VC or an attenuation limit adjustment
            // exists, the base class sets the range and the DigitalVCRange mapping below is
            // skipped.
            if ((m_parentInstrument.FittingMDA as IFittingMdaV2 != null &&
                ((IFittingMdaV2)this.m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC) ||
                this.ParentInstrument.Adjustments["VolumeControlAttenuationLimit"] != null)
            {
                base.SetVolumeControlRange();
                if (this.ParentInstrument.Adjustments["VolumeControlAttenuationLimit"] != null)
                {
                    //Reset the performance list for the attenuation limit to get the new values.
                    ((HIAVolumeControlAttenuationLimitAdjustment)this.ParentInstrument.Adjustments["VolumeControlAttenuationLimit"]).ResetPerformanceStringList();
                }
                return;
            }
            // The DigitalVCRange adjustment is assumed to exist here; a missing one gives a null
            // reference when its position is set.
            HIAAdjustmentBase ra = this.ParentInstrument.Adjustments["DigitalVCRange"] as HIAAdjustmentBase;
            switch (_stepSize)
            {
                case 2:
                    // With 2 dB steps, positions 0 to 2 select range 0 and every higher position
                    // selects range 1.
                    switch (this.m_position)
                    {
                        case 0:
                        case 1:
                        case 2:
                            ra.SetPositionInternally(0);
                            break;
                        case 3:
                        default:
                            ra.SetPositionInternally(1);
                            break;
                    }
                    break;
                case 4:
                default:
                    // With 4 dB steps, positions 0 to 2 select range 2 and every higher position
                    // selects range 3.
                    switch (this.m_position)
                    {
                        case 0:
                        case 1:
                        case 2:
                            ra.SetPositionInternally(2);
                            break;
                        case 3:
                        default:
                            ra.SetPositionInternally(3);
                            break;
                    }
                    break;
            }
        }
    }
}
