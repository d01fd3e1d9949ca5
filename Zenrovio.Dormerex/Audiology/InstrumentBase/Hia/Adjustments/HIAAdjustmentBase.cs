using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Base class of the HIA adjustments. A position set from outside (the Position property)
    /// reaches <see cref="OnSetPositionExternally"/>; a position set by the instrument or by other
    /// adjustments (<see cref="SetPositionInternally"/>) reaches <see cref="OnSetPositionInternally"/>.
    /// <see cref="SyncPositionWithParameters(bool)"/> moves the position to the firmware parameters.
    /// </summary>
    public abstract class HIAAdjustmentBase : AdjustmentBase, IAdjustmentBase
    {
        private Model m_subscribedModel;

        #region Position

        /// <summary>
        /// Moves the position to match the firmware parameters. When trusted, the parameter values
        /// are taken as they are; otherwise the adjustment may write them again.
        /// </summary>
        public void SyncPositionWithParameters(bool trusted)
        {
            OnSyncPositionWithParameters(trusted);
        }

        /// <summary>
        /// Trusted sync: the parameters are taken as they are.
        /// </summary>
        public void SyncPositionWithParameters()
        {
            SyncPositionWithParameters(true);
        }

        /// <summary>
        /// Sets the position and lets the adjustment write its own parameters, without the
        /// changes that a user's change makes to other adjustments.
        /// </summary>
        public void SetPositionInternally(int newPosition)
        {
            int oldPosition = m_position;
            int validPosition = EnsureValidNewPosition(newPosition);
            AdjustmentPositionChangeAttemptedEventArgs e = new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, validPosition);
            m_position = validPosition;
            OnSetPositionInternally(e);
            PositionSetInternally(e);
        }

        /// <summary>
        /// Sets the position alone: the parameters already hold the values of the new position.
        /// </summary>
        public void SetPositionInternallyWithoutParameterChanges(int newPosition)
        {
            int oldPosition = m_position;
            int validPosition = EnsureValidNewPosition(newPosition);
            m_position = validPosition;
            PositionSetInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, validPosition));
        }

        /// <summary>
        /// Tells the listeners of a position that was set by other means (e.g. a best fit that
        /// ran with the events suppressed); neither this adjustment's parameters nor other
        /// adjustments are touched.
        /// </summary>
        public void SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            PositionSetInternally(e);
        }

        /// <summary>
        /// While true, position, IsMax and IsMin changes raise no events and open no undo
        /// transaction.
        /// </summary>
        public bool SuppressPositionChangeAttemptedEvent
        {
            get { return m_suppressPositionChangeAttemptedEvent; }
            set { m_suppressPositionChangeAttemptedEvent = value; }
        }

        /// <summary>
        /// The position a paired (ear to ear) adjustment takes from this one.
        /// </summary>
        public virtual int EarToEarPsuedoChildAdjustmentPosition()
        {
            return Position;
        }

        protected override void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            OnSetPositionExternally(e);
            base.OnPositionChangeAttempted(e);
        }

        private void PositionSetInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (m_parentInstrument is AudiologyInstrumentBase)
            {
                // Records the change and tells the listeners, as a change from outside does.
                base.OnPositionChangeAttempted(e);
            }
            else
            {
                m_position = e.NewPosition;
            }
            if (e.NewPosition != e.OldPosition)
            {
                OnRecalculateIsMax();
                OnRecalculateIsMin();
            }
        }

        protected virtual void OnSyncPositionWithParameters(bool trusted)
        {
        }

        protected virtual void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        protected virtual void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        #endregion

        #region Enabled

        /// <summary>
        /// Lets the instrument, its memories and other adjustments enable or disable this one.
        /// </summary>
        public void SetEnabledInternal(bool isEnabled)
        {
            SetEnabled(isEnabled);
        }

        #endregion

        #region Parent instrument

        IAudiologyInstrument IAdjustmentBase.ParentInstrument
        {
            get { return m_parentInstrument; }
        }

        protected HIAInstrument HIAParentInstrument
        {
            get { return (HIAInstrument)m_parentInstrument; }
        }

        protected static HIAInstrument getHIAInstrument(IAudiologyInstrument instrument)
        {
            return (HIAInstrument)instrument;
        }

        /// <summary>
        /// Gives the instrument to the base class and follows its model's changes.
        /// </summary>
        protected void PassInstrumentToBaseClass(IAudiologyInstrument parentInstrument)
        {
            UnsubscribeModel();
            SetParentInstrument(parentInstrument);
            if (parentInstrument != null && parentInstrument.Model != null)
            {
                m_subscribedModel = parentInstrument.Model;
                m_subscribedModel.ModelChanged += Model_ModelChanged;
            }
        }

        /// <summary>
        /// Stops following the instrument given and unsets the parent instrument.
        /// </summary>
        protected void DetachInstrumentFromBaseClass(IAudiologyInstrument parentInstrument)
        {
            if (parentInstrument != null && ReferenceEquals(m_subscribedModel, parentInstrument.Model))
            {
                UnsubscribeModel();
            }
            UnSetParentInstrument();
        }

        /// <summary>
        /// Called when the model of the parent instrument changed for the memory index given.
        /// </summary>
        protected virtual void OnModelChanged(int memoryIndexAffected)
        {
        }

        private void UnsubscribeModel()
        {
            if (m_subscribedModel != null)
            {
                m_subscribedModel.ModelChanged -= Model_ModelChanged;
                m_subscribedModel = null;
            }
        }

        private void Model_ModelChanged(object sender, ModelChangedEventArgs e)
        {
            OnModelChanged(e.MemoryIndexAffected);
        }

        protected override void PerformDispose()
        {
            UnsubscribeModel();
            base.PerformDispose();
        }

        #endregion

        #region AdjustmentBase

        public override string PerformanceString
        {
            get { return m_performanceString; }
        }

        public override string[] PerformanceStringList
        {
            get { return m_performanceStringList; }
        }

        public override void BeginMinMaxMeasurement()
        {
            m_minMaxMeasurementInProgress = true;
        }

        public override void EndMinMaxMeasurement()
        {
            m_minMaxMeasurementInProgress = false;
        }

        /// <summary>
        /// Position 0 is the max end of the taper.
        /// </summary>
        public override void SetToMax()
        {
            Position = 0;
        }

        public override void SetToMin()
        {
            Position = m_taper.Count - 1;
        }

        #endregion
    }
}
