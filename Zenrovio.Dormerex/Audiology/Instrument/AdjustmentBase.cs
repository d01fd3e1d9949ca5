using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using System.Globalization;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public abstract class AdjustmentBase : IAdjustment,
        IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment, INotifyPropertyChanged, IDisposable
    {
        bool _disposing;
        /// <summary>
        /// Starts as max and not min, which matches the initial position 0 that IsAdjustmentAtMax
        /// treats as max.
        /// </summary>
        bool m_isMax = true, m_isMin;
        protected string m_name = string.Empty;
        protected string m_undoText = string.Empty;
        protected string m_undoTextBase = string.Empty;
        protected string m_ToolTipTextBase = string.Empty;
        protected UndoTextType m_undoTextType = UndoTextType.IncreaseDecreaseWithColon;
        protected bool m_enabled = true;
        /// <summary>
        /// Set while a linked-memory change is applied, so the receiving adjustment does not
        /// propagate it further.
        /// </summary>
        bool m_linkedMemoryUpdateInProgress;

        LinkedMemories m_parentInstrumentsLinkedMemories;

        protected IAudiologyInstrument m_parentInstrument;
        protected int m_position;
        protected bool m_reverseUndoSuffix;
        protected bool m_validForOneWayMemoryLinking = false;
        protected string m_performanceString;
        protected string[] m_performanceStringList;
        protected bool m_performanceListFilled;

        protected Taper m_taper;
        protected internal bool m_suppressPositionChangeAttemptedEvent;
        protected internal bool m_minMaxMeasurementInProgress;

        #region IAdjustment Members
        public event AdjustmentPositionChangeAttemptedEventHandler PositionChangeAttempted;
        public event EventHandler PerformanceStringChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler IsMaxChanged;
        public event EventHandler IsMinChanged;
        public event EventHandler TaperChanged;

        /// <summary>
        /// Gets the <see cref="AdjustmentType"/>.
        /// </summary>
        public abstract AdjustmentType AdjustmentType { get; }

        /// <summary>
        /// <see cref="IAdjustment"/>.IsMin
        /// </summary>
        public virtual bool IsMin
        {
            get
            {
                return m_isMin;
            }
        }

        /// <summary>
        /// <see cref="IAdjustment"/>.IsMax
        /// </summary>
        public virtual bool IsMax
        {
            get
            {
                return m_isMax;
            }
        }

        /// <summary>
        /// Increments the <see cref="IAdjustment.Position"/> property.  
        /// Does not do bounds checking.
        /// If this adjustment is already at its <see cref="IAdjustment.MaxPosition"/> Position, this method will have no effect.
        /// </summary>
        public void Increment()
        {
            //Position value increases as tapering decreases.
            Position--;
        }

        /// <summary>
        /// Decrements the <see cref="IAdjustment.Position"/> property.  
        /// Does not do bounds checking.
        /// If this adjustment is already at its <see cref="IAdjustment.MinPosition"/> Position, this method will have no effect.
        /// </summary>
        public void Decrement()
        {
            //Position value increases as tapering decreases.
            Position++;
        }

        /// <summary>
        /// Returns all of the valid <see cref="IAdjustment.Position"/> values that this adjustment can provide.
        /// </summary>
        public virtual IEnumerable<int> Positions
        {
            get
            {
                return Enumerable.Range(0, Taper.Count);
            }
        }

        /// <summary>
        /// <see cref="IAdjustment"/>.MaxPosition
        /// </summary>
        public int MaxPosition
        {
            get
            {
                // The highest index, which IsAdjustmentAtMin treats as the min setting. A 10-entry
                // taper gives 9, and an empty taper gives -1.
                return this.Taper.Count - 1;
            }
        }

        /// <summary>
        /// Gets the position value that this Adjustment considers the Min.  
        /// It is possible that the PositionAdjustment may be disabled at this point.
        /// This is the same value as IUpDownAdjustment.MinEnabledPosition.
        /// </summary>
        /// <see cref="IUpDownAdjustment.MinEnabledPosition"/>
        public int MinEnabledPosition
        {
            get
            {
                // Higher indexes are lower settings, so the last enabled index is the min. With no
                // enabled positions, this returns 0.
                return EnabledPositions.LastOrDefault();
            }
        }

        /// <summary>
        /// Gets the position value that this Adjustment considers the Max.  
        /// It is possible that the PositionAdjustment may be disabled at this point.
        /// This is the same value as IUpDownAdjustment.MaxEnabledPosition.
        /// </summary>
        /// <see cref="IUpDownAdjustment.MaxEnabledPosition"/>
        public int MaxEnabledPosition
        {
            get
            {
                // The first enabled index is the max. With no enabled positions, this also returns
                // 0.
                return EnabledPositions.FirstOrDefault();
            }
        }

        /// <summary>
        /// <see cref="IAdjustment"/>.EnabledPositions
        /// </summary>
        public virtual IEnumerable<int> EnabledPositions
        {
            get
            {
                // EnabledStates must hold an entry for every taper index.
                return Enumerable.Range(0, Taper.Count).Where(x => Taper.EnabledStates[x]);
            }
        }

        /// <summary>
        /// Same as Increment() but skips disabled positions.
        /// If no enabled positions are found, this method will have no effect.
        /// </summary>
        public void IncrementToNextEnabled()
        {
            var position = Position;
            // Incrementing moves toward lower indexes, so the nearest enabled index below is
            // chosen. For example, at 5 with enabled {0,2,3,7}, the result is 3.
            var values = EnabledPositions.Where(x => x < position).ToList();
            if (values.Any())
            {
                Position = values.Last();
            }
        }

        /// <summary>
        /// Same as Decrement() but skips disabled positions.
        /// If no enabled positions are found, this method will have no effect.
        /// </summary>
        public void DecrementToNextEnabled()
        {
            var position = Position;
            // The nearest enabled index above is chosen. For example, at 5 with enabled {0,2,7,9},
            // the result is 7.
            var values = EnabledPositions.Where(x => x > position).ToList();
            if (values.Any())
            {
                Position = values.First();
            }
        }

        /// <summary>
        /// See <see cref="IPositionAdjustment.Position"/>.
        /// Sets the taper position for this adjustment and calculates its performance.  
        /// The prefixed word "Increased" or "Decreased" is added to the link text when this
        /// method is called.  This may or may not be the desired text and can be overridden at a higher level if desired.
        /// </summary>
        /// <see cref="IPositionAdjustment.Position"/>
        public int Position
        {
            get
            {
                return m_position;
            }
            set
            {
                // The unclamped request is kept so the change event can report both what was asked
                // for and what was applied.
                int attemptedValue = value;
                // Clamps to the taper range. With 10 entries, 12 becomes 9 and -1 becomes 0.
                value = EnsureValidNewPosition(value);

                // AllowPositionReset lets PositionReset push an unchanged value through the whole
                // sequence.
                if (m_position != value || AllowPositionReset)
                {
                    // Cancellation is checked before any state changes or an undo transaction
                    // opens, so a cancelled set leaves nothing to unwind.
                    if (ExternalCancelAdjustment(value))
                        return;
                    if (this is IMemoryAdjustment)
                    {
                        var rng = (IMemoryAdjustment)this;
                        // Only a disabled memory in a binaural coupling environment rejects the
                        // change. Disabled memories in other environments still accept it.
                        if (!rng.ParentMemory.Enabled && rng.ParentMemory.TargetMemoryEnvironment == MemoryEnvironment.BinauralCoupling)
                            throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "The '{0}' adjustment cannot be changed because memory index {1} is disabled.", rng.Name, rng.ParentMemory.MemoryIndex));
                    }

                    if (this is IChannelAdjustment)
                    {
                        var rng = (IChannelAdjustment)this;
                        if (!rng.ParentChannel.ParentMemory.Enabled && rng.ParentChannel.ParentMemory.TargetMemoryEnvironment == MemoryEnvironment.BinauralCoupling)
                            throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "The '{0}' CH{1} adjustment cannot be changed because memory index {2} is disabled.", rng.Name, rng.ParentChannel.ChannelIndex, rng.ParentChannel.ParentMemory.MemoryIndex));
                    }

                    // The old position drives the undo direction, the event args and the step
                    // applied to linked memories.
                    var _oldPosition = m_position;

                    m_position = value;

                    // The setter needs an AudiologyInstrumentBase parent because it calls that
                    // type's undo and sequence methods.
                    if (m_parentInstrument == null)
                    {
                        throw new AudiologyException("The Parent Instrument has not been set for this adjustment.  "
                            + "A call to SetParentInstrument needs to be made from the overriding class.");
                    }
                    else if (!(m_parentInstrument is AudiologyInstrumentBase))
                    {
                        throw new AudiologyException("The Parent IAudiologyInstrument that was passed into the SetParentInstrument method does not inherit from AdjustmentBase.  Someone needs to modify this code.");
                    }

                    if (this is IUserControlEnabledAdjustment || this is IGestureAdjustment || this is IGestureE2EAdjustment)
                    {
                        m_parentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                    }

                    var parentInstrument = (AudiologyInstrumentBase)m_parentInstrument;

                    //fire the undo transaction begin event
                    if (!m_suppressPositionChangeAttemptedEvent)
                    {
                        // The first undo text seen becomes the base. Later changes to m_undoText
                        // are ignored while the base is non-empty.
                        if (string.IsNullOrEmpty(m_undoTextBase))
                        {
                            m_undoTextBase = m_undoText;
                        }
                        // Positions count down toward the max, so an old position above the new
                        // one means the setting increased. For example, 5 to 3 yields the
                        // "increased" wording.
                        string undoText = FormatUndoText(m_undoTextBase, m_undoTextType, _oldPosition > value, m_reverseUndoSuffix);
                        // Begin and end both test the same suppress flag, so each opened undo
                        // transaction is closed in the outer finally, even when a handler throws.
                        parentInstrument.FireUndoTransactionBegin(undoText);
                    }
                    try
                    {
                        //suppress min max calculations during adjustment change
                        parentInstrument.OnAdjustmentPositionChangeSequenceStarted();
                        try
                        {
                            OnPositionChangeAttempted(new AdjustmentPositionChangeAttemptedEventArgs(
                                _oldPosition,
                                attemptedValue,
                                value));
                            // Recalculation is skipped only when the instrument suppresses it and
                            // this adjustment can be recalculated later. An adjustment that cannot
                            // be recalculated always updates its own IsMax and IsMin here.
                            if (!parentInstrument.SuppressCalculatingMinMaxDuringAdjustmentPositionChange ||
                                !(this is IMinMaxRecalculable))
                            {
                                IMinMaxRecalculable recalculable = this as IMinMaxRecalculable;
                                if (recalculable != null)
                                {
                                    recalculable.RecalculateMinMax(RecalcFlags.SelfTandemAdjacent);
                                }
                                else
                                {
                                    OnRecalculateIsMax();
                                    OnRecalculateIsMin();
                                }
                            }
                            // Changes arriving from a linked memory, or made during a min/max
                            // measurement, are not passed on again. This keeps linked memories
                            // from bouncing a change back and forth, and keeps measurement
                            // positions from spreading to other memories.
                            if (!m_linkedMemoryUpdateInProgress && !m_minMaxMeasurementInProgress)
                            {
                                SetPositionOnLinkedAdjustments(_oldPosition, value);
                            }
                        }
                        finally
                        {
                            // Always ends the sequence so that min/max suppression on the
                            // instrument does not stay active after an exception.
                            parentInstrument.OnAdjustmentPositionChangeSequenceFinished();
                        }
                    }
                    finally
                    {
                        //fire the undo transaction end event
                        if (!m_suppressPositionChangeAttemptedEvent)
                        {
                            parentInstrument.FireUndoTransactionEnd();
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets <see cref="IAdjustment.Position"/> to 0, even if the current position is 0.
        /// </summary>
        public void PositionReset()
        {
            bool oldValue = m_suppressPositionChangeAttemptedEvent;
            m_suppressPositionChangeAttemptedEvent = true;

            bool oldResetValue = this.AllowPositionReset;

            this.AllowPositionReset = true;
            try
            {
                // Re-runs the setter with the current position, not a new one. The full change
                // sequence (recalculation, linked memories) repeats without undo entries or change
                // events.
                int p = Position;
                Position = p;
            }
            finally
            {
                // Both flags are restored to their prior values, so a nested or failed reset does
                // not leave events suppressed.
                this.AllowPositionReset = oldResetValue;
                m_suppressPositionChangeAttemptedEvent = oldValue;
            }
        }

        bool AllowPositionReset { get; set; }

        public bool SuppressNonVisibleMemoryGainLinkingToStarNormal { get; set; }

        protected void UnSetParentInstrument()
        {
            // After this, setting Position throws until SetParentInstrument is called again.
            m_parentInstrument = null;
            m_parentInstrumentsLinkedMemories = null;
        }

        #region Other Internals

        internal bool LinkMemoryAdjustmentInProgress
        {
            get
            {
                return m_linkedMemoryUpdateInProgress;
            }
            set
            {
                m_linkedMemoryUpdateInProgress = value;
            }
        }

        #endregion

        protected virtual int EnsureValidNewPosition(int attemptedNewPosition)
        {
            if (attemptedNewPosition >= m_taper.Count)
            {
                // to be safe, only suspect 'if' to have ever been satisfied... but to be sure, lets do this... 
                attemptedNewPosition = m_taper.Count - 1;
            }
            if (attemptedNewPosition < 0)
            {
                // to be safe, only suspect 'if' to have ever been satisfied... but to be sure, lets do this... 
                attemptedNewPosition = 0;
            }
            return attemptedNewPosition;
        }

        protected void SetPerformanceString(string newPerformanceString)
        {
            // A null stored string always counts as a change, so the first set after
            // ClearPerformanceStringList notifies even when the new value is also null.
            if (m_performanceString != newPerformanceString ||
                m_performanceString == null)
            {
                m_performanceString = newPerformanceString;
                EventHandler eh = PerformanceStringChanged;
                // PropertyChanged for PerformanceString is raised only when
                // PerformanceStringChanged has subscribers.
                if (eh != null)
                {
                    OnPropertyChanged(@"PerformanceString");
                    eh(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="IAdjustment.Enabled"/> state and raises <see cref="EnabledChanged"/> when it changes.
        /// </summary>
        protected virtual void SetEnabled(bool isEnabled)
        {
            if (m_enabled != isEnabled)
            {
                m_enabled = isEnabled;
                OnPropertyChanged(@"Enabled");
                OnEnabledChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The stored position is taken from the args. The change is recorded on the instrument
            // only when it really differs, so reset re-runs record nothing.
            m_position = e.NewPosition;
            if (m_position != e.OldPosition)
                ((AudiologyInstrumentBase)m_parentInstrument).RecordAdjustmentPositionActuallyChanging();
            // Position's PropertyChanged is raised only when PositionChangeAttempted has
            // subscribers and events are not suppressed.
            if (!m_suppressPositionChangeAttemptedEvent)
            {
                AdjustmentPositionChangeAttemptedEventHandler eh = PositionChangeAttempted;
                if (eh != null)
                {
                    OnPropertyChanged(@"Position");
                    eh(this, e);
                }
            }
        }

        protected virtual void SetParentInstrument(IAudiologyInstrument parentInstrument)
        {
            m_parentInstrument = parentInstrument;
            // The linked-memories collection is cached here and used for all later propagation.
            // The parent must expose Memories.
            m_parentInstrumentsLinkedMemories = m_parentInstrument.Memories.LinkedMemories;
            OnParentSet();
        }

        protected virtual void OnParentSet()
        {

        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            EnabledChanged?.Invoke(this, e);
        }

        protected virtual void OnTaperChanged(EventArgs e)
        {
            var eh = TaperChanged;
            if (eh != null)
            {
                OnPropertyChanged("Taper");
                eh(this, e);
            }
        }

        protected virtual void OnIsMaxChanged(EventArgs e)
        {
            var eh = IsMaxChanged;
            if (!m_suppressPositionChangeAttemptedEvent && eh != null)
            {
                eh(this, e);
                OnPropertyChanged("IsMax");
            }
        }

        protected virtual void OnIsMinChanged(EventArgs e)
        {
            var eh = IsMinChanged;
            if (!m_suppressPositionChangeAttemptedEvent && eh != null)
            {
                eh(this, e);
                OnPropertyChanged("IsMin");
            }
        }

        /// <summary>
        /// Recalculates the IsMax property based on the current position and
        /// fires an event if necessary.
        /// </summary>
        protected virtual void OnRecalculateIsMax()
        {
            // Notifies only when the computed state differs from the stored one.
            var isMax = IsAdjustmentAtMax();
            if (m_isMax != isMax)
            {
                m_isMax = isMax;
                OnIsMaxChanged(EventArgs.Empty);
            }
        }

        protected virtual bool IsAdjustmentAtMax()
        {
            // Index 0 is the max end of the taper.
            return m_position == 0;
        }

        protected virtual void OnRecalculateIsMin()
        {
            var isMin = IsAdjustmentAtMin();
            if (m_isMin != isMin)
            {
                m_isMin = isMin;
                OnIsMinChanged(EventArgs.Empty);
            }
        }

        protected virtual bool IsAdjustmentAtMin()
        {
            // The last taper index is the min end.
            return m_position == m_taper.Count - 1;
        }

        protected virtual void OnForceRecalculateIsMax()
        {
            // Assigns and notifies even when the value did not change, so listeners can
            // resynchronise.
            var isMax = IsAdjustmentAtMax();

            // force recalculation flag is ON
            m_isMax = isMax;

            EventHandler eh = IsMaxChanged;

            if (!m_suppressPositionChangeAttemptedEvent && eh != null)
            {
                OnPropertyChanged("IsMax");
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnForceRecalculateIsMin()
        {
            var isMin = IsAdjustmentAtMin();

            // force recalculation flag is ON
            m_isMin = isMin;

            EventHandler eh = IsMinChanged;

            if (!m_suppressPositionChangeAttemptedEvent && eh != null)
            {
                OnPropertyChanged("IsMin");
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// See <see cref="IAdjustment.ExternalCancelAdjustment"/>.
        /// </summary>
        protected virtual bool ExternalCancelAdjustment(int newPositionValue)
        {
            if (ShouldCancelAdjustment != null)
            {
                // All handlers share one args object, so a later handler can overwrite an earlier
                // handler's Cancel.
                var eva = new AdjustmentPositionChangeWithCancelEventArgs(this.Position, newPositionValue);

                ShouldCancelAdjustment(this, eva);

                return eva.Cancel;
            }
            else
                return false;
        }

        /// <summary>
        /// This event notifies client code that a position change for this adjustment is about to be made.
        /// The purpose of this event is to allow the client to make sure a position change is valid under 
        /// all possible configurations.  For example, when the 'Sp' adjustment is being changed, there is
        /// a dependency on the 'RFE' adjustment.  This event allows the client to prevent the change of 
        /// 'Sp' if necessary to avoid an invalid value in the 'RFE' setting.
        /// </summary>
        public event EventHandler<AdjustmentPositionChangeWithCancelEventArgs> ShouldCancelAdjustment;

        #region Linked Memory Handling
        /// <summary>
        /// This is the actual position setter for linked memory position changes.
        /// This method allows derived classes to perform specific position change operations that
        /// are unique to the type of adjustment being changed.  
        /// 
        /// Example:  On the GainAdjustment class, this method is overriden so that the gain dependent adjustments
        /// such as Mpo and KnPa, will be forced to a specific value so they'll appear linked.  Because this adjustment
        /// represents gain, a position change is calculated based on the difference of the old and new positions.
        /// 
        /// Example:  On the LimiterAdjustment class, this method is overriden because all dependent positions need to be set back
        /// to the same taper value as the parent memory so the positions appear linked.  When this adjustment type changes, the position
        /// changes are calculated with relation to the in memory difference that this adjustment represents.
        /// </summary>
        protected virtual void SetPositionFromLinkedMemoryChange(int oldPosition, int newPosition)
        {
            // Marks this adjustment as the target of a linked change, so its own setter skips
            // SetPositionOnLinkedAdjustments. The finally clears the mark even if the setter
            // throws.
            m_linkedMemoryUpdateInProgress = true;
            try
            {
                // Absolute adjustments copy the source position exactly.
                if (this.AdjustmentType == AdjustmentType.AbsoluteValueAdjustment)
                {
                    Position = newPosition;
                }
                else
                {
                    // Relative adjustments apply the source's step instead of copying it. For
                    // example, a source moving 4 to 6 takes a target at 2 to 4. A target at 8 with
                    // 10 taper entries would get 10, which the setter clamps to 9.
                    Position = m_position + (newPosition - oldPosition);
                }
            }
            finally
            {
                m_linkedMemoryUpdateInProgress = false;
            }
        }


        private void SetPositionOnLinkedAdjustments(int oldPosition, int newPosition)
        {
            // With fewer than two linked memories, there is nothing to pass the change to.
            if ((m_parentInstrumentsLinkedMemories.Count > 1))
            {
                if (this is IMemoryAdjustment)
                {
                    IMemoryAdjustment memoryAdjustment = this as IMemoryAdjustment;
                    if (memoryAdjustment != null && (PositionChangeInMemoryShouldTriggerLinkedMemoryUpdates(memoryAdjustment.ParentMemory)))
                    {
                        foreach (IMemory memory in m_parentInstrumentsLinkedMemories)
                        {
                            // Skips the memory the change came from, as well as disabled memories.
                            if (memory != memoryAdjustment.ParentMemory && memory.Enabled)
                            {
                                // The target is found by the same adjustment name. The indexer
                                // returns null for a missing name, so memories without it are
                                // skipped.
                                var targetAdjustment = memory.Adjustments[this.Name] as AdjustmentBase;
                                if (targetAdjustment != null && targetAdjustment.Enabled)
                                {
                                    targetAdjustment.SetPositionFromLinkedMemoryChange(oldPosition, newPosition);
                                }
                            }
                        }
                    }
                }
                else if (this is IChannelAdjustment)
                {
                    IChannelAdjustment channelAdjustment = this as IChannelAdjustment;
                    if (channelAdjustment != null && (PositionChangeInMemoryShouldTriggerLinkedMemoryUpdates(channelAdjustment.ParentChannel.ParentMemory)))
                    {
                        foreach (IMemory memory in m_parentInstrumentsLinkedMemories)
                        {
                            if (memory != channelAdjustment.ParentChannel.ParentMemory && memory.Enabled)
                            {
                                // The target memory must have a channel at the same index as the
                                // source.
                                int channelIndex = channelAdjustment.ParentChannel.ChannelIndex;
                                var targetAdjustment = memory.Channels[channelIndex].Adjustments[this.Name] as AdjustmentBase;
                                if (targetAdjustment != null)
                                {
                                    targetAdjustment.SetPositionFromLinkedMemoryChange(oldPosition, newPosition);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The purpose of this method is to determine if methods that handle memory linking updates
        /// after a position change should actually proceed.  This is used for the 'OneWay' linking
        /// style.  There are times that we want to keep the Star Normal memory isolated from having
        /// its adjustments altered due to position changes on Memories A through J.  The purpose of
        /// this is to make sure the Star Normal memory is always at a certain value.  This method will
        /// accomplish that task for the 'OneWay' linking setting.  The other setting, 'AllMemories'
        /// does not isolate the Star Normal memory, however the memory IsEnabled calls do.
        /// </summary>
        private bool PositionChangeInMemoryShouldTriggerLinkedMemoryUpdates(IMemory originatingMemory)
        {
            // A change in a memory outside the linked set never spreads.
            if (!m_parentInstrumentsLinkedMemories.Contains(originatingMemory))
            {
                return false;
            }

            // Without OneWay linking, changes always spread. With OneWay, they spread only when
            // this adjustment opted in and the change started in the star normal memory.
            return
                //if the linking is OneWay, and the parent adjustment is validated for one way memory linking and
                //the active memory is the star memory then we'll calculate memory position linking changes
                //otherwise the adjustment will remain standalone
                m_parentInstrumentsLinkedMemories.ActiveMemoryLinkingStyle != MemoryLinkingStyle.OneWay ||
                (m_validForOneWayMemoryLinking &&
                m_parentInstrument.FindStarNormalMemoryIndex() == originatingMemory.MemoryIndex);
        }
        #endregion

        public double Value
        {
            get
            {
                // Value reads the taper entry at the current position.
                if (m_taper == null)
                {
                    throw new AudiologyException("Taper has not been set for this Adjustment so a Value cannot be obtained.");
                }
                return m_taper[Position];
            }
        }
        public string Name
        {
            get { return m_name; }
        }

        public virtual string UndoText
        {
            get
            {
                if (m_undoText != null)
                {
                    return m_undoText.Trim();
                }
                return string.Empty;
            }
        }

        public string ToolTipTextWithSide
        {
            get
            {
                string strSpace = " ";
                // The translated side is lower-cased with the invariant culture and appended after
                // a single space.
                string strSide = SideEnumTranslator.GetTranslatedAudiologySide(this.m_parentInstrument.Side);
                return this.ToolTipTextBase + strSpace + strSide.ToLower(CultureInfo.InvariantCulture).Trim();
            }
        }

        public virtual string ToolTipTextBase
        {
            get
            {
                if (m_ToolTipTextBase != null)
                {
                    return m_ToolTipTextBase.Trim();
                }
                return string.Empty;
            }
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }

        public Taper Taper
        {
            get { return m_taper; }
        }

        public virtual void ClearPerformanceStringList()
        {
            // Nulling the string makes the next SetPerformanceString raise its events.
            m_performanceString = null;
            m_performanceStringList = null;
            m_performanceListFilled = false;
        }

        public UndoTextType UndoTextType
        {
            get { return m_undoTextType; }
        }

        public static string FormatUndoText(string baseUndoText, UndoTextType undoTextType, bool increasing)
        {
            return FormatUndoText(baseUndoText, undoTextType, increasing, false);
        }

        public static string FormatUndoText(string baseUndoText, UndoTextType undoTextType, bool increasing, bool reverseSuffix)
        {
            // An empty base gives empty undo text for every text type.
            if (string.IsNullOrEmpty(baseUndoText))
            {
                return string.Empty;
            }

            // Flips only the wording: increased versus decreased, or enabled versus disabled.
            if (reverseSuffix)
            {
                increasing = !increasing;
            }

            switch (undoTextType)
            {
                case UndoTextType.IncreaseDecrease:
                    return FormatUndoTextForIncreaseDecrease(baseUndoText, increasing, false);
                case UndoTextType.IncreaseDecreaseWithColon:
                    return FormatUndoTextForIncreaseDecrease(baseUndoText, increasing, true);
                case UndoTextType.EnableDisable:
                    return FormatUndoTextForEnableDisable(baseUndoText, increasing);
                default:
                    //perhaps full/static string?  the format is just the baseUndoText
                    return string.Format(CultureInfo.CurrentCulture, baseUndoText);
            }
        }

        private static string FormatUndoTextForEnableDisable(string baseUndoText, bool enabling)
        {
            // For enable/disable, the word comes before the base text, for example "Enabled"
            // followed by the name.
            string formatString = "{0} {1}";
            string suffix = enabling ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_AdjustmentBase_Enable) :
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_AdjustmentBase_Disable);
            return string.Format(CultureInfo.CurrentCulture, formatString, suffix.Trim(), baseUndoText);
        }

        private static string FormatUndoTextForIncreaseDecrease(string baseUndoText, bool increasing, bool includeIncreaseDecreaseSuffixColon)
        {
            // The translated colon format receives the base text first and then the suffix.
            string formatStrings =
                includeIncreaseDecreaseSuffixColon ? AudiologyTranslator.GetString(AudiologyStringKeys.IncreasedDecreasedAdjustmentColonStringKey) : "{0} {1}";

            string suffix =
                increasing ? AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_AdjustmentBase_Increase) :
                AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_AdjustmentBase_Decrease);
            // A missing translation yields no suffix instead of throwing.
            string suffixTrimmed = suffix != null ? suffix.Trim() : string.Empty;

            return string.Format(CultureInfo.CurrentCulture, formatStrings, baseUndoText, suffixTrimmed);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region IToolTipAdjustment Members

        public string[] ToolTipList
        {
            get
            {
                // Sized once, on first read, to the performance list length. Later changes to that
                // list's length do not resize it.
                if (m_ToolTipList == null)
                {
                    m_ToolTipList = new string[PerformanceStringList.Length];

                    for (var index = 0; index < m_ToolTipList.Length; index++)
                    {
                        m_ToolTipList[index] = string.Empty;
                    }
                }
                return m_ToolTipList;
            }
        }
        #endregion

        protected string[] m_ToolTipList;

        public abstract string PerformanceString { get; }
        public abstract string[] PerformanceStringList { get; }

        #region Min Max Measurements - these must be just pass thrus for adjustments that are not Linear types
        /// <summary>
        /// This method is responsible for starting a transaction allowing the various client code
        /// layers that depend on position changes of this adjustment to know that a large scale
        /// measurement of min max performance is about to take place.  
        /// </summary>
        /// <remarks>
        /// This method in conjunction with <see cref="AdjustmentBase.EndMinMaxMeasurement"/> and the
        /// <see cref="IMemory.EndMinMaxMeasurement{T}"/> methods allow us to quickly measure the min and max
        /// performance of all memories at once instead of waiting for multiple calculations.  Client code
        /// can respond to the transaction beginning and ending which will allow certain dependent positions
        /// to be deferred until the transaction is complete.
        /// </remarks>
        public abstract void BeginMinMaxMeasurement();

        /// <summary>
        /// This is the known max position for this adjustment.  
        /// </summary>
        public abstract void SetToMax();

        /// <summary>
        /// This is the known min position for this adjustment.  
        /// </summary>
        public abstract void SetToMin();

        /// <summary>
        /// This method ends the min max measurement process.  See <see cref="AdjustmentBase.BeginMinMaxMeasurement"/> for more information.
        /// </summary>
        public abstract void EndMinMaxMeasurement();
        #endregion Min Max Measurements - these must be just pass thrus for adjustments that are not Linear types

        public virtual void MatrixChangeRefresh()
        {
        }


        public void Dispose()
        {
            // PerformDispose runs at most once. A second Dispose call does nothing.
            if (!_disposing && !Disposed)
            {
                _disposing = true;

                PerformDispose();
            }
        }

        protected bool Disposed { get; private set; }

        /// <summary>
        /// Overrides must call this base method so that Disposed becomes true.
        /// </summary>
        protected virtual void PerformDispose()
        {
            Disposed = true;
        }

    }

}
