using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// HIA Memory Adjustment representing Telecoil Mic Attenuation.
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAMemoryAdjustmentBase" />
    public class HIATelecoilMicAttenuationAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIATelecoilMicAttenuationAdjustment"/> class.
        /// </summary>
        public HIATelecoilMicAttenuationAdjustment()
        {
            // The name is used as the taper key in OnParentSet and as the performance list key.
            m_name = "TelecoilMicAttenuation";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TelecoilMicAttenuationTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TelecoilMicAttenuationUndoString);
        }

        #region Protected Routines

        /// <summary>
        /// This protected function is automatically called when a new parent instrument sets a memory in its collection,
        /// just after the parent instrument is set.
        /// This function must be included in the inherited version.
        /// </summary>
        protected override void OnParentSet()
        {
            // Taper lookup needs the parent instrument, so it cannot be done in the constructor.
            m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        #region OnSetPosition Routines
        
        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionInternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionInternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionExternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionExternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        
        /// <summary>
        /// This protected function is automatically called when the sync function is called.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var iaInstrument = (HIAInstrument) m_parentInstrument;
            var adjustmentValue = Value;
            var adjustmentPosition = Position;

            // MicTATT is a per-memory parameter, so it is read from the firmware memory that
            // matches this adjustment's memory.
            var memType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            var parameterValue = iaInstrument.GetParamValue(memType, Engineering.Firmware.ParamIdentifier.MicTATT);
            // The raw parameter is snapped to the nearest taper position, so a value between two
            // entries still maps to a valid position.
            var parameterPosition = Taper.FindNearestPositionForValue(parameterValue);

            if(adjustmentPosition == parameterPosition)
            {
                if (trusted == false)
                {
                    if (adjustmentValue != parameterValue)
                    {
                        OnSetPositionInternally(
                            new Instrument.AdjustmentPositionChangeAttemptedEventArgs(adjustmentPosition,
                                parameterPosition, parameterPosition));
                    }
                }
            }
            else
            {
                // A trusted sync adopts the device value without writing it back.
                if(trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(parameterPosition);
                }
                else
                {
                    SetPositionInternally(parameterPosition);
                }
            }
            
            // The label is refreshed on every sync path, including when nothing changed.
            CalculateAndSetPerformanceString(parameterPosition);
        }
        #endregion

        #endregion

        /// <summary>
        /// Gets the type of the adjustment.
        /// </summary>
        /// <value>
        /// The type of the adjustment.
        /// </value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Gesture; }
        }

        #region Private Routines

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect myself.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var iaInstrument = (HIAInstrument) ParentMemory.ParentInstrument;
            var memType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            // Writes the taper value for the new position into this memory's MicTATT parameter.
            iaInstrument.SetParamValue(memType, Engineering.Firmware.ParamIdentifier.MicTATT, Taper[e.NewPosition]);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect other adjustments.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var enableMt = ParentMemory.Adjustments["EnableMT"] as HIAEnableMTAdjustment;
            var featureback = ParentMemory.Adjustments["FeedbackCancellation"] as HIAFeedbackCancellationAdjustment;

            if(enableMt != null)
            {
                // Position 4 switches EnableMT off (0); every other position switches it on (1).
                int val = e.NewPosition == 4 ? 0 : 1;
                enableMt.SetPositionInternally(val);
            }

            if(featureback != null)
            {
                // Any position other than 4 re-enables feedback cancellation.
                if (e.NewPosition != 4)
                {
                    // Only a move away from 4 restores feedback settings. They are copied from the
                    // star normal memory, not from this memory's earlier values.
                    if(e.OldPosition == 4)
                    {
                        //--- coming back from MT and need to reset the feedback switch
                        int starMemIndex = m_parentInstrument.FindStarNormalMemoryIndex();
                        var memory = m_parentInstrument.GetMemory(starMemIndex);
                        var newfeedbackswitch = memory.Adjustments["FeedbackCancellation"].Position;

                        featureback.SetPositionInternally(newfeedbackswitch);

                        // The sensitivity adjustment is optional and is only restored when this
                        // memory has one.
                        if (ParentMemory.Adjustments["FeedbackCancellationSensitivity"] != null)
                        {
                            var fsens = (HIAFBCSensitivityAdjustment) ParentMemory.Adjustments[
                                "FeedbackCancellationSensitivity"];
                            fsens.SetPositionInternally(memory.Adjustments["FeedbackCancellationSensitivity"].Position);
                            // Enabled states are refreshed after the position is copied, so the
                            // sensitivity taper matches the restored feedback switch.
                            fsens.RefreshTaperEnabledStates();
                        }
                    }

                    featureback.SetEnabledInternal(true);
                }
                else
                {
                    var telecoilenabled = ParentMemory.Adjustments["TelecoilEnabled"];
                    var autocoilenabled = ParentMemory.Adjustments["AutocoilEnabled"];

                    //--- if in MT and Telcoil or AutoCoil is on then deactivate feedback and turn it off
                    if(e.NewPosition == 4)
                    {
                        // && binds tighter than ||, so the test reads (telecoil on) or (autocoil
                        // on). A missing adjustment counts as off.
                        if(telecoilenabled != null && telecoilenabled.Position == 1 ||
                           autocoilenabled != null && autocoilenabled.Position == 1)
                        {
                            // Position 0 is set before disabling, so feedback is off and also
                            // locked.
                            featureback.SetPositionInternally(0);
                            featureback.SetEnabledInternal(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This protected function calculates the performance string based on the taper and then calls the base class
        /// function SetPerformanceString to actually set the performance string property.
        /// </summary>
        /// <param name="position">The new position that was requested.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if(m_performanceListFilled == false)
            {
                m_performanceStringList = ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(
                    Name, Taper);
                m_performanceListFilled = true;
            }
            
            // The position must index the lazily built performance list.
            SetPerformanceString(m_performanceStringList[position]);
        }
        #endregion
    }

}
