/*
 * Abstract base for one indicator of an audiology instrument, connecting its Frequency and Level
 * adjustments to indicator-level events and to the parent instrument's indicator manager. Derived
 * classes assign the adjustments, set the parent through AudiologyInstrument and call BindEvents
 * to subscribe the handlers. A real position change asks the manager to RecalcGlobal, and a max or
 * min change is re-raised and then recomputed in the global speech or tones aggregate, chosen by
 * IsVoice. The latest performance strings are cached in fields. Dispose detaches the same handlers
 * once.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public abstract class IndicatorBase : IIndicator, IUpDownAdjustment, IToolTipAdjustment, IDisposable
    {
        #region Protected Fields

        protected IAudiologyInstrument m_parentInstrument;
        /// <summary>
        /// Created in BindEvents with one entry per IndicatorID except AllIndicators, each set to
        /// false; null before BindEvents runs.
        /// </summary>
        protected Dictionary<IndicatorID, bool> m_tonesWithExtraToneAtEnd;
        protected double m_defaultLevel = 70;
        /// <summary>
        /// Holds the Level adjustment's last reported PerformanceString; stays empty until its
        /// first change event.
        /// </summary>
        protected string m_levelPerformanceString = string.Empty;
        protected string m_freqPerformanceString = string.Empty;
        protected bool m_IsChimes = false;

        #endregion Protected Fields

        #region Private Fields

        /// <summary>
        /// IsVoice as it was at BindEvents or at the last handled frequency change, so
        /// Freq_PositionChangeAttempted can notice an IsVoice flip even when the position itself
        /// did not move.
        /// </summary>
        private bool _isVoiceCached = false;
        /// <summary>
        /// Set on entry to Dispose so a repeated or re-entrant call returns at once; Disposed only
        /// becomes true once PerformDispose finishes.
        /// </summary>
        private bool _disposing = false;

        #endregion Private Fields

        #region Abstract Properties

        public abstract bool IsSpeechAvailable
        {
            get;
        }

        public abstract bool IsVoice
        {
            get;
        }

        #endregion Abstract Properties

        /// <summary>
        /// The flag is true when reached through
        /// CalculateAvailableStateAndEnabledPosition(pediatricGroup) and false through
        /// CalculateAvailableState.
        /// </summary>
        public abstract void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup);
        public abstract void Reset();
        public abstract string ToolTipTextWithSide
        {
            get;
        }

        public abstract string ToolTipTextBase
        {
            get;
        }

        public abstract string UndoText
        {
            get;
        }

        public abstract bool IsMax { get; }
        public abstract bool IsMin { get; }

        public abstract void Decrement();

        public abstract void Increment();

        public event EventHandler IndicatorAvailableChanged;
        public event EventHandler WaveFileStringChanged;
        public event EventHandler LevelPerformanceStringChanged;
        public event EventHandler IsVoiceChanged;
        public event EventHandler IsMaxChanged;
        public event EventHandler IsMinChanged;

        protected bool Disposed { get; private set; }

        #region Constructors

        /// <summary>
        /// Leaves all four adjustments null. BindEvents subscribes only to adjustments that are
        /// non-null when it runs, so derived code must assign them first.
        /// </summary>
        protected IndicatorBase()
        {
            IsIndicatorAvailable = true;
            Alert = null;
            Frequency = null;
            Level = null;
            Enable = null;

            IsVisible = true;
            PreventManualChanges = false;
        }

        /// <summary>
        /// Each call rebuilds the dictionary and adds the handlers again, so calling it twice makes
        /// every handler fire twice per event.
        /// </summary>
        protected void BindEvents()
        {
            m_tonesWithExtraToneAtEnd = new Dictionary<IndicatorID, bool>();
            foreach (IndicatorID currentId in Enum.GetValues(typeof(IndicatorID)))
            {
                if (currentId != IndicatorID.AllIndicators)
                {
                    m_tonesWithExtraToneAtEnd[currentId] = false;
                }
            }
            if (Frequency != null)
            {
                Frequency.PerformanceStringChanged += Freq_PerformanceStringChanged;
                Frequency.PositionChangeAttempted += Freq_PositionChangeAttempted;
                Frequency.IsMaxChanged += OnIsMaxChanged;
                Frequency.IsMinChanged += OnIsMinChanged;
                // Evaluates the abstract IsVoice here, so any derived state it reads must already
                // be set.
                _isVoiceCached = IsVoice;
            }

            if (Level != null)
            {
                Level.PerformanceStringChanged += Level_PerformanceStringChanged;
                Level.PositionChangeAttempted += Level_PositionChangeAttempted;
                Level.IsMaxChanged += OnIsMaxChanged;
                Level.IsMinChanged += OnIsMinChanged;
            }
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Re-raises with this indicator as sender, then has the manager recompute the global
        /// aggregate. For example, a voice indicator recomputes GlobalSpeech, and any other
        /// recomputes GlobalTones, chosen by IsVoice at the time of the event.
        /// </summary>
        private void OnIsMinChanged(object sender, EventArgs e)
        {
            if (IsMinChanged != null)
            {
                IsMinChanged(this, EventArgs.Empty);
            }

            if (IsVoice)
            {
                m_parentInstrument.IndicatorMgr.GlobalSpeech.RecalculateAndSetIsMaxAndIsMin();
            }
            else
            {
                m_parentInstrument.IndicatorMgr.GlobalTones.RecalculateAndSetIsMaxAndIsMin();
            }
        }

        /// <summary>
        /// Mirrors OnIsMinChanged: both handlers trigger the same RecalculateAndSetIsMaxAndIsMin on
        /// the aggregate.
        /// </summary>
        private void OnIsMaxChanged(object sender, EventArgs e)
        {
            if (IsMaxChanged != null)
            {
                IsMaxChanged(this, EventArgs.Empty);
            }

            if (IsVoice)
            {
                m_parentInstrument.IndicatorMgr.GlobalSpeech.RecalculateAndSetIsMaxAndIsMin();
            }
            else
            {
                m_parentInstrument.IndicatorMgr.GlobalTones.RecalculateAndSetIsMaxAndIsMin();
            }
        }

        private void Level_PerformanceStringChanged(object sender, EventArgs e)
        {
            // Assumes the sender is an IAdjustment; the as cast yields null for any other sender.
            m_levelPerformanceString = (sender as IAdjustment).PerformanceString;
            if (LevelPerformanceStringChanged != null)
            {
                LevelPerformanceStringChanged(this, e);
            }
        }

        private void Level_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Only a real move recalculates, and only while the manager is not suppressing
            // position events; an attempt from 3 to 3 does nothing.
            if (e.OldPosition != e.NewPosition && !m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents)
            {
                m_parentInstrument.IndicatorMgr.RecalcGlobal();
            }
        }

        private void Freq_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Fires on a position change or on an IsVoice flip. For example, the position moves
            // from 2 to 5 while IsVoice stays false: IsVoiceChanged is still raised, because
            // either condition is enough.
            if (e.OldPosition != e.NewPosition || _isVoiceCached != IsVoice)
            {
                if (IsVoiceChanged != null)
                {
                    IsVoiceChanged(this, EventArgs.Empty);
                }

                //Warning: This version only recalculates the global properties, and doesn't recalculate
                //the dependent properties (see Instrument's OnAdjustmentChanged for how to do that
                if (!m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents)
                {
                    m_parentInstrument.IndicatorMgr.RecalcGlobal();
                }

                // Updated even when RecalcGlobal was suppressed, so the next comparison uses the
                // current value.
                _isVoiceCached = IsVoice;
            }
        }

        private void Freq_PerformanceStringChanged(object sender, EventArgs e)
        {
            // The frequency performance string is announced as WaveFileStringChanged.
            // WaveFileString itself returns null in this class.
            m_freqPerformanceString = (sender as IAdjustment).PerformanceString;
            if (WaveFileStringChanged != null)
            {
                WaveFileStringChanged(this, e);
            }
        }

        #endregion Event Handlers

        #region Public Properties

        public IndicatorID ID { get; protected set; }        // Set a general category name for this class
        public IAdjustment Enable { get; protected set; }    // IAdjustment is the generic representation of an instrument adjustment below the GUI layer
        public IAdjustment Level { get; protected set; }
        public IAdjustment Frequency { get; protected set; }
        public IAdjustment Alert { get; protected set; }
        public bool IsIndicatorAvailable { get; protected set; }
        public bool PreventManualChanges { get; protected set; }

        /// <summary>
        /// Set-only. Most handlers, DefaultLevel and the remote and T2 checks dereference the
        /// stored instrument, so it must be assigned before any of them run.
        /// </summary>
        public virtual IAudiologyInstrument AudiologyInstrument
        {
            set
            {
                m_parentInstrument = value;
            }
        }

        public bool IsVisible { get; protected set; }

        #region IIndicator Members

        /// <summary>
        /// Returns no stored value; it reads the default level of GlobalSpeech or GlobalTones from
        /// the manager, chosen by the current IsVoice.
        /// </summary>
        public virtual double DefaultLevel
        {
            get
            {
                if (IsVoice)
                {
                    return m_parentInstrument.IndicatorMgr.GlobalSpeech.DefaultLevel;
                }
                else
                {
                    return m_parentInstrument.IndicatorMgr.GlobalTones.DefaultLevel;
                }
            }
        }

        public virtual string LevelPerformanceString
        {
            get
            {
                return m_levelPerformanceString;
            }
        }

        public virtual bool IsChimes
        {
            get
            {
                return m_IsChimes;
            }
            set
            {
                m_IsChimes = value;
            }
        }

        public virtual string WaveFileString
        {
            get { return null; }
        }

        public virtual string WaveFileKey
        {
            get { return null; }
        }

        public virtual bool PlayAnAlertBeforeIndicator
        {
            get
            {
                // With no Alert, the null-conditional gives null, which is not equal to 1, so the
                // result is false; only a position of exactly 1 returns true.
                if (Alert?.Position == 1)
                    return true;
                else
                    return false;
            }
        }

        public virtual bool PlayAnAlertAfterIndicator
        {
            get
            {
                return false;
            }
        }

        public virtual string PreAlertCueFileKey
        {
            get { return null; }
        }

        public virtual string PostAlertCueFileKey
        {
            get { return null; }
        }

        public virtual IndicatorGroupType Group
        {
            get { return IndicatorGroupType.Ungrouped; }
        }

        #endregion

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Does nothing when the flag is false; when true, it asks the manager to align dependent
        /// indicators' enable positions with this ID.
        /// </summary>
        protected void SyncDependentIndicators(bool setEnabledPositionAlso)
        {
            if (setEnabledPositionAlso)
            {
                m_parentInstrument.IndicatorMgr.SyncDependentIndicators(ID, IndicatorDependencyType.EnablePosition);
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public void CalculateAvailableStateAndEnabledPosition(PediatricGroup pediatricGroup)
        {
            CalculateAvailableStateAndEnabledPosition(true, pediatricGroup);
        }

        public void CalculateAvailableState(PediatricGroup pediatricGroup)
        {
            CalculateAvailableStateAndEnabledPosition(false, pediatricGroup);
        }

        /// <summary>
        /// Raises IndicatorAvailableChanged even when the value does not change, and only then
        /// propagates availability to dependents through the manager.
        /// </summary>
        internal void SetIndicatorAvailable(bool value)
        {
            IsIndicatorAvailable = value;
            if (IndicatorAvailableChanged != null)
            {
                IndicatorAvailableChanged(this, EventArgs.Empty);
            }

            //Sync dependent indicator's availability
            m_parentInstrument.IndicatorMgr.SyncDependentIndicators(ID, IndicatorDependencyType.AvailableState);
        }

        protected void SetIsIndicatorAvailableProperty(bool value)
        {
            SetIndicatorAvailable(value);
        }

        /// <summary>
        /// True if any of the four conditions holds: the remote or cell-phone adjustment is at
        /// position 1, or one of the two app-based feature checks passes. An adjustment the indexer
        /// returns as null counts as off. Passing false drops both app-based checks, so only the
        /// two adjustments decide.
        /// </summary>
        protected bool RemoteControlEnabled(bool includeTruLinkAppAsRemote = true)
        {
            IInstrumentAdjustment cellPhone = m_parentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
            IInstrumentAdjustment remote = m_parentInstrument.Adjustments["RemoteControlEnabled"];

            return (remote != null && remote.Position == 1)
                || (cellPhone != null && cellPhone.Position == 1)
                || (includeTruLinkAppAsRemote && m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TruLinkAppAsRemoteControl))
                || (includeTruLinkAppAsRemote && (m_parentInstrument.Has(AudiologyFeature.MobileRemote) && m_parentInstrument.Has(AudiologyFeature.AdministerTruLinkApp)));
        }

        /// <summary>
        /// A missing DTMFVolumeControlEnabled adjustment counts as disabled; otherwise only
        /// position 1 means enabled.
        /// </summary>
        protected bool T2Enabled()
        {
            if (m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"] == null)
            {
                return false;
            }
            else
            {
                return (m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"].Position == 1);
            }
        }

        /// <summary>
        /// Delegates entirely to the instrument's volume control manager.
        /// </summary>
        private bool AtLeastOneAdjustmentIsEnabledToMoveTheVC()
        {
            return m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled;
        }

        #endregion Public Methods

        /// <summary>
        /// Idempotent: the first call runs PerformDispose, and later calls return early through
        /// _disposing or Disposed.
        /// </summary>
        public void Dispose()
        {
            if (_disposing || Disposed)
            {
                return;
            }

            _disposing = true;

            PerformDispose();
        }

        /// <summary>
        /// Removes exactly the handlers BindEvents added, from whichever adjustments are non-null
        /// now. An override that skips the base call leaves them attached and Disposed false.
        /// </summary>
        protected virtual void PerformDispose()
        {
            if (Frequency != null)
            {
                Frequency.PerformanceStringChanged -= Freq_PerformanceStringChanged;
                Frequency.PositionChangeAttempted -= Freq_PositionChangeAttempted;
                Frequency.IsMaxChanged -= OnIsMaxChanged;
                Frequency.IsMinChanged -= OnIsMinChanged;
            }

            if (Level != null)
            {
                Level.PerformanceStringChanged -= Level_PerformanceStringChanged;
                Level.PositionChangeAttempted -= Level_PositionChangeAttempted;
                Level.IsMaxChanged -= OnIsMaxChanged;
                Level.IsMinChanged -= OnIsMinChanged;
            }

            // Set last, so Disposed reads true only after every handler has been detached.
            Disposed = true;
        }
    }
}
