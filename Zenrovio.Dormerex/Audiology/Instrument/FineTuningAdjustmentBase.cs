using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Base class for Fine Tuning, i.e. Dual Fine Tuning
    /// </summary>
    public abstract class FineTuningAdjustmentBase : IFineTuningAdjustment, IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        #region Internal construction
        /// <summary>
        /// Presents BasicAdjustment and the optional reserve gain volume control as one position
        /// scale. Position is the basic position plus the volume control position, and IsMax and
        /// IsMin take both into account. A smaller position means more gain.
        /// </summary>
        private readonly IMemory m_parentMemory;
        private bool m_boundToVolumeControlAdjustment;

        /// <summary>
        /// Gets the text used for the undo transaction of this adjustment.
        /// </summary>
        public abstract string UndoText { get; }

        /// <summary>
        /// Gets the base text of the tool tip of this adjustment.
        /// </summary>
        public abstract string ToolTipTextBase { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FineTuningAdjustmentBase"/> class.
        /// </summary>
        /// <param name="parentMemory">The parent memory.</param>
        /// <param name="basicAdjustment">The basic adjustment.</param>
        protected FineTuningAdjustmentBase(IMemory parentMemory, IAdjustment basicAdjustment)
        {
            // This must be set first. VolumeControlAdjustment and every recalculation below reach
            // the instrument through it.
            m_parentMemory = parentMemory;

            BasicAdjustment = basicAdjustment;
            BasicAdjustment.IsMaxChanged += BasicAdjustment_IsMaxChanged;
            BasicAdjustment.IsMinChanged += BasicAdjustment_IsMinChanged;
            BasicAdjustment.PositionChangeAttempted += BasicAdjustment_PositionChangeAttempted;

            // SuppressReserveGainAdjustment would be modified in overrides or in child classes.
            // The VolumeControlAdjustment can never be made here since it is virtual; any derived
            // class value will not be ready in their constructor execution order.
            BindToVolumeControlAdjustment();
            // These replace the initial field values (true, true, 0). The IsMax and IsMin events
            // fire only when the computed value differs. The position is set without moving the
            // other adjustments.
            RecalculateAndSetIsMax();
            RecalculateAndSetIsMin();
            RecalculateAndSetPosition();

            // Because the SuppressReserveGainAdjustment is only used during construction
			// be sure it can never be true after the fine tune objects are made.
            SuppressReserveGainAdjustment = false;
        }

        protected IAdjustment BasicAdjustment { get; private set; }

        /// <summary>
        /// Used primarily to enable MECO fine tuning (within channel) in a dual compression 
        /// instrument, when Reserve Gain Management is enabled. This has no other effect
        /// from the public perspective as the FineTuningAdjustmentBase acts normally.
        /// </summary>
        public bool SuppressReserveGainAdjustment { get; set; }

        protected AudiologyInstrumentBase ParentInstrument
        {
            get { return (AudiologyInstrumentBase)m_parentMemory.ParentInstrument; }
        }

        protected bool CurrentlySuppressingMinMaxCalculations
        {
            get { return ParentInstrument.SuppressCalculatingMinMaxDuringAdjustmentPositionChange; }
        }

        /// <summary>
        /// Evaluated on every access. Each read queries the definition and, when not null, asks the
        /// volume control manager for the gain adjustment again. Null means reserve gain is not
        /// used and this class behaves as BasicAdjustment alone.
        /// </summary>
        protected virtual IAdjustment VolumeControlAdjustment
        {
            get
            {
                if ((ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MECOFineTuning)) ||
                    (SuppressReserveGainAdjustment))
                {
                    // For dual/asym do not reserve gain above 2k.
                    // Assume if instrument supports MECO tuning then no reserve gain is done.
                    // If the reserve gain adjustment is supressed then no volume reserve gain.
                    return null;
                }
                else
                {
                    // Return the optional Reserve Gain adjustment. Passing true ensures it is recalculated.
                    return ParentInstrument.VolumeControlManager.GetGainAdjustment(true);
                }
            }
        }

        /// <summary>
        /// The flag makes repeated calls subscribe only once. Volume control IsMin changes are not
        /// followed. IsMin is recomputed on its position changes instead.
        /// </summary>
        protected void BindToVolumeControlAdjustment()
        {
            // Adjustment may be null certain DUCS, therefore this adjustment
            // is not supported (and thus the delegates will not modify anything).
            if ((VolumeControlAdjustment != null) && (!m_boundToVolumeControlAdjustment))
            {
                m_boundToVolumeControlAdjustment = true;
                VolumeControlAdjustment.IsMaxChanged += VolumeControlAdjustment_IsMaxChanged;
                VolumeControlAdjustment.PositionChangeAttempted +=
                    VolumeControlAdjustment_PositionChangeAttempted;
            }
        }
        #endregion

        #region IAdjacentChannelConstraintEnforcingAdjustment Members
        /// <summary>
        /// Does nothing when BasicAdjustment does not implement the interface.
        /// </summary>
        public void ApplyAdjacentChannelConstraint(int constrainingPosition)
        {
            var enforcingFtAdjustment = BasicAdjustment as IAdjacentChannelConstraintEnforcingAdjustment;

            if (enforcingFtAdjustment != null)
            {
                enforcingFtAdjustment.ApplyAdjacentChannelConstraint(constrainingPosition);
            }
        }

        #endregion

        #region IMinMaxMeasurableAdjustment Members

        #region IsMax
        /// <summary>
        /// Indicates if this adjustment is currently at its maximum value.
        /// </summary>
        public bool IsMax
        {
            get { return m_isMax; }
        }

        /// <summary>
        /// Occurs when IsMax changes.
        /// </summary>
        public event EventHandler IsMaxChanged;

        /// <summary>
        /// Raises the IsMaxChanged event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">Event args for the event.</param>
        private void OnIsMaxChanged(object sender, EventArgs e)
        {
            if (IsMaxChanged != null)
            {
                IsMaxChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recalculate the IsMax value and broadcast the event when it changes.
        /// </summary>
        protected void RecalculateAndSetIsMax()
        {
            bool newVal;

            // With a volume control, max requires both to be at max, because after BasicAdjustment
            // tops out Increment keeps raising gain through the volume control.
            if (VolumeControlAdjustment == null)
            {
                newVal = BasicAdjustment.IsMax;
            }
            else
            {
                newVal = (BasicAdjustment.IsMax && (VolumeControlAdjustment.IsMax));
            }

            if (newVal != m_isMax)
            {
                m_isMax = newVal;
                OnIsMaxChanged(this, EventArgs.Empty);
            }
        }

        private void BasicAdjustment_IsMaxChanged(object sender, EventArgs e)
        {
            RecalculateAndSetIsMax();
        }

        private void VolumeControlAdjustment_IsMaxChanged(object sender, EventArgs e)
        {
            RecalculateAndSetIsMax();
        }

        #region backing field
        /// <summary>
        /// Starts true, so the constructor's first recalculation raises IsMaxChanged only if the
        /// real value is false.
        /// </summary>
        private bool m_isMax = true;
        #endregion

        #endregion

        #region IsMin
        /// <summary>
        /// Indicates if this adjustment is currently at its minimum value.
        /// </summary>
        public bool IsMin
        {
            get { return m_isMin; }
        }

        /// <summary>
        /// Occurs when IsMin changes.
        /// </summary>
        public event EventHandler IsMinChanged;
        
        /// <summary>
        /// Raises the IsMinChanged event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">Event args for the event.</param>
        private void OnIsMinChanged(object sender, EventArgs e)
        {
            if (IsMinChanged != null)
            {
                IsMinChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recalculate the IsMin value and broadcast the event when it changes.
        /// </summary>
        protected void RecalculateAndSetIsMin()
        {
            bool newVal;

            if (VolumeControlAdjustment == null)
            {
                newVal = BasicAdjustment.IsMin;
            }
            else
            {
                // Not at min while the volume control sits above its desired value. For example, a
                // volume control value of 3 against a desired 0 can still lower the output even
                // when BasicAdjustment is at min.
                bool canUseVolumeControlAloneToLowerTheOutput = VolumeControlAdjustment.Value > GetDesiredVolumeControlValue();
                newVal = (BasicAdjustment.IsMin && (!canUseVolumeControlAloneToLowerTheOutput));
            }

            if (newVal != m_isMin)
            {
                m_isMin = newVal;
                OnIsMinChanged(this, EventArgs.Empty);
            }
        }

        private void BasicAdjustment_IsMinChanged(object sender, EventArgs e)
        {
            RecalculateAndSetIsMin();
        }

        #region backing field
        private bool m_isMin = true;
        #endregion

        #endregion

        #region Begin / End
        /// <summary>
        /// Begins gathering of min and max position values via the MinMaxChanged event.
        /// </summary>
        public void BeginMinMaxMeasurement()
        {
            BasicAdjustment.BeginMinMaxMeasurement();
        }

        /// <summary>
        /// Ends the gathering of min and max position values, causing the MinMaxChanged event to stop.
        /// </summary>
        public void EndMinMaxMeasurement()
        {
            BasicAdjustment.EndMinMaxMeasurement();
        }
        #endregion

        #region SetToMax, SetToMin
        /// <summary>
        /// Moves only BasicAdjustment. The volume control stays where it is, so IsMax can remain
        /// false afterwards.
        /// </summary>
        public void SetToMax()
        {
            BasicAdjustment.SetToMax();
        }

        /// <summary>
        /// Moves only BasicAdjustment. The volume control stays where it is, so IsMin can remain
        /// false afterwards.
        /// </summary>
        public void SetToMin()
        {
            BasicAdjustment.SetToMin();
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Lazy enumeration. Disabled memories are skipped, and memory state is read at iteration
        /// time.
        /// </summary>
        private IEnumerable<IChannel> GetAllEnabledChannels()
        {
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                if (memory.Enabled)
                {
                    foreach (IChannel channel in memory.Channels)
                    {
                        yield return channel;
                    }
                }
            }
        }

        private IEnumerable<Band> GetAllEnabledBands()
        {
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                if (memory.Enabled)
                {
                    foreach (Band band in memory.Bands)
                    {
                        yield return band;
                    }
                }
            }
        }

        /// <summary>
        /// Worked example: with Taper[0] at 10 and DesiredReserveGain at 4, the target value is 6,
        /// and the result is the taper position nearest to 6. Requires a non-null
        /// VolumeControlAdjustment.
        /// </summary>
        private int GetDesiredVolumeControlPosition()
        {
            // This value is the gain of the volume control when it is considered
            // that there is no reserve gain. It is essentially the value that the
            // volume control taper will have when the volume control is at 0.
            double reserveGainLessMemoryVolumeControlValue = VolumeControlAdjustment.Taper[0] - ParentInstrument.DesiredReserveGain;

            // Given the reserveGainLessMemoryVolumeControlValue, find the nearest position
            // that delivers it (desired reserve gain).
            return VolumeControlAdjustment.Taper.FindNearestPositionForValue(reserveGainLessMemoryVolumeControlValue);
        }

        /// <summary>
        /// Never below the current volume control position. For example, a current position of 5
        /// with a desired position of 3 gives 5, so a volume control already beyond the desired
        /// point extends the range rather than being cut back.
        /// </summary>
        private int GetMaxAllowedVolumeControlPosition()
        {
            // Returns the max allowed position of the volume control adjustment. This is a combination
            // of its max position and the memory volume control position.
            return Math.Max(VolumeControlAdjustment.Position, GetDesiredVolumeControlPosition());
        }

        /// <summary>
        /// Returns 0.0 when there is no volume control. RecalculateAndSetIsMin and Decrement call
        /// it only when one exists.
        /// </summary>
        private double GetDesiredVolumeControlValue()
        {
            if (VolumeControlAdjustment != null)
            {
                // Return desired volume control taper value.
                return (float)VolumeControlAdjustment.Taper[GetDesiredVolumeControlPosition()];
            }
            else
            {
                // Return 0 if volume control is null.
                return 0.0;
            }
        }

        #endregion

        #endregion

        #region IUpDownAdjustment Members
        public void Increment()
        {
            Increment(1);
        }

        /// <summary>
        /// IsMax is checked before and inside the loop, so steps stop as soon as the combined max
        /// is reached. Undo begin and end are paired by the same flag test, so the flag must not
        /// change while the loop runs.
        /// </summary>
        private void Increment(int nTimes)
        {
            if (IsMax)
            {
                return;
            }

            // If the PositionChange events are not suppressed we need
            // an undo transaction for the subsequent PositionChange events.
            if (!((AdjustmentBase)BasicAdjustment).m_suppressPositionChangeAttemptedEvent)
            {
                string adjustmentName = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, true);
                ParentInstrument.FireUndoTransactionBegin(adjustmentName);
            }

            try
            {
                // We need to do our work without the min max events firing multiple times,
                // as this would also defeat the min max optimization we are doing.
                // Even if the impending changes don't actually change the min max values 
                // we still need to give them a chance to attempt to do so. What happens 
                // here is that the adjustment change events are delayed until after we 
                // do our magic with min max. This way the min max changes only get fired 
                // off to the UI once and once they reflect the real values. The UI will 
                // not enable/disable anything that may cause the IsMin and IsMax to change 
                // repeatedly, and we will have our backfill, if needed, done at the same time 
                // as the actual value change.
                using (ParentInstrument.BeginAdjustmentChangeTransaction())
                {
                    // All steps run inside one adjustment change transaction and one undo
                    // transaction.
                    for (int nTimesVar = 0; nTimesVar < nTimes; ++nTimesVar)
                    {
                        if (IsMax)
                        {
                            return;
                        }

                        // With BasicAdjustment at max, the volume control takes the step up while
                        // every enabled band steps down. IncrementImpl then runs against
                        // BasicAdjustment.
                        if (BasicAdjustment.IsMax)
                        {
                            // Need to make the band changes w/o remapping the memories!
                            IncrementVCAndDecrementAllBands();
                            IncrementImpl();
                        }
                        else
                        {
                            IncrementImpl();
                        }

                        // Recalculated per step so the next iteration's IsMax check sees this
                        // step's result.
                        RecalculateAndSetIsMax();
                    }
                }
            }
            finally
            {
                // Ensure the undo transaction was ended if needed.
                if (!((AdjustmentBase)BasicAdjustment).m_suppressPositionChangeAttemptedEvent)
                {
                    ParentInstrument.FireUndoTransactionEnd();
                }
            }
        }

        /// <summary>
        /// This method needs to take the adjustment back through the VC into the Bands.
        /// </summary>
        private void IncrementVCAndDecrementAllBands()
        {
            // VolumeControlAdjustment is non-null here. IsMax false with BasicAdjustment.IsMax
            // true is only possible when a volume control exists.
            VolumeControlAdjustment.Increment();

            // To re-map branding and memories messing with each other, copy and disable memory link boundaries.
            List<IMemory> memoryLinks = ParentInstrument.Memories.LinkedMemories.ToList();
            // Links are cleared so each enabled band moves exactly once, and the saved list is
            // restored afterwards. If a band adjustment throws, the links are not restored.
            ParentInstrument.Memories.LinkedMemories.Clear();

            foreach (Band band in GetAllEnabledBands())
            {
                band.Adjustment.Decrement();
            }

            // Re-engage the memory band reference relationships.
            ParentInstrument.Memories.LinkedMemories.AddRange(memoryLinks);
        }

        /// <summary>
        /// This method is required so that sub-classes may alter the
        /// adjustment that is being decremented before the IsMax recalculation is done and
        /// the IsMaxChanged event is fired.
        /// </summary>
        protected virtual void IncrementImpl()
        {
            BasicAdjustment.Increment();
        }

        public void Decrement()
        {
            Decrement(1);
        }

        /// <summary>
        /// Mirrors Increment(int) toward less gain, checking IsMin the same way.
        /// </summary>
        private void Decrement(int nTimes)
        {
            if (IsMin)
            {
                return;
            }

            // If the PositionChange events are not suppressed we need
            // an undo transaction for the subsequent PositionChange events.
            if (!((AdjustmentBase)BasicAdjustment).m_suppressPositionChangeAttemptedEvent)
            {
                string adjustmentName = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, false);
                ParentInstrument.FireUndoTransactionBegin(adjustmentName);
            }

            try
            {
                // We need to do our work without the min max events firing multiple times,
                // as this would also defeat the min max optimization we are doing.
                // Even if the impending changes don't actually change the min max values 
                // we still need to give them a chance to attempt to do so. What happens 
                // here is that the adjustment change events are delayed until after we 
                // do our magic with min max. This way the min max changes only get fired 
                // off to the UI once and once they reflect the real values. The UI will 
                // not enable/disable anything that may cause the IsMin and IsMax to change 
                // repeatedly, and we will have our backfill, if needed, done at the same time 
                // as the actual value change.
                using (ParentInstrument.BeginAdjustmentChangeTransaction())
                {
                    for (int nTimesVar = 0; nTimesVar < nTimes; ++nTimesVar)
                    {
                        if (IsMin)
                        {
                            return;
                        }

                        // With BasicAdjustment at min, the volume control takes the step down
                        // while every enabled band steps up. VolumeControlAdjustment is non-null
                        // here for the same reason as in Increment.
                        if (BasicAdjustment.IsMin)
                        {
                            // Need to make the band changes w/o remapping the memories!
                            DecrementVCAndIncrementAllBands();
                            DecrementImpl();
                        }
                        else
                        {
                            DecrementImpl();

                            // After a normal step, if the volume control is still above its
                            // desired value, gain is moved from the volume control back into the
                            // bands. This is skipped when any enabled channel's GSoft is already
                            // at max.
                            if (VolumeControlAdjustment != null)
                            {
                                bool canUseVolumeControlAloneToLowerTheOutput = VolumeControlAdjustment.Value > GetDesiredVolumeControlValue();

                                if (canUseVolumeControlAloneToLowerTheOutput)
                                {
                                    // Every enabled channel must have a "GSoft" entry in its
                                    // Adjustments.
                                    if (!GetAllEnabledChannels().Any(chan => chan.Adjustments["GSoft"].IsMax))
                                    {
                                        DecrementVCAndIncrementAllBands();
                                    }
                                }
                            }
                        }

                        RecalculateAndSetIsMin();
                    }
                }
            }
            finally
            {
                // Ensure the undo transaction was ended if needed.
                if (!((AdjustmentBase)BasicAdjustment).m_suppressPositionChangeAttemptedEvent)
                {
                    ParentInstrument.FireUndoTransactionEnd();
                }
            }
        }

        /// <summary>
        /// This method needs to take the adjustment back through the VC into the Bands.
        /// </summary>
        private void DecrementVCAndIncrementAllBands()
        {
            VolumeControlAdjustment.Decrement();

            // To re-map branding and memories messing with each other, copy and disable memory link boundaries.
            List<IMemory> memoryLinks = ParentInstrument.Memories.LinkedMemories.ToList();
            // Same link handling as IncrementVCAndDecrementAllBands: each enabled band moves
            // exactly once, and the links are not restored if a band throws.
            ParentInstrument.Memories.LinkedMemories.Clear();

            foreach (Band band in GetAllEnabledBands())
            {
                band.Adjustment.Increment();
            }

            // Re-engage the memory band reference relationships.
            ParentInstrument.Memories.LinkedMemories.AddRange(memoryLinks);
        }

        /// <summary>
        /// This method is required so that sub-classes may alter the
        /// adjustment that is being incremented before the IsMin recalculation is done and
        /// the IsMinChanged event is fired.
        /// </summary>
        protected virtual void DecrementImpl()
        {
            BasicAdjustment.Decrement();
        }
        #endregion

        #region IToolTipAdjustment Members
        public virtual string ToolTipTextWithSide
        {
            get
            {
                // The side text is lowercased with the invariant culture and trimmed. For example,
                // a base text "Band" and a side "Left " give "Band left".
                string side = SideEnumTranslator.GetTranslatedAudiologySide(ParentInstrument.Side);
                return ToolTipTextBase + " " + side.ToLower(CultureInfo.InvariantCulture).Trim();
            }
        }
        #endregion

        #region IPositionAdjustment Members
        /// <summary>
        /// Always throws InvalidOperationException.
        /// </summary>
        public void PositionReset()
        {
            throw new InvalidOperationException("Not implemented.");
        }

        public int Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                // Clamped to 0 through MaxPosition. For example, with MaxPosition 20 a value of 25
                // becomes 20 and -3 becomes 0.
                value = EnsureValidNewPosition(value);

                // Ensure that when the position is set, we are always up to date in terms of recalculating 
                //    and broadcasting the IsMin, IsMax, and overall Position changes of this adjustment.
                ForcePositionRecalculation();
                // The recalculation first refreshes m_Position from the parts, so SetPosition
                // measures the distance from the real current position.
                SetPosition(value, true);
            }
        }

        private int EnsureValidNewPosition(int value)
        {
            if (value < 0)
            {
                value = 0;
            }

            if (value > MaxPosition)
            {
                value = MaxPosition;
            }

            return value;
        }

        public event AdjustmentPositionChangeAttemptedEventHandler PositionChangeAttempted;

        private void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs args)
        {
            if (PositionChangeAttempted != null)
            {
                PositionChangeAttempted(this, args);
            }
        }

        /// <summary>
        /// While distributing, the parts' position events call back in here and return early.
        /// m_Position keeps the requested value, and only this call raises PositionChangeAttempted.
        /// </summary>
        private void SetPosition(int position, bool updateOtherAdjustments)
        {
            if (m_UpdatingOtherAdjustments)
            {
                return;
            }

            int oldValue = m_Position;
            m_Position = position;

            if (updateOtherAdjustments)
            {
                try
                {
                    m_UpdatingOtherAdjustments = true;
                    // A larger position means less gain. For example, moving from 4 to 7 runs
                    // three Decrement steps, and from 7 to 4 three Increment steps. Steps stop
                    // early at IsMin or IsMax.
                    int distance = m_Position - oldValue;
                    if (distance > 0)
                    {
                        // Position is getting larger, this means the UI is moving towards min gain.
                        Decrement(distance);
                    }
                    else if (distance < 0)
                    {
                        // Position is getting smaller, this means the UI is moving towards max gain.
                        Increment(-distance);
                    }
                }
                finally
                {
                    m_UpdatingOtherAdjustments = false;
                }
            }

            // Raised even when the position did not change. Both the new and the proposed position
            // are m_Position.
            OnPositionChangeAttempted(new AdjustmentPositionChangeAttemptedEventArgs(
                oldValue, m_Position, m_Position));
        }

        protected void RecalculateAndSetPosition()
        {
            int newPosition = BasicAdjustment.Position;

            if (VolumeControlAdjustment != null)
            {
                // Example: a basic position of 8 and a volume control position of 3 give 11.
                newPosition += VolumeControlAdjustment.Position;
            }

            SetPosition(newPosition, false);
        }

        private void VolumeControlAdjustment_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            RecalculateAndSetPosition();
            RecalculateAndSetIsMin();
        }

        private void BasicAdjustment_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            RecalculateAndSetPosition();
        }

        public void ForcePositionRecalculation()
        {
            RecalculateAndSetPosition();
            RecalculateAndSetIsMax();
            RecalculateAndSetIsMin();
        }

        /// <summary>
        /// Example: a basic max of 20, a volume control position of 5 and a desired position of 3
        /// give 25.
        /// </summary>
        public int MaxPosition
        {
            get
            {
                int result = BasicAdjustment.MaxPosition;

                if (VolumeControlAdjustment != null)
                {
                    // Volume control max position is limited by DucsReserveGain.
                    result += GetMaxAllowedVolumeControlPosition();
                }

                return result;
            }
        }

        public IEnumerable<int> Positions
        {
            get
            {
                // 0 through MaxPosition inclusive, so MaxPosition + 1 entries.
                return Enumerable.Range(0, MaxPosition + 1);
            }
        }

        public int MinPositionWithoutAffectingVolumeControl
        {
            get
            {
                // The lowest new position we can have, without also moving the volume control up.
                if (null == VolumeControlAdjustment)
                {
                    return 0;
                }

                return VolumeControlAdjustment.Position;
            }
        }

        public int MaxPositionWithoutAffectingVolumeControl
        {
            get
            {
                // The highest new position we can have, without also moving the volume control down.
                if (null == VolumeControlAdjustment)
                {
                    return MaxPosition;
                }

                // Example: with the volume control at 4, a desired position of 5 and a basic max
                // of 20, MaxPosition is 25. The remainder is 20, so the result is 24.
                int volumeControlPosition = GetMaxAllowedVolumeControlPosition();
                int currentRemainingPosition = MaxPosition - volumeControlPosition;
                return (VolumeControlAdjustment.Position + currentRemainingPosition);
            }
        }
        #region backing fields
        private int m_Position;
        private bool m_UpdatingOtherAdjustments;
        #endregion
        #endregion
    }
}
