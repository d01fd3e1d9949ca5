namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Collections.Generic;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Directionality-plus on/off for one memory; position 0 writes off, position 1 is allowed only
    /// when directionality is not fixed.
    /// </summary>
    public class HIADirectionalityPlusAdjustment : HIAMemoryAdjustmentBase, ISetEnablePropertyExternally
    {
        public HIADirectionalityPlusAdjustment()
        {
            m_name = "DirectionalityPlus";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.DirectionalityPlusToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.DirectionalityPlusUndoText);
            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        /// <summary>
        /// Derived classes override this to write a different parameter.
        /// </summary>
        protected virtual ParamIdentifier ParamID()
        {
            return ParamIdentifier.DIRPLUSENABLE;
        }

        /// <summary>
        /// Get the taper and recalculate positions
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(Name);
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
            double targetVal = 0;
            double currentVal = this.Value;
            int targetPosition = 0;
            int currentPosition = Position;
            HIAInstrument firmwareParameters = (HIAInstrument)m_parentInstrument;
            // The directionality position is read as a DirectionalityMode, so both adjustments
            // must share that numbering.
            DirectionalityMode directionalityMode = ((DirectionalityMode)ParentMemory.Adjustments["Directionality"].Position);
            if (!directionalityMode.IsFixed())
            {
                MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
                // Any parameter value other than exactly 1 reads as position 0.
                targetPosition = firmwareParameters.GetParamValue(firmwareMemory, ParamID(), 0) == 1 ? 1 : 0;
                Enable(true);
            }
            else
            {
                // In a fixed mode the adjustment shows 0 and is disabled, whatever the parameter
                // holds.
                targetPosition = 0;
                Enable(false);
            }
            targetVal = this.Taper[targetPosition];
            if (currentPosition == targetPosition)
            {
                // Same position but a different value on an untrusted sync rewrites the parameter
                // from the taper.
                if (!trusted && currentVal != targetVal)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, targetPosition, targetPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // A trusted sync updates only the display and leaves the parameters as read.
                    SetPositionInternallyWithoutParameterChanges(targetPosition);
                    CalculateAndSetPerformanceString(targetPosition);
                }
                else
                {
                    SetPositionInternally(targetPosition);
                }
            }
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument firmwareParameters = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID currentFirmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            double DirPlusVal = Taper[e.NewPosition];
            
            // No need to check if DirecitonalityPlus is enabled. 0 is fine to undo the change regardless...
            if (e.NewPosition == 0)
            {
                firmwareParameters.SetParamValue(currentFirmwareMemory, ParamID(), DirPlusVal);
            }
            else
            {
                var directionalityAdjustment = ParentMemory.Adjustments["Directionality"];
                if (directionalityAdjustment != null && ((DirectionalityMode)directionalityAdjustment.Position).IsFixed())
                {// Revert position untill Directionality is not fixed mode.
                    // In a fixed mode the request is rejected by keeping the old position, and no
                    // parameter is written.
                    e.NewPosition = e.OldPosition;
                }
                else
                {
                    firmwareParameters.SetParamValue(currentFirmwareMemory, ParamID(), DirPlusVal);
                }
            }
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, m_taper);
                m_performanceListFilled = true;
            }

            base.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Sets the hidden Enabled property for this adjustment.
        /// </summary>
        /// <param name="enable">Indicates whether to enable or disable this adjustment.</param>
        public void SetEnabledToCallInternalMethod(bool enable)
        {
            SetEnabled(enable);
        }

        /// <summary>
        /// Sets the state of enable to the value indicated.
        /// </summary>
        public void Enable(bool enable)
        {
            SetEnabled(enable);
        }
    }
}
