using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Streams the ear-to-ear receive mode for one memory. Positions are checked against the memory
    /// environment both when read from parameters and when set, so a mode the environment does not
    /// allow is never shown or written.
    /// </summary>
    public class HIAEarToEarPhoneStreamingMode : HIAMemoryAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIAEarToEarPhoneStreamingMode()
            : base()
        {
            m_name = "E2EPhoneStreamingMode";
            m_ToolTipTextBase = "zzzE2E Phone Streaming";
            m_undoText = "zzzUndo E2E Phone Streaming";
            m_undoTextType = UndoTextType.Default;
        }

        protected override void OnParentSet()
        {
            // The taper has to be in place before any sync or set, because every position is
            // turned into a parameter value through it.
            m_taper = getHIAInstrument(m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // An external change first writes this adjustment's own parameter, then updates the
            // autocoil, telecoil and feedback-cancellation adjustments that depend on it.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = getHIAInstrument(m_parentInstrument);
            double currentValue = Value;
            int currentPosition = Position;

            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            double valueFromParameters = hia.GetParamValue(firmwareMemory, ParamIdentifier.EarToEarReceiveStreamMode);
            // The parameter is snapped to the nearest taper position, so a value lying between two
            // taper entries still maps to one position.
            int positionFromParameter = Taper.FindNearestPositionForValue(valueFromParameters);

            MemoryEnvironment memoryEnvironment = ((IFittingMdaV1)m_parentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);

            // Let's make sure the position reflects what's allowed based on the current memory environment.
            if (positionFromParameter == (int)E2EPhoneStreamingMode.a_11kHz
                && memoryEnvironment != MemoryEnvironment.Music
                && memoryEnvironment != MemoryEnvironment.Panorama
                && memoryEnvironment != MemoryEnvironment.PhoneTraining
                && memoryEnvironment != MemoryEnvironment.Television)
            {
                // The 11 kHz mode is only shown in Music, Panorama, PhoneTraining and Television
                // memories. In every other memory it is shown as 5.6 kHz instead.
                positionFromParameter = (int)E2EPhoneStreamingMode.a_5_6kHz;
            }
            else if (positionFromParameter == (int)E2EPhoneStreamingMode.Fixed_3kHz ||
                positionFromParameter == (int)E2EPhoneStreamingMode.Fixed_11kHz) // either of the 2 E2E phone modes
            {
                if (memoryEnvironment.GetMemoryEnvironmentType() != MemoryEnvironmentType.Telecoil)
                {
                    // The two fixed ear-to-ear phone modes are only kept in telecoil-type
                    // environments. Anywhere else they fall back to 5.6 kHz.
                    positionFromParameter = (int)E2EPhoneStreamingMode.a_5_6kHz;
                }
            }

            if (currentPosition == positionFromParameter)
            {
                // Both sides sit at the same position but hold different numbers, so the parameter
                // is rewritten from the taper value. This only happens when the parameters are not
                // trusted.
                if (!trusted && currentValue != valueFromParameters)
                {
                    // The adjustment values match, but the numerical values don't (probably because of a mic mode change)
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, positionFromParameter, positionFromParameter));
                }
            }
            else
            {
                // The out of sync member is the adjustment
                if (trusted)
                {
                    // Trusted parameters are already correct, so only the displayed position moves
                    // and nothing is written to the device.
                    SetPositionInternallyWithoutParameterChanges(positionFromParameter);
                }
                else
                {
                    SetPositionInternally(positionFromParameter);
                }
            }

            // The performance string follows the corrected position, not the raw value read from
            // the parameter.
            CalculateAndSetPerformanceString(positionFromParameter);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // Returns a one-element array holding the enum's default value, not an empty sequence,
            // so callers always see one entry.
            get
            {
                // Not supported
                return new CrosBiCrosDeviceType[1];
            }
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        /// <value>The adjustment type.</value>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Fitting;
            }
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered within itself.  Does not recurse through possible changes to
        /// other adjustments.
        ///
        /// e.g. When the user changes this adjustment, this function makes the necessary
        /// changes that pertain to this adjustment and any adjustment that it affects.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = getHIAInstrument(ParentMemory.ParentInstrument);
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            double valueToSet = Taper[e.NewPosition];
            MemoryEnvironment memoryEnvironment = ((IFittingMdaV1)m_parentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);

            // Make sure that the value is sensible for the instrument's current memory env.
            // Music also allows 11Khz
            if (e.NewPosition == (int)E2EPhoneStreamingMode.a_11kHz
                && memoryEnvironment != MemoryEnvironment.Music
				&& memoryEnvironment != MemoryEnvironment.Panorama
                && memoryEnvironment != MemoryEnvironment.PhoneTraining
                && memoryEnvironment != MemoryEnvironment.Television)
            {
                // A disallowed 11 kHz request is refused by keeping the old position. Nothing is
                // clamped to 5.6 kHz here, unlike in the sync path.
                e.NewPosition = e.OldPosition;
            }
            else if (e.NewPosition == (int)E2EPhoneStreamingMode.Fixed_3kHz ||
                e.NewPosition == (int)E2EPhoneStreamingMode.Fixed_11kHz) // either of the 2 E2E phone modes
            {
                if (memoryEnvironment.GetMemoryEnvironmentType() != MemoryEnvironmentType.Telecoil)
                {
                    e.NewPosition = e.OldPosition;
                }
            }

            // The value is read again because NewPosition may have been reverted above. The value
            // written must match the position that is kept.
            valueToSet = Taper[e.NewPosition];
            hia.SetParamValue(firmwareMemory, ParamIdentifier.EarToEarReceiveStreamMode, valueToSet);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered by other elements (not this adjustment).  Typically starts a
        /// reverse sync.  Recusion through possible changes should be recursed to all
        /// affected adjustments.
        ///
        /// e.g. Sets the Disable/Delay Autocoil and Disable/Delay/Retune Telecoil adjustments.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Dependent adjustments are only touched when the change enters or leaves a fixed
            // phone mode. Changes between the other modes leave them alone.
            if (e.NewPosition == (int)E2EPhoneStreamingMode.Fixed_3kHz ||
                e.NewPosition == (int)E2EPhoneStreamingMode.Fixed_11kHz ||
                e.OldPosition == (int)E2EPhoneStreamingMode.Fixed_3kHz ||
                e.OldPosition == (int)E2EPhoneStreamingMode.Fixed_11kHz)
            {
                // Disable/Delay/Retune the Autocoil & Telecoil adjustments as needed
                bool reset = ParentMemory.MemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment() ||
                    ParentMemory.MemoryEnvironment == MemoryEnvironment.Music ||
					ParentMemory.MemoryEnvironment == MemoryEnvironment.Panorama;
                // In Music and Panorama the reset stays true even at position 0. In other
                // environments, position 0 cancels the reset.
                if (ParentMemory.MemoryEnvironment != MemoryEnvironment.Music &&
					ParentMemory.MemoryEnvironment != MemoryEnvironment.Panorama)
                {
                    reset &= e.NewPosition != 0;
                }

                CommonAdjustmentFunctions.SetDependentAdjustmentsForAutocoilTelecoil(ParentMemory, reset);

                // Disable the Feedback Cancellation adjustment as needed
                if (ParentMemory.TargetMemoryEnvironment.IsReceiveStreamFromAcousticEnvironment())
                {
                    // Feedback cancellation is only ever disabled here, never enabled again. Some
                    // other path has to turn it back on.
                    SetDependentAdjustmentsForAcousticReceiveStream();
                }
            }
        }

        /// <summary>
        /// Sets the dependent adjustments for acoustic receive stream.
        /// </summary>
        private void SetDependentAdjustmentsForAcousticReceiveStream()
        {
            HIAAdjustmentBase fbcAdj = ParentMemory.Adjustments["FeedbackCancellation"] as HIAAdjustmentBase;

            if (null != fbcAdj)
            {
                fbcAdj.SetEnabledInternal(false);
            }
        }

        /// <summary>
        /// Calculates and sets performance string.
        /// </summary>
        /// <param name="position">Performance to set.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The performance list is built lazily once the taper exists. It is indexed by
            // position, so the position must lie within the taper range.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = getHIAInstrument(m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
