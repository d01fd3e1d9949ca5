using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This is the same as HIAReserveGainForRotaryVCAdjustment, except that taper step may vary between a single step of 2dB or 4dB.
    /// </summary>
    public class HIAReserveGainForDRVCAdjustment : HIAInstrumentAdjustmentBase, IReserveGain, ISetEnablePropertyExternally
    {
        public HIAReserveGainForDRVCAdjustment()
        {
            m_name = "ReserveGain";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuRegularVolumeControlRange);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.IntLabelRegularVolumeControlRange);
            m_position = 4;
            m_reverseUndoSuffix = true;
        }

        #region IReserveGain Members

        /// <summary>
        /// A throwaway synchronizer is created with the flag false, which the setters never pass,
        /// only to read the limit. It is disposed straight after.
        /// </summary>
        public int MaxAvailableReserveGainWithoutAffectingResponseCurveShape
        {
            get
            {
                using (ReserveGainBandSynchronizer rgbs = new ReserveGainBandSynchronizer(this.ParentInstrument, 0, false))
                {
                    return rgbs.MaxAvailableReserveGainWithoutAffectingResponseCurveShape;
                }
            }
        }


        /// <summary>
        /// This returns true and lists every enabled memory whose coupled reserve gain is below
        /// desiredReserve. Disabled memories are never reported, even when they fall short.
        /// </summary>
        public bool WillDesiredReserveAffectResponseCurveShape(double desiredReserve, out System.Collections.Generic.IEnumerable<IMemory> affectedMemories)
        {
            bool retVal = false;
            System.Collections.Generic.List<IMemory> resultList = new System.Collections.Generic.List<IMemory>();
            using (var rgbs = new ReserveGainBandSynchronizer(this.ParentInstrument, 0, false))
            {
                foreach (var coupledMemory in rgbs.ReserveGainPerMemory)
                {
                    if (desiredReserve > coupledMemory.Value)
                    {
                        var memory = ParentInstrument.GetMemory(coupledMemory.Key);
                        if (memory.Enabled)
                        {
                            retVal = true;
                            resultList.Add(memory);
                        }
                    }
                }
            }
            affectedMemories = resultList;
            return retVal;
        }



        #endregion

        private bool _iterateOnRGReduction;


        public override AdjustmentType AdjustmentType
        {
            get { return(AdjustmentType.Classic); }
        }


        protected int _stepSize = 2;
        protected System.Collections.Generic.List<int> ValidStepSizes = new System.Collections.Generic.List<int>(new int[] { 2 });

        /// <summary>
        /// Only values in ValidStepSizes are accepted, and that list holds only 2 here, so 4 needs
        /// a subclass. A change, or the first set while no taper exists, reloads the taper and
        /// forces the performance strings to be rebuilt on next use.
        /// </summary>
        public virtual int StepSize
        {
            get { return _stepSize; }
            set
            {
                if (!ValidStepSizes.Contains(value))
                {
                    throw new System.ArgumentOutOfRangeException("value", "StepSize");
                }
                if (m_taper == null || value != _stepSize)
                {
                    _stepSize = value;
                    // The taper is loaded under the 2 dB-step name whatever the step size, while
                    // FillPerformanceString switches the string table by step size.
                    m_taper = this.Instrument.TaperLookup.GetAdjustmentTaper(AdjustmentTaperNameFor2dBStepSize);
                    m_performanceListFilled = false;

                    CalculateAndSetPerformanceString(m_position);

                    OnTaperChanged(System.EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Each pass through the loop asks the synchronizer to apply the taper value at the
        /// requested position. If the synchronizer raises its flatten-response-curve event, the
        /// position drops by one and the loop tries again, so the stored position never exceeds a
        /// reserve that leaves the response shape unchanged. Binaural sync is suppressed for the
        /// whole sequence and always restored in the finally block.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            try
            {
                this.ParentInstrument.SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished = true;

                using (ReserveGainBandSynchronizer reserveGainBandSynchronizer = new ReserveGainBandSynchronizer(this.ParentInstrument, 0))
                {
                    // when opt-out, disable volume control by setting RG to 0
                    if (!Enabled && ParentInstrument.HasOptOutReserveGain())
                        e.NewPosition = 0;

                    if (this.Instrument.AllowReserveGainForVolumeControlChangeHandling())
                    {
                        try
                        {
                            reserveGainBandSynchronizer.FlattenResponseCurveEvent += InternalReserveGainBandSynchronizer_FlattenResponseCurveEvent;
                            // The flag is cleared before every attempt, because only the event
                            // handler may set it. The loop ends on the first attempt that raises
                            // no flatten event.
                            do
                            {
                                // we iterate when the 'flatten response curve event' tells us to - once per iteration we reduge the reserve gain by one step
                                _iterateOnRGReduction = false;
                                reserveGainBandSynchronizer.SetReserveGain((int)(Taper[e.NewPosition]));
                                if (_iterateOnRGReduction)
                                    e.NewPosition--;
                            } while (_iterateOnRGReduction);
                        }
                        finally
                        {
                            // The handler is detached even when SetReserveGain throws, so a later
                            // synchronizer never calls back into a stale iteration.
                            reserveGainBandSynchronizer.FlattenResponseCurveEvent -= InternalReserveGainBandSynchronizer_FlattenResponseCurveEvent;
                        }
                    }

                    // In opt-out mode with the control disabled, position 0 is requested before the
                    // loop, so the applied reserve gain matches the stored position.
                    m_position = e.NewPosition;

                    CalculateAndSetPerformanceString(e.NewPosition);

                    // UpdateEnabledState can run after m_position is assigned, because it reads
                    // only the user-control manager and the instrument features.
                    UpdateEnabledState();

                    // the VC range needs to be updated *after* the Volume Control Taper is updated
                    SetVolumeControlRange();

                    ParentInstrument.ConfigureForIndicatorPlaybackIfNecessary();

                    NotifyReserveGainChanged();
                }
            }
            finally
            {
                this.ParentInstrument.SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished = false;
            }
        }

        /// <summary>
        /// This re-applies the current position through the external path, with old, new and
        /// requested all equal. The reserve gain, the VC range and the indicators are all
        /// recomputed without the position moving.
        /// </summary>
        public void ForceRefresh()
        {
            int currentPosition = Position;
            var e = new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, currentPosition, currentPosition);
            OnSetPositionExternally(e);
        }

        /// <summary>
        /// Unlike the internal path, this path rejects rather than steps down. If SetReserveGain
        /// reports failure, the position reverts to OldPosition and none of the dependent updates
        /// run. Opt-out forces position 0 before anything is applied.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // when opt-out, disable volume control by setting RG to 0
            if (ParentInstrument.HasOptOutReserveGain())
                e.NewPosition = 0;

            using (ReserveGainBandSynchronizer reserveGainBandSynchronizer = new ReserveGainBandSynchronizer(this.ParentInstrument, 0))
            {
                if (reserveGainBandSynchronizer.SetReserveGain((int)Taper[e.NewPosition]))
                {
                    m_position = e.NewPosition;
                    CalculateAndSetPerformanceString(e.NewPosition);
                    UpdateEnabledState();

                    // the VC range needs to be updated *after* the Volume Control Taper is updated
                    SetVolumeControlRange();

                    ParentInstrument.ConfigureForIndicatorPlaybackIfNecessary();

                    NotifyReserveGainChanged();

                    // style may rely on correct effective VC range for performance string custom tags (e.g. VCDELTA etc) - this is in place of dependencies on ordered indicator styles
                    HIAVolumeControlIndicatorStyle drvcStyle = ParentInstrument.Adjustments["VolumeControlIndicatorStyle"] as HIAVolumeControlIndicatorStyle;
                    if (drvcStyle != null)
                    {
                        drvcStyle.UpdateIndicatorsForVCRangeChange();
                    }
                }
                else
                {
                    e.NewPosition = e.OldPosition;
                }
            }
        }

        private void NotifyReserveGainChanged()
        {
            ParentInstrument.Model.ForceMusicTargetRecalculationForReserveGainChange();
        }

        /// <summary>
        /// Example: with taper values 0,2,4,6 and an instrument reserve of 5, the nearest position
        /// could be 3 (value 6). Because 6 &gt; 5 it is lowered to 2, so the adjustment never
        /// claims more reserve than the instrument holds.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            int syncedPosition = Taper.FindNearestPositionForValue(ParentInstrument.InstrumentReserveGain);
            // is the nearest position higher than the parameter value? if so, use the next available position down from it instead
            if (Taper[syncedPosition] > ParentInstrument.InstrumentReserveGain)
                syncedPosition--;

            // PRA aid opens in test mode
            if (IdentityMdaV1.AidState == AidStateEnum.Test ||
                FittingMdaV1.AidInTestMode)
            {
                // In test mode only the position field changes. Performance strings, enabled state
                // and the VC range are left as they were.
                m_position = syncedPosition;    // just set position directly, don't need to change pickers or volume control ranges.
                return;
            }

            // when opt-out, disable volume control by setting RG to 0
            if (ParentInstrument.HasOptOutReserveGain())
                syncedPosition = 0;

            SetPositionInternally(syncedPosition);
        }

        protected override void OnParentSet()
        {
            m_taper = this.Instrument.TaperLookup.GetAdjustmentTaper(AdjustmentTaperNameFor2dBStepSize);
            CalculateAndSetPerformanceString(m_position);
            UpdateEnabledState();
        }

        protected void UpdateEnabledState()
        {
            IUserControlManager ucm = ParentInstrument.UserControlManager;
            bool shouldBeEnabled = ucm.IsAnyVolumeControlIntentEnabled && !ucm.IsAnalogRotaryVolumeControlEnabled;
            Enable(shouldBeEnabled);
        }

        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                FillPerformanceString();
            }
            // The position indexes the string list directly, so it must lie within the taper's
            // position count.
            SetPerformanceString(m_performanceStringList[position]);
        }
        private void FillPerformanceString()
        {
            // Any step size other than 2 falls through to the 4 dB string table.
            switch(_stepSize)
            {
                case 2:
                    m_performanceStringList = this.Instrument.TaperLookup.FillPerformanceStringList(AdjustmentTaperNameFor2dBStepSize, Taper);
                    break;
                case 4:
                default:
                    m_performanceStringList = this.Instrument.TaperLookup.FillPerformanceStringList("HIAReserveGainAdjustment_Step4dB", Taper);
                    break;
            }
            m_performanceListFilled = true;
        }


        protected virtual string AdjustmentTaperNameFor2dBStepSize
        {
            get
            {
                bool isDrvcEnhanced = FittingMdaV2_OrNull?.FunctionsLikeDigitalRotaryVC ?? false;
                return ParentInstrument.Adjustments.ContainsKey("DigitalVolumeControl") || isDrvcEnhanced
                    ? "HIAReserveGainAdjustment_DRVC"
                    : "HIAReserveGainAdjustment_Step2dB";
            }
        }


        /// <summary>
        /// Maps this adjustment's position onto DigitalVCRange: positions 0–2 give 0, 3 gives 1,
        /// and 4 or above give 2. It reads m_position, so callers must store the new position
        /// first.
        /// </summary>
        protected virtual void SetVolumeControlRange()
        {
            HIAAdjustmentBase volumeControlRange = ParentInstrument.Adjustments["DigitalVCRange"] as HIAAdjustmentBase;
            if (volumeControlRange != null)
            {
                switch (m_position)
                {
                    case 0:
                    case 1:
                    case 2:
                        volumeControlRange.SetPositionInternally(0);
                        break;
                    case 3:
                        volumeControlRange.SetPositionInternally(1);
                        break;
                    case 4:
                        volumeControlRange.SetPositionInternally(2);
                        break;
                    default:
                        volumeControlRange.SetPositionInternally(2);
                        break;
                }
            }
        }

        /// <summary>
        /// Cancel stops the synchronizer from flattening the curve itself. The set-position loop
        /// then lowers the position by one step instead.
        /// </summary>
        private void InternalReserveGainBandSynchronizer_FlattenResponseCurveEvent(object sender, FlattenResponseCurveEventArgs e)
        {
            // NOTE: we must use 'Cancel' here and we iterate in the adjustments set position logic
            e.Cancel = true;
            _iterateOnRGReduction = true;
        }

        public override string[] PerformanceStringList
        {
            get
            {
                if (!m_performanceListFilled)
                {
                    FillPerformanceString();
                }
                return m_performanceStringList;
            }
        }

        /// <summary>
        /// A request to disable is overridden to enabled when the instrument has either rotary
        /// volume control feature.
        /// </summary>
        public void Enable(bool enable)
        {    
            if (!enable)
            {
                // EVO is 'no 0dBFS' 
                if (ParentInstrument.Has(AudiologyFeature.AnalogRotaryVolumeControl) ||
                    ParentInstrument.Has(AudiologyFeature.RotaryVolumeControl))
                {
                    enable = true;
                }
            }
            SetEnabled(enable);
        }

        private HIAInstrument Instrument
        {
            get { return (HIAInstrument)ParentInstrument; }
        }
        
        private IFittingMdaV1 FittingMdaV1
        {
            get { return (IFittingMdaV1)ParentInstrument.FittingMDA; }
        }

        private IFittingMdaV2 FittingMdaV2_OrNull
        {
            get { return ParentInstrument.FittingMDA as IFittingMdaV2; }
        }

        /// <summary>
        /// Added to avoid WPF performance issues.  
        /// IAudiologyInstrument.IdentityMDA always looks up a cached Mda, but goes through lots of
        /// convoluted business rules to do so.  This optimizes current code path for performance. 
        /// Do not remove w/o running Coyote performance tests on WPF only (not EM).
        /// </summary>
        private IAudiologyIdentityMdaV1 IdentityMdaV1
        {
            get { return (IAudiologyIdentityMdaV1)ParentInstrument.IdentityMDA; }
        }
    }
}
