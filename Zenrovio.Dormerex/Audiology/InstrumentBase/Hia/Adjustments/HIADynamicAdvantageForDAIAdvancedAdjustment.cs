namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// HIADynamicAdvantageForDAIAdvancedAdjustment
    /// </summary>
    public class HIADynamicAdvantageForDAIAdvancedAdjustment : HIAMemoryAdjustmentBase
    {
        public HIADynamicAdvantageForDAIAdvancedAdjustment()
        {
            m_name = "DynamicAdvantage";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.DynamicAdvantageToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.DynamicAdvantageUndoText);
        }

        /// <summary>
        /// Get the taper and recalculate positions
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Handle the internal taper change SetPositionInternal, 
        /// This allows the institution of known rules in the engineering space
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Changing this position triggers the alteration of other
        /// performance affecting adjustments via the code below.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// Set the position on the adjustment to match the
        /// Hearing instrument value. This is how the Hearing instrument
        /// updates the UI to influence the adjustment to show
        /// the status of the object
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument firmwareParameters = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID currentFirmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

            // firmware
            double currentVal = Value;
            // The mode is read through GetDAIModeParamValue and compared with the adjustment value
            // below.
            double firmwareVal = firmwareParameters.GetDAIModeParamValue(currentFirmwareMemory, ParamIdentifier.TRAMPMODE);
            int currentPosition = Position;
            int position = 0;

            // Only Unfixed5 and Unfixed7 map to position 1; every other mode, including unknown
            // values, maps to 0.
            switch ((DynamicAdvantageMode)firmwareVal)
            {
                case DynamicAdvantageMode.Unfixed5:
                case DynamicAdvantageMode.Unfixed7:
                    position = 1;
                    break;
                default:
                    position = 0;
                    break;
            }

            // Enabled state is rechecked on every sync because the memory environment may have
            // changed.
            SetMyEnabledState();

            if (currentPosition == position)
            {
                // Same position but a different value on an untrusted sync reapplies the position.
                if (!trusted && currentVal != firmwareVal)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, position, position));
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(position);
                    CalculateAndSetPerformanceString(position);
                }
                else
                {
                    SetPositionInternally(position);
                }
            }
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        /// <summary>
        /// Sets the state of the enabled property.
        /// </summary>
        private void SetMyEnabledState()
        {
            // Telephone and streamed audio memories disable this adjustment; nothing here
            // re-enables it in other environments.
            MemoryEnvironment memoryEnvironment = ((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);
            if (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(memoryEnvironment) ||
               memoryEnvironment == MemoryEnvironment.StreamAudio)
            {
                SetEnabled(false);
            }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Only the position is stored; the parameter changes come from the direct audio input
            // adjustment recalculating below.
            Position = e.NewPosition;
            SetMyEnabledState();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments()
        {
            HIADirectAudioInputAdvanced directAudioInputAdvancedAdjustment =
                (HIADirectAudioInputAdvanced)this.ParentMemory.Adjustments["DirectAudioInputAdvanced"];
            // The direct audio input adjustment is assumed present; a missing one throws here.
            directAudioInputAdvancedAdjustment.RecalculatePosition();
        }
        
        protected void CalculateAndSetPerformanceString(int position)
        {
            if(!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(
                    Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Sets the hidden Enabled property for this adjustment.
        /// </summary>
        /// <param name="enable">Indicates whether to enable or disable this adjustment.</param>
        public void SetEnabledToCallInternalMethod(bool enable)
        {
            SetEnabled(enable);
        }
    }
}
