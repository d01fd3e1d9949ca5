/*
 * Keeps one memory's direct audio input mode in step with its firmware DAI mode parameter. A
 * position set from outside writes the parameter, stores the position, then has directionality
 * write its parameters again and, on instruments with the needed feature, feedback cancellation
 * refresh its allowed positions. A position set internally writes the parameter and performance
 * string only. Syncing reads the parameter, finds the nearest taper position and, when not
 * trusted, writes values back where they differ.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Direct audio input mode of one memory. The position is the DAI mode the memory's DAI mode
    /// parameter (id 70) holds: 0 off, 1 with all algorithms on, 2 and 3 with the microphones off.
    /// Directionality, feedback cancellation and the coil rules read this position.
    /// </summary>
    public class HIADirectAudioInputAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// The DAI mode parameter, read the same way by the instrument builder.
        /// </summary>
        protected const ParamIdentifier DAIModeParameter = (ParamIdentifier)70;

        public HIADirectAudioInputAdjustment()
        {
            // The name also serves as the taper lookup key in OnParentSet and the performance
            // string key.
            m_name = "DirectAudioInput";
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
            // Requires the parent to be an HIAInstrument; every later read of Taper depends on the
            // taper loaded here.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // Stored before the other adjustments react, so what they read from this adjustment is
            // the new mode rather than the old one.
            m_position = e.NewPosition;
            ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// Moves the position to the DAI mode the memory holds.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            // A memory without the parameter keeps its position and only refreshes the performance
            // string.
            if (!instrument.EngineeringInstrument.FirmwareData.ParamExists(firmwareMemory, DAIModeParameter, 0))
            {
                CalculateAndSetPerformanceString(Position);
                return;
            }

            double firmwareValue = instrument.GetDAIModeParamValue(firmwareMemory, DAIModeParameter);
            // Firmware values between taper entries map to the closest position.
            int position = Taper.FindNearestPositionForValue(firmwareValue);
            if (position == Position)
            {
                // Same position on an untrusted sync: the parameter is written again only when
                // this adjustment's Value differs from the firmware value.
                if (!trusted && Value != firmwareValue)
                {
                    // Calling the hook directly writes the parameter without raising position
                    // events, since old, new and valid positions are all equal.
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, position, position));
                }
                CalculateAndSetPerformanceString(position);
            }
            else if (trusted)
            {
                // Trusted sync keeps the firmware value as it is, so only the position moves and
                // listeners are told.
                SetPositionInternallyWithoutParameterChanges(position);
                CalculateAndSetPerformanceString(position);
            }
            else
            {
                // Untrusted sync moves the position and writes the parameter again from the taper;
                // the performance string is set along that path.
                SetPositionInternally(position);
            }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            if (instrument.EngineeringInstrument.FirmwareData.ParamExists(firmwareMemory, DAIModeParameter, 0))
            {
                // Writes the taper value of the new position, not the position index.
                instrument.SetDAIModeParamValue(firmwareMemory, DAIModeParameter, Taper[e.NewPosition]);
            }
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Directionality follows the new mode (the microphone-only modes force it omni) and
        /// feedback cancellation re-reads which of its positions are allowed.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments()
        {
            HIAAdjustmentBase directionality = ParentMemory.Adjustments["Directionality"] as HIAAdjustmentBase;
            if (directionality != null)
            {
                // Setting directionality to its own position makes it write its parameters again
                // for the new mode without moving it.
                directionality.SetPositionInternally(directionality.Position);
            }

            HIAFeedbackCancellationAdjustment feedbackCancellation = ParentMemory.Adjustments["FeedbackCancellation"] as HIAFeedbackCancellationAdjustment;
            // The refresh runs only when the instrument definition supports automatic adaptive
            // fixed directionality.
            if (feedbackCancellation != null &&
                ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveFixedDirectionalityAvailable))
            {
                feedbackCancellation.RefreshTaperEnabledStates();
            }
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                // The performance strings are built on first use and cached for every later call.
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }
            // The position indexes the cached list directly, so it must lie within the taper's
            // range.
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
