namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Advanced direct audio input of one memory: Off or one of four DAI modes. The mode and the
    /// dynamic advantage choice share one firmware parameter (TRAMPMODE): with dynamic advantage
    /// off it holds the mode (0 to 4); with it on, modes 1 and 2 are written as
    /// <see cref="DynamicAdvantageMode.Unfixed5"/> and modes 3 and 4 as
    /// <see cref="DynamicAdvantageMode.Unfixed7"/>, the values the dynamic advantage adjustment
    /// reads as on. The dynamic advantage adjustment stores its position only and has this one
    /// write the parameter (<see cref="RecalculatePosition"/>).
    /// </summary>
    public class HIADirectAudioInputAdvanced : HIAMemoryAdjustmentBase
    {
        public HIADirectAudioInputAdvanced()
        {
            m_name = "DirectAudioInputAdvanced";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIADirectAudioInputAdjustment_ToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIADirectAudioInputAdjustment_UndoText);
            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Writes the parameter again for the current position, e.g. after the dynamic advantage
        /// position changed.
        /// </summary>
        public void RecalculatePosition()
        {
            SetPositionInternally(Position);
        }

        /// <summary>
        /// Sets the hidden Enabled property for this adjustment.
        /// </summary>
        public void SetEnabledToCallInternalMethod(bool enable)
        {
            SetEnabled(enable);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            double firmwareValue = instrument.GetDAIModeParamValue(firmwareMemory, ParamIdentifier.TRAMPMODE);
            int position = PositionFromModeValue(firmwareValue, Position);
            if (position == Position)
            {
                if (!trusted && ModeValueFor(position) != firmwareValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, position, position));
                }
                CalculateAndSetPerformanceString(position);
            }
            else if (trusted)
            {
                SetPositionInternallyWithoutParameterChanges(position);
                CalculateAndSetPerformanceString(position);
            }
            else
            {
                SetPositionInternally(position);
            }
        }

        /// <summary>
        /// The position for a TRAMPMODE value. The dynamic advantage values name two modes each,
        /// so the current position is kept when it is one of them.
        /// </summary>
        public static int PositionFromModeValue(double modeValue, int currentPosition)
        {
            switch ((int)modeValue)
            {
                case (int)DynamicAdvantageMode.Unfixed5:
                    return currentPosition == 1 || currentPosition == 2 ? currentPosition : 1;
                case (int)DynamicAdvantageMode.Unfixed7:
                    return currentPosition == 3 || currentPosition == 4 ? currentPosition : 3;
                default:
                    return modeValue >= 0 && modeValue <= 4 ? (int)modeValue : 0;
            }
        }

        /// <summary>
        /// The TRAMPMODE value for a position, with the dynamic advantage position of the memory.
        /// </summary>
        protected double ModeValueFor(int position)
        {
            double mode = Taper[position];
            if (mode == 0 || !IsDynamicAdvantageOn())
            {
                return mode;
            }
            return mode <= 2 ? (double)DynamicAdvantageMode.Unfixed5 : (double)DynamicAdvantageMode.Unfixed7;
        }

        private bool IsDynamicAdvantageOn()
        {
            IAdjustment dynamicAdvantage = ParentMemory.Adjustments["DynamicAdvantage"];
            return dynamicAdvantage != null && dynamicAdvantage.Enabled && dynamicAdvantage.Position == 1;
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            instrument.SetDAIModeParamValue(firmwareMemory, ParamIdentifier.TRAMPMODE, ModeValueFor(e.NewPosition));
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
