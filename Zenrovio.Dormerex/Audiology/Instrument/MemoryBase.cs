namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;
    using Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands;
    using Zenrovio.Dormerex.Audiology.Instrument.Services;

    /// <summary>
    /// Represents the base implementation of the <see cref="IMemory"/> interface.
    /// </summary>
    public abstract class MemoryBase : IMemory
    {
        private readonly Channels m_channels;
        private readonly MemoryAdjustments m_adjustments;
        private readonly MultiAdjustments m_multiAdjustments;
        private readonly Bands m_bands;
        private MemoryEnvironment m_memoryEnvironment = MemoryEnvironment.Normal;
        private MemoryEnvironment m_TargetMemoryEnvironment = MemoryEnvironment.Normal;
        private bool m_enabled;
        private double m_keymarValue;
        private double m_freefieldValue;
        private EnvironmentItem[] m_starNormalEnvironmentItems = new EnvironmentItem[] { null };
        protected FeedbackCancellationState m_feedbackCancellationState;
        protected FrequencyTranslation m_frequencyTranslation;
        protected ISelfLearning m_selfLearning;
        protected IDirectionalityManager m_directionalityManager;
        private const string STAR_NORMAL_SUFFIX = "Star";
        private const string AUTOMATIC_SUFFIX = "Automatic";
        private const string AUTOCOIL_SUFFIX = "Autocoil";

        protected Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands.MemoryBaseEnvironmentSettingsHelper _environmentSettings =
            new Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands.MemoryBaseEnvironmentSettingsHelper();

        protected IAudiologyInstrument m_parentInstrument;
        protected int m_memoryIndex;
        protected int m_crossoverCount;
        protected bool _isCustomMemory;
        protected bool _isAutoStreamingMemory;

        protected MemoryBase()
        {
            m_channels = new Channels();
            m_adjustments = new MemoryAdjustments();
            m_multiAdjustments = new MultiAdjustments();
            m_bands = new Bands();
            m_enabled = true;
            this.Visible = true;
        }

        protected abstract string GetSerializedMemoryDataForCopyFrom();

        protected abstract void SetSerializedMemoryDataForCopyTo(string serializationData);

        protected abstract void OnCopyTo(int destMemoryIndex);

        protected abstract void OnCopyParametersToMemoryIndex(int destMemoryIndex, IEnumerable<Zenrovio.Dormerex.Engineering.Firmware.ParameterState> additionalParameters);

        protected abstract void OnMoveTo(int destMemoryIndex);

        protected abstract void SetTelephoneBeepToneParametersOnOrOff(bool turnSwitchOn);
        protected abstract void SetEnvironmentListEnabledProperty(EnvironmentItem[] envArray);

        public abstract void LoadParameters(IEnumerable<Zenrovio.Dormerex.Engineering.Firmware.ParameterState> parametersToLoad);
        public abstract string CurrentSettings { get; }
        public abstract float VirtualVolumeControlReserveGain { get; }

        public abstract void ApplyAdjacentChannelConstraint();

        protected void SetMemoryEnvironmentWithoutFiringOffsettingCode_ForSubclassesOnly(
                MemoryEnvironment newMemoryEnvironment)
        {
            this.SetMemoryEnvironmentWithoutFiringOffsettingCode_Private(newMemoryEnvironment, false);
        }

        protected void SyncMemoryEnvironment()
        {
            this.SyncMemoryEnvironment_Private(false);
        }

        /// <summary>
        /// Syncs every memory first and fires the events afterwards. This way a listener never sees
        /// a memory that has changed while later memories still hold stale environments. The old
        /// values are recorded before each sync so the events can report them.
        /// </summary>
        protected void SyncAllMemoryEnvironmentsAtOnce()
        {
            List<Zenrovio.Dormerex.Audiology.Instrument.MemoryBase> memoriesWithChanges =
                new List<Zenrovio.Dormerex.Audiology.Instrument.MemoryBase>();
            Dictionary<MemoryBase, MemoryEnvironment> oldEnvironments =
                new Dictionary<MemoryBase, MemoryEnvironment>(m_parentInstrument.Memories.Count);

            foreach (MemoryBase memory in m_parentInstrument.GetAllMemories())
            {
                oldEnvironments.Add(memory, memory.MemoryEnvironment);

                // Passing true holds back the events, which are fired in the second loop.
                if (memory.SyncMemoryEnvironment_Private(true))
                {
                    memoriesWithChanges.Add(memory);
                }
            }

            foreach (MemoryBase memory in memoriesWithChanges)
            {
                memory.OnMemoryEnvironmentPartiallyChanged(
                    memory, memory.MemoryEnvironment, oldEnvironments[memory]);
                memory.OnMemoryEnvironmentChanged(
                    memory, memory.MemoryEnvironment, oldEnvironments[memory]);
            }
        }

        protected void UpdateAcousticInput(MemoryEnvironment sourceMemoryEnvironment, MemoryEnvironment targetMemoryEnvironment)
        {
            // Thresholds are updated only when the instrument has NonAcousticInput and the switch
            // crosses between acoustic and non-acoustic input.
            if (this.ParentInstrument.Has(AudiologyFeature.NonAcousticInput) && targetMemoryEnvironment.IsNonAcousticEnvironment() != sourceMemoryEnvironment.IsNonAcousticEnvironment())
            {
                this.UpdateThresholds(targetMemoryEnvironment);
            }
        }

        /// <summary>
        /// Pass environment data to this method for it to be reported in <see cref="MemoryBase.DirectivityIndexFreefield"/> and 
        /// <see cref="MemoryBase.DirectivityIndexKeymar"/>
        /// </summary>
        /// <param name="keymarValue">Keymar environment data</param>
        /// <param name="freefieldValue">Freefield environment data</param>
        protected void SetDirectivityIndexValues(double keymarValue, double freefieldValue)
        {
            // The event fires only when one of the two values actually changes.
            if (m_freefieldValue != freefieldValue || keymarValue != m_keymarValue)
            {
                m_freefieldValue = freefieldValue;
                m_keymarValue = keymarValue;
                this.DirectivityIndexesChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Do not call, used only by the derived Memory classes
        /// </summary>
        /// <param name="sourceMemoryIndex">Source Memory Index</param>
        /// <returns>List of FittingMda numbers that are specific to the current memory</returns>
        protected IList<int> GetFittingMDAMemorySpecificFields(int sourceMemoryIndex)
        {
            return ((FittingMdaBase)m_parentInstrument.FittingMDA).GetFittingMDAMemorySpecificFields(sourceMemoryIndex);
        }

        /// <summary>
        /// Do not call, used only by the derived Memory classes
        /// </summary>
        /// <param name="destMemoryIndex">Destination Memory Index</param>
        /// <param name="state">State being set into the FittingMda which to use on the Destination memory index</param>
        protected void SetFittingMDAMemorySpecificFields(int destMemoryIndex, IList<int> state)
        {
            ((FittingMdaBase)m_parentInstrument.FittingMDA).SetFittingMDAMemorySpecificFields(destMemoryIndex, state);
        }

        /// <summary>
        /// A place for making the necessary changes to the 'indicator' for a given memory.
        /// This is especially necessary when the memory is offsetted, since the indicator
        /// needs to show this by it's tone configurations.
        /// </summary>
        /// <param name="newEnvironment">The new MemoryEnvironment that was just set</param>
        /// <param name="oldEnvironment">The previous MemoryEnvironment</param>
        protected virtual void SetIndicatorOnMemoryEnvironmentChange(MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
        }

        #region IMemory Members
        /// <summary>
        /// Returns a command object that defines how a gain control change on a memory should adjust that memory.
        /// <see cref="IGainControlConstraintSuppressor"/> is the command that should be returned by this method.
        /// </summary>
        /// <returns>Returns null when not implemented.</returns>
        public virtual IGainControlConstraintSuppressor GetGainControlConstraintSuppressor()
        {
            return null;
        }

        public virtual void UpdateThresholds(MemoryEnvironment memoryEnvironment)
        {
        }

        public virtual void CorrectThresholds()
        {
        }

        protected virtual void SetEnabled(bool newValue)
        {
            if (newValue != m_enabled)
            {
                m_enabled = newValue;
                this.EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void SetEnviromentFinalActions(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool isTargetMatchInProgress)
        {
            // Let inheritors provide the behavior.
        }

        protected virtual void PerformFeatureMemoryEnvironmentActions(bool isTargetMatch)
        {
        }

        #endregion

        /// <summary>
        /// Gets the crossover count.
        /// </summary>
        public int CrossoverCount
        {
            get { return m_crossoverCount; }
        }	

        /// <summary>
        /// Gets the memory index of the memory.
        /// </summary>
        public int MemoryIndex
        {
            get { return m_memoryIndex; }
        }

        /// <summary>
        /// Gets whether the memory is a custom memory.
        /// </summary>
        public bool IsCustomMemory
        {
            get { return _isCustomMemory; }
        }

        /// <summary>
        /// Gets whether the memory is an autostreaming memory.
        /// </summary>
        public bool IsAutoStreamingMemory
        {
            get { return this._isAutoStreamingMemory; }
        }

        /// <summary>
        /// Gets a reference to the parent instrument.
        /// </summary>
        public IAudiologyInstrument ParentInstrument
        {
            get { return m_parentInstrument; }
        }

        #region MemoryEnvironment
        /// <summary>
        /// Gets or sets the <see cref="MemoryEnvironment"/>.
        /// </summary>
        /// <remarks>In the setter, the new environment is set using the star normal memory as the source memory.</remarks>
        public MemoryEnvironment MemoryEnvironment
        {
            get
            {
                return m_memoryEnvironment;
            }

            set
            {
                // The setter always uses the star Normal memory as the source. If no memory is
                // Normal, FindStarNormalMemoryIndex throws before anything changes.
                SetEnvironment(value, this.FindStarNormalMemoryIndex());
            }
        }
        /// <summary>
        /// Determines if the memory is currently in a telephony environment.
        /// </summary>
        /// <returns>True if in telephony memory and false otherwise.</returns>
        public bool IsSetToE2EPhoneStreamingConfiguration()
        {
            // The memory counts as being in an E2E phone streaming configuration when the
            // adjustment exists and its position is anything other than 0.
            return (this.Adjustments["E2EPhoneStreamingMode"] != null && this.Adjustments["E2EPhoneStreamingMode"].Position != 0);
        }

        /// <summary>
        /// Verifies the input <see cref="MemoryEnvironment"/> is supported by ProgramMemory.  
        /// If not, switch it to a valid memory environment.
        /// </summary>
        /// <param name="environment">Environment to verify</param>
        /// <returns>Environment in a valid setting</returns>
        public MemoryEnvironment EnsureValidMemoryEnvironment(MemoryEnvironment environment)
        {
            EnvironmentItem[] environmentItems = GetEnvironmentList();

            // if the environment in the desired state is invalid, switch it back to something that isn't.
            if (environmentItems.All(e => e.MemoryEnvironment != environment))
            {
                if (environmentItems.Length == 1)
                {
                    environment = environmentItems[0].MemoryEnvironment;
                }
                else if (environmentItems.Any(e => e.MemoryEnvironment == MemoryEnvironment.Normal))
                {
                    environment = MemoryEnvironment.Normal;
                }
                else if (environmentItems.Any(e => e.MemoryEnvironment == MemoryEnvironment.Unused))
                {
                    environment = MemoryEnvironment.Unused;
                }
                else
                {
                    environment = environmentItems.First().MemoryEnvironment;
                }
            }

            return environment;
        }

        /// <summary>
        /// Sets the MemoryEnvironment field by passing it through the EnsureValidMemoryEnvironment
        /// function, without going through the MemoryEnvironment setter.
        /// </summary>
        public void CreateInitialMemoryEnvironmentState()
        {
            m_memoryEnvironment = EnsureValidMemoryEnvironment(m_memoryEnvironment);
        }

        /// <summary>
        /// Gets the memory environment type.
        /// </summary>
        public MemoryEnvironmentType MemoryEnvironmentType
        {
            get { return MemoryEnvironment.GetMemoryEnvironmentType(); }
        }

        public MemoryEnvironment TargetMemoryEnvironment
        {
            get { return m_TargetMemoryEnvironment; }
            set { m_TargetMemoryEnvironment = value; }
        }
        #endregion

        #region IMemory Members

        /// <summary>
        /// Gets the channels for this memory.
        /// </summary>
        public Channels Channels
        {
            get { return m_channels; }
        }

        /// <summary>
        /// Gets the adjustments for this memory.
        /// </summary>
        public MemoryAdjustments Adjustments
        {
            get { return m_adjustments; }
        }

        /// <summary>
        /// Gets the multi adjustments for this memory.
        /// </summary>
        public MultiAdjustments MultiAdjustments
        {
            get { return m_multiAdjustments; }
        }

        /// <summary>
        /// Gets a collection of all the bands in this memory
        /// </summary>
        public Bands Bands
        {
            get { return m_bands; }
        }

        /// <summary>
        /// Gets the FeedbackCancellationState of this memory for MECO.
        /// </summary>
        public FeedbackCancellationState FeedbackCancellationState
        {
            get
            {
                return m_feedbackCancellationState;
            }
        }

        /// <summary>
        /// The field is assigned even when the state does not change. The event fires only when the
        /// state differs.
        /// </summary>
        protected void SetFeedbackCancellationStateAndFireEvent(FeedbackCancellationState fbcState)
        {
            FeedbackCancellationState oldState = this.FeedbackCancellationState;
            m_feedbackCancellationState = fbcState;
            if (fbcState != oldState)
            {
                this.FeedbackCancellationStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the frequency translation object.
        /// </summary>
        public IFrequencyTranslation FrequencyTranslation
        {
            get { return m_frequencyTranslation; }
        }

        /// <summary>
        /// Gets and sets the SelfLearning instance.
        /// </summary>
        public ISelfLearning SelfLearning
        {
            get
            {
                return m_selfLearning;
            }
            set
            {
                m_selfLearning = value;
            }
        }

        protected void SetFrequencyTranslation(FrequencyTranslation freqTranslation)
        {
            m_frequencyTranslation = freqTranslation;
        }

        public void SetDirectionalityManager(IDirectionalityManager directionalityManager)
        {
            m_directionalityManager = directionalityManager;
        }
        /// <summary>
        /// Gets the directionality manager.
        /// </summary>
        public IDirectionalityManager DirectionalityManager
        {
            get
            {
                return m_directionalityManager;
            }
        }

        /// <summary>
        /// Copies all of the state information from this memory.
        /// </summary>
        /// <param name="destMemoryIndex">Destination memory index</param>
        public void CopyTo(int destMemoryIndex)
        {
            if (m_memoryIndex == destMemoryIndex)
            {
                return;
            }

            if (ParentInstrument == null)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionParentInstrumentNullOnCopyTo));
            }

            if (ParentInstrument.GetMemory(destMemoryIndex) == null)
            {
                // The message shows the memory number counting from 1, so index 2 is shown as
                // memory 3.
                throw new CopyMoveMemoryException(string.Format(
                    CultureInfo.CurrentCulture,
                    AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionDestinationMemoryNonExistant),
                    (destMemoryIndex + 1)));
            }

            CheckMemoryMoveAndCopyActionRules(ParentInstrument, this, destMemoryIndex);
            this.ValidateMemoryCopyOperation(this.MemoryEnvironment, ParentInstrument, destMemoryIndex);

            if (m_parentInstrument != null)
            {
                using (m_parentInstrument.BeginAdjustmentChangeTransaction())
                {
                    ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionBegin("Memory Copy");
                    try
                    {
                        this.OnCopyTo(destMemoryIndex);
                    }
                    finally
                    {
                        ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionEnd();
                    }
                }
            }
        }

        public void CopyParametersTo(int destMemoryIndex, IEnumerable<Zenrovio.Dormerex.Engineering.Firmware.ParameterState> additionalParameters)
        {
            this.OnCopyParametersToMemoryIndex(destMemoryIndex, additionalParameters);
        }

        /// <summary>
        /// Memory 0 cannot receive an E2E phone streaming memory. Under one-way linking, no linked
        /// memory can be a destination.
        /// </summary>
        private void CheckMemoryMoveAndCopyActionRules(IAudiologyInstrument instrument, IMemory sourceMemory, int destMemoryIndex)
        {
            if (destMemoryIndex == 0 && sourceMemory.IsSetToE2EPhoneStreamingConfiguration())
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.MovingE2ETeleMemoryToMem0IllegalException));
            }

            if ((instrument.Memories.LinkedMemories.Any(memory => memory.MemoryIndex == destMemoryIndex)) 
                && instrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle == MemoryLinkingStyle.OneWay)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionLinkedMemory));
            }
        }

        /// <summary>
        /// Every memory between the source and the destination shifts by one place. Each of them is
        /// validated against its new index before anything moves. Example: moving 3 to 1 checks
        /// memory 2 going to 3 and memory 1 going to 2.
        /// </summary>
        public void MoveTo(int destMemoryIndex)
        {
            if (ParentInstrument == null)
            {
                throw new AudiologyException("Parent instrument must not be null during a memory move.");
            }

            CheckMemoryMoveAndCopyActionRules(ParentInstrument, this, destMemoryIndex);
            this.ValidateMemoryMoveOperation(this.MemoryEnvironment, ParentInstrument, destMemoryIndex);

            if (this.MemoryIndex > destMemoryIndex)
            {
                for (int i = this.MemoryIndex - 1; i >= destMemoryIndex; i--)
                {
                    CheckMemoryMoveAndCopyActionRules(ParentInstrument, ParentInstrument.GetMemory(i), i + 1);
                    this.ValidateMemoryMoveOperation(ParentInstrument.GetMemory(i).MemoryEnvironment, ParentInstrument, (i + 1));
                }
            }
            else
            {
                for (int i = this.MemoryIndex + 1; i <= destMemoryIndex; i++)
                {
                    CheckMemoryMoveAndCopyActionRules(ParentInstrument, ParentInstrument.GetMemory(i), i - 1);
                    this.ValidateMemoryMoveOperation(ParentInstrument.GetMemory(i).MemoryEnvironment, ParentInstrument, (i - 1));
                }
            }

            using (m_parentInstrument.BeginAdjustmentChangeTransaction())
            {
                ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionBegin("Memory Move");
                try
                {
                    OnMoveTo(destMemoryIndex);
                }
                finally
                {
                    ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionEnd();
                }
            }
        }
        #endregion

        #region Keymar/Freefield
        /// <summary>
        /// Gets the directivity index Keymar
        /// </summary>
        public double DirectivityIndexKeymar
        {
            get { return m_keymarValue; }
        }

        /// <summary>
        /// Gets the directivity index Freefield
        /// </summary>
        public double DirectivityIndexFreefield
        {
            get { return m_freefieldValue; }
        }
        #endregion

        #region IMemory Members

        /// <summary>
        /// Fires whenever the Memory's EnabledProperty changes.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Fires before the memory environment changes.
        /// </summary>
        public event MemoryEnvironmentChangeEventHandler MemoryEnvironmentChanging;

        private void OnMemoryEnvironmentIsChanging(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            if (this.MemoryEnvironmentChanging != null)
            {
                this.MemoryEnvironmentChanging(memory, newEnvironment, oldEnvironment);
            }
        }

        /// <summary>
        /// Fires while the memory environment changes, before the MemoryEnvironmentChanged event.
        /// </summary>
        public event MemoryEnvironmentChangeEventHandler MemoryEnvironmentPartiallyChanged;
        private void OnMemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            if (this.MemoryEnvironmentPartiallyChanged != null)
            {
                this.MemoryEnvironmentPartiallyChanged(memory, newEnvironment, oldEnvironment);
            }
        }

        /// <summary>
        /// Fires when the memory environment changes after all processing in MemoryBase.SetEnvironment
        /// </summary>
        public event MemoryEnvironmentChangeEventHandler MemoryEnvironmentChanged;
        private void OnMemoryEnvironmentChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            if (this.MemoryEnvironmentChanged != null)
            {
                this.MemoryEnvironmentChanged(memory, newEnvironment, oldEnvironment);
            }
        }

        public event EventHandler FeedbackCancellationStateChanged;

        /// <summary>
        /// Fires when set of either keymar or freefield changes.
        /// </summary>
        public event EventHandler DirectivityIndexesChanged;

        /// <summary>
        /// Gets whether the memory is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
        }
        #endregion

        /// <summary>
        /// Gets whether the memory should show.
        /// </summary>
        public bool Visible { get; protected set; }

        public EnvironmentItem[] GetEnvironmentList()
        {
            // Monaural circuits offer star Normal on memory 0 and only Normal on every other
            // memory.
            if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitIsMonaural))
            {
                if (this.MemoryIndex == 0)
                {
                    EnvironmentItem[] environmentList = this.GetStarNormalEnvironmentList();
                    SetEnvironmentListEnabledProperty(environmentList);
                    return environmentList;
                }
                else
                {
                    EnvironmentItem[] environmentList = new EnvironmentItem[] { 
                    new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal))};
                    SetEnvironmentListEnabledProperty(environmentList);
                    return environmentList;
                }
            }
            else if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CircuitIsBinaural))
            {
                // The memory could have the wrong setting - the hardware wouldn't have a problem with it, but we
                // don't want people to change the memory using the menu.
                if (ParentInstrument.Memories.LinkedMemories.Contains(this) && ParentInstrument.Memories.LinkedMemories.Count > 1
                    && ((ParentInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle != MemoryLinkingStyle.OneWay) 
                    || MemoryIndex == ParentInstrument.FindStarNormalMemoryIndex()))
                {

                    EnvironmentItem[] environmentList = GetCurrentMemoryEnvironmentList();
                    SetEnvironmentListEnabledProperty(environmentList);
                    return environmentList;
                }

                if (this.MemoryIndex == 0)
                {
		            EnvironmentItem[] environmentList = this.GetStarNormalEnvironmentList();
                    SetEnvironmentListEnabledProperty(environmentList);
                    return environmentList;
                }
                else if (this.MemoryIndex == 1)
                {
                    if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeTelephone) &&
                        !ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil))
                    {
                        EnvironmentItem[] environmentList = new EnvironmentItem[] { 
                        new EnvironmentItem(MemoryEnvironment.AutoTelephone, GetLocalStringForEnvironment(MemoryEnvironment.AutoTelephone)), 
                        new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused))};
                        SetEnvironmentListEnabledProperty(environmentList);
                        return environmentList;
                    }
                    else if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil))
                    {
                        EnvironmentItem[] environmentList = new EnvironmentItem[] { 
                        new EnvironmentItem(MemoryEnvironment.Autocoil, GetLocalStringForEnvironment(MemoryEnvironment.Autocoil)), 
                        new EnvironmentItem(MemoryEnvironment.AutoTelephone, GetLocalStringForEnvironment(MemoryEnvironment.AutoTelephone)),
                        new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused))};
                        SetEnvironmentListEnabledProperty(environmentList);
                        return environmentList;
                    }
                    else
                    {
                        // A binaural circuit must define either telephone or coil for the primary
                        // memory. Any other combination throws.
                        throw new AudiologyException("Unknown two memory circuit configuration");
                    }
                }
                // This hack here allows us to force the non-visible memory to be in E2EStream mode.  This is what has to happen
                // to put the memory in the mode we need it to be in.
                else if (this.MemoryIndex == 4 && this.ParentInstrument.Has(AudiologyFeature.EarToEarStreaming))
                {
                    // The list for this memory is returned without calling
                    // SetEnvironmentListEnabledProperty.
                    return new List<EnvironmentItem>() { new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused)), 
                         new EnvironmentItem(MemoryEnvironment.EarToEarStream, GetLocalStringForEnvironment(MemoryEnvironment.EarToEarStream)) }.ToArray();
                }
                else
                {
                    if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeTelephone) &&
                        !ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil))
                    {
                        EnvironmentItem[] environmentList = new EnvironmentItem[] { 
                        new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal)) };
                        SetEnvironmentListEnabledProperty(environmentList);
                        return environmentList;
                    }
                    else if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil))
                    {
                        List<EnvironmentItem> environmentList = new List<EnvironmentItem>();
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.Telecoil, GetLocalStringForEnvironment(MemoryEnvironment.Telecoil)));
                        if (ParentInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Unknown &&
                            !(ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsJaguarProductFamily()))
                        {
                            environmentList.Add(new EnvironmentItem(MemoryEnvironment.TelecoilLoop, GetLocalStringForEnvironment(MemoryEnvironment.TelecoilLoop)));
                        }

                        SetEnvironmentListEnabledProperty(environmentList.ToArray());
                        return environmentList.ToArray();
                    }
                    else
                    {
                        throw new AudiologyException("Unknown two memory circuit configuration");
                    }
                }
            }
            else
            {
                // The same linked rule as the binaural branch.
                bool isThisMemoryLinked = ParentInstrument.Memories.LinkedMemories.Contains(this) && ParentInstrument.Memories.LinkedMemories.Count > 1
                            && ((ParentInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle != MemoryLinkingStyle.OneWay) || MemoryIndex == ParentInstrument.FindStarNormalMemoryIndex());

                // 4th M field memory has special handling
                if (this.MemoryIndex == 4)
                {
                    var environmentList = new List<EnvironmentItem>();

                    if(ParentInstrument.Has(AudiologyFeature.OneWayStreamingFromLeftToRight))
                    {
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal)));
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused)));
                    }
                    else if(ParentInstrument.Has(AudiologyFeature.TwoWayStreamingFromLeftToRightAndRightToLeft))
                    {
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.Unused,
                            AudiologyTranslator.GetString(AudiologyStringKeys.MemoryEnvStringEmpty)));
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.EarToEarStream,
                            AudiologyTranslator.GetString(AudiologyStringKeys.MemoryEnvStringStream)));
                    }
                    else if (ParentInstrument.Has(AudiologyFeature.EarToEarStreaming))
                    {
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused)));
                        environmentList.Add(new EnvironmentItem(MemoryEnvironment.EarToEarStream, GetLocalStringForEnvironment(MemoryEnvironment.EarToEarStream)));
                    }

                    SetEnvironmentListEnabledProperty(environmentList.ToArray());
                    // When the memory is linked, only the entry for its current environment is
                    // kept. Enabled flags were set on the full list before this filter.
                    return environmentList
                    .Where(i => !isThisMemoryLinked || (i.MemoryEnvironment == MemoryEnvironment))
                    .ToArray();
                }
                // 5-8th memories have special handling when two way streaming is enabled
                else if (this.MemoryIndex > 4 && this.ParentInstrument.Has(AudiologyFeature.TwoWayStreamingFromLeftToRightAndRightToLeft))
                {
                    var environmentList = new List<EnvironmentItem>();
                    environmentList.Add(new EnvironmentItem(MemoryEnvironment.EarToEarStream, AudiologyTranslator.GetString(AudiologyStringKeys.MemoryEnvStringStreamMemory)));
                    SetEnvironmentListEnabledProperty(environmentList.ToArray());
                    return environmentList.ToArray();
                }
                else if (isThisMemoryLinked)
                {
                    EnvironmentItem[] environmentList = GetCurrentMemoryEnvironmentList();
                    SetEnvironmentListEnabledProperty(environmentList);
                    return environmentList;
                }
            }

            List<EnvironmentItem> returnEnvironmentList = new List<EnvironmentItem>();

            var productFamily = this.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily;
            var productFamilyGroup = this.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup;

            // We need to double check to see we already have the memory set to normal environment. If that is the case
            // everything will be placed in the menu besides any combo environments if we are not on the lowest normal.
            bool currentMemoryIsNormal = CurrentMemoryEnvironmentIsLowestNormal();

            if (currentMemoryIsNormal)
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal, STAR_NORMAL_SUFFIX)));
            }
            else
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal)));
            }

            if (ParentInstrument.Has(AudiologyFeature.PediatricIndicatorSupport))
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Baby, GetLocalStringForEnvironment(MemoryEnvironment.Baby)));
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Toddler, GetLocalStringForEnvironment(MemoryEnvironment.Toddler)));
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.JuniorKid, GetLocalStringForEnvironment(MemoryEnvironment.JuniorKid)));
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.HighSchool, GetLocalStringForEnvironment(MemoryEnvironment.HighSchool)));
            }

            // Music is omitted only for Koala-or-newer families in tiers other than Three, Four
            // and Five.
            if (!(productFamily.IsKoalaOrNewerProductFamily() && !(productFamily.Tier() == ProductTier.Five) && !(productFamily.Tier() == ProductTier.Four) && !(productFamily.Tier() == ProductTier.Three)))
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Music, GetLocalStringForEnvironment(MemoryEnvironment.Music)));
            }

            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Kids1, GetLocalStringForEnvironment(MemoryEnvironment.Kids1, string.Empty)));
            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Kids, GetLocalStringForEnvironment(MemoryEnvironment.Kids)));
            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Voice, GetLocalStringForEnvironment(MemoryEnvironment.Voice, string.Empty)));
            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Adult, GetLocalStringForEnvironment(MemoryEnvironment.Adult, string.Empty)));
            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Personal, GetLocalStringForEnvironment(MemoryEnvironment.Personal, string.Empty)));

            returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Telephone, GetLocalStringForEnvironment(MemoryEnvironment.Telephone)));

            bool firmWareVersionIsLessThanTwo = !FirmwareEnumExtensions.IsGreaterThanOrEqualTo(this.ParentInstrument.Definition.AudiologyInstrumentConfig.Firmware, Firmware.Version2);

            if (!productFamily.IsHydraProductFamily() && !productFamily.IsJaguarProductFamily() && firmWareVersionIsLessThanTwo)
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Pediatric, GetLocalStringForEnvironment(MemoryEnvironment.Pediatric)));
            }
            
            if (this.ParentInstrument.Has(AudiologyFeature.PcStreaming) || this.ParentInstrument.Has(AudiologyFeature.Bluetooth)
                    || ParentInstrument.Has(AudiologyFeature.Hydra))
            {
                if (this.ParentInstrument.CrosBiCrosDeviceType.IsNotPartOfCrosBiCrosSystem())
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.AutoTelecoil, GetLocalStringForEnvironment(MemoryEnvironment.AutoTelecoil)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Directional, GetLocalStringForEnvironment(MemoryEnvironment.Directional)));

                    ProductFamily currentProductFamily = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily;
                    if (currentProductFamily.IsOpalOneProductFamily())
                    {
                        returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.BackTelecoil, GetLocalStringForEnvironment(MemoryEnvironment.BackTelecoil)));
                        returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.BackTelecoilLoop, GetLocalStringForEnvironment(MemoryEnvironment.BackTelecoilLoop)));
                    }

                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaBackTelecoil, GetLocalStringForEnvironment(MemoryEnvironment.ZivaBackTelecoil)));
                }

                if (this.ParentInstrument.Has(AudiologyFeature.Streaming))
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.InductiveSpeech, GetLocalStringForEnvironment(MemoryEnvironment.InductiveSpeech)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaInductiveSpeech, GetLocalStringForEnvironment(MemoryEnvironment.ZivaInductiveSpeech)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.InductiveNoise, GetLocalStringForEnvironment(MemoryEnvironment.InductiveNoise)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaInductiveNoise, GetLocalStringForEnvironment(MemoryEnvironment.ZivaInductiveNoise)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.BackInductiveSpeech, GetLocalStringForEnvironment(MemoryEnvironment.BackInductiveSpeech)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaBackInductiveSpeech, GetLocalStringForEnvironment(MemoryEnvironment.ZivaBackInductiveSpeech)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.BackInductiveNoise, GetLocalStringForEnvironment(MemoryEnvironment.BackInductiveNoise)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaBackInductiveNoise, GetLocalStringForEnvironment(MemoryEnvironment.ZivaBackInductiveNoise)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.LoopInductionSpeech, GetLocalStringForEnvironment(MemoryEnvironment.LoopInductionSpeech)));
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.ZivaLoopInductionSpeech, GetLocalStringForEnvironment(MemoryEnvironment.ZivaLoopInductionSpeech)));
                }
            }

            // Fitting is offered for Group4 and for Group3, except the four listed product family
            // values.
            if ((productFamilyGroup == ProductFamilyGroup.Group3 && (int)productFamily != 758 && (int)productFamily != 759 && (int)productFamily != 958 && (int)productFamily != 959) ||
                productFamilyGroup == ProductFamilyGroup.Group4)
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Fitting, GetLocalStringForEnvironment(MemoryEnvironment.Fitting)));
            }

            if (ParentInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Unknown)
            {
                if (!productFamily.IsHydraProductFamily() && !productFamily.IsJaguarProductFamily() && firmWareVersionIsLessThanTwo)
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Demo, GetLocalStringForEnvironment(MemoryEnvironment.Demo)));
                }
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Data, GetLocalStringForEnvironment(MemoryEnvironment.Data)));
            }

            if (ParentInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Unknown && 
                !ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazOneProductFamily() && 
                !ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazTwoProductFamily() && 
                !ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsHydraProductFamily())
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.WindNoise, GetLocalStringForEnvironment(MemoryEnvironment.WindNoise)));
            }

            if (ParentInstrument.Has(AudiologyFeature.ZivaInstrumentSupport))
            {
                if (!ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsLemurProductFamily() && firmWareVersionIsLessThanTwo)
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Ziva, GetLocalStringForEnvironment(MemoryEnvironment.Ziva)));
                }
            }

            // Memory 0 never gets the telephone, telecoil or autocoil choices. Which of them are
            // offered depends on the adjustments present on memory 0.
            if (this.MemoryIndex != 0)
            {
                if (ParentInstrument.Memories[0].Adjustments.ContainsKey("ATREnabled"))
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.AutoTelephone, GetLocalStringForEnvironment(MemoryEnvironment.AutoTelephone)));
                }

                if (ParentInstrument.Memories[0].Adjustments.ContainsKey("TelecoilEnabled") || ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.IsCBCReceiver)
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Telecoil, GetLocalStringForEnvironment(MemoryEnvironment.Telecoil)));

                    if (ParentInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Unknown &&
                        !(ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsJaguarProductFamily()))
                    {
                        returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.TelecoilLoop, GetLocalStringForEnvironment(MemoryEnvironment.TelecoilLoop)));
                    }
                }
                if (ParentInstrument.Memories[0].Adjustments.ContainsKey("AutocoilEnabled") || ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.IsCBCReceiver)
                {
                    returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Autocoil, GetLocalStringForEnvironment(MemoryEnvironment.Autocoil)));
                }
            }

            if (ParentInstrument.Memories[0].Adjustments.ContainsKey("DirectAudioInput"))
            {
                IAdjustment directAudioIn = ParentInstrument.Memories[0].Adjustments["DirectAudioInput"];

                // Only Pheonix HA can select it's own Direct Audio and only when enabled (not Off)
                if (ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.PhoenixHa)
                {
                    // Only DirectAudioInput positions 0 and 1 offer EnvironmentInput.
                    if ((directAudioIn.Position == 0) || (directAudioIn.Position == 1))
                    {
                        returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.EnvironmentInput, GetLocalStringForEnvironment(MemoryEnvironment.EnvironmentInput)));
                    }
                }
            }

            bool isNewer2_4GhzWirelessFamily = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsPigOrNewerProductFamily()
                && ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Is2_4GhzWirelessProductFamily();

            // If instrument has feature Neo Streaming or Jaguar Streaming is available or Hydra
            if (((ParentInstrument.Has(AudiologyFeature.PcStreaming))
                || (ParentInstrument.Has(AudiologyFeature.Bluetooth))
                || (ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsHydraProductFamily()))
                && !(ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsOpalProductFamily())
                && !isNewer2_4GhzWirelessFamily)
            {
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.EarToEarStream, GetLocalStringForEnvironment(MemoryEnvironment.EarToEarStream)));
            }

            // Memory 0 is never offered Unused.
            if (MemoryIndex != 0)
                returnEnvironmentList.Add(new EnvironmentItem(MemoryEnvironment.Unused, GetLocalStringForEnvironment(MemoryEnvironment.Unused)));

            // set IsEnabled property
            SetEnvironmentListEnabledProperty(returnEnvironmentList.ToArray());
            return returnEnvironmentList.ToArray();
        }

        /// <summary>
        /// The localized name of the memory environment
        /// </summary>
        public string CurrentEnvironmentName
        {
            get
            {
                // This rebuilds the whole list on each read. It returns an empty string when the
                // current environment is not in the list.
                EnvironmentItem[] environments = GetEnvironmentList();

                foreach (EnvironmentItem environment in environments)
                {
                    if (environment.MemoryEnvironment == this.m_memoryEnvironment)
                    {
                        return environment.Name;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Compatibility and the linking rules are checked first. The destination's linked memories
        /// are cleared for the copy and always restored from the saved state, even when the copy
        /// fails.
        /// </summary>
        public void CopyToExternalInstrument(IMemory destMemory)
        {
            if (!AudiologyInstrumentBuilder.AreInstrumentsEligibleForMemoryCopyOperations(ParentInstrument, destMemory.ParentInstrument))
            {
                throw new Exception("Instruments are not compatible for memory copy operations");
            }

            if (((ParentInstrument.Has(AudiologyFeature.PcStreaming)) && (destMemory.ParentInstrument.Has(AudiologyFeature.PcStreaming)))
                || ((this.ParentInstrument.Has(AudiologyFeature.Bluetooth)) && (destMemory.ParentInstrument.Has(AudiologyFeature.Bluetooth)))
                || ((this.ParentInstrument.Has(AudiologyFeature.Hydra)) && (destMemory.ParentInstrument.Has(AudiologyFeature.Hydra))))
            {
                if (ParentInstrument.Memories.LinkedMemories.Count > 0 || destMemory.ParentInstrument.Memories.LinkedMemories.Count > 0)
                {
                    throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionLinkedMemory));
                }
            }

            string linkedMemoriesState = destMemory.ParentInstrument.Memories.LinkedMemories.GetState();
            try
            {
                destMemory.ParentInstrument.Memories.LinkedMemories.Clear();
                this.ValidateMemoryCopyOperation(this.MemoryEnvironment, destMemory.ParentInstrument, destMemory.MemoryIndex);

                AudiologyInstrumentBase destinationInstrument = (AudiologyInstrumentBase)destMemory.ParentInstrument;
                destinationInstrument.OnAdjustmentPositionChangeSequenceStarted();
                try
                {
                    // Source memory is ParentInstrument
                    ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionBegin("Copy");
                    try
                    {
                        // Make sure the source memory environment is set on the destination instrument
                        destMemory.MemoryEnvironment = this.MemoryEnvironment;

                        // And copy these settings to the destination memory
                        ((MemoryBase)destMemory).SetSerializedMemoryDataForCopyTo(this.GetSerializedMemoryDataForCopyFrom());
                        SyncMemoriesPostProcessing(destMemory.MemoryIndex);
                    }
                    finally
                    {
                        ((AudiologyInstrumentBase)ParentInstrument).FireUndoTransactionEnd();
                    }
                }
                finally
                {
                    destinationInstrument.OnAdjustmentPositionChangeSequenceFinished();
                }
            }
            finally
            {
                destMemory.ParentInstrument.Memories.LinkedMemories.SetState(linkedMemoriesState);
            }
        }

        /// <summary>
        /// Do additional processes after memory copy to another instrument
        /// </summary>
        /// <param name="destMemory">Destination memory index</param>
        protected virtual void SyncMemoriesPostProcessing(int destMemory) { }

        /// <summary>
        /// Sets the Memory Environment on a given memory.
        /// </summary>
        /// <param name="memoryEnvironment">Memory Environment that should be set on the memory</param>
        /// <param name="sourceMemoryIndex">The memory to use for all of the state data for the
        /// new memory environment.</param>
        /// <remarks>The sourceMemoryIndex should be the same as the MemoryIndex when the 
        /// MemoryEnvironment is *Normal.  If the MemoryEnvironment being set
        /// is not *Normal, the sourceMemoryIndex should be the memory that the
        /// current memory should copy its normalized state data from.  This is necessary to 
        /// ensure that the new *Normal* states are correctly applied.  For example, a telephone memory, 
        /// quiet memory, and telecoil memory should all use the adjustments of the target *NORMAL* memory as a starting point.
        /// <para>If desired, the value of @see sourceMemoryIndex could point to a custom
        /// memory to copy state data from, but keep in mind that this will result in that memory
        /// becoming non-custom.</para></remarks>
        public void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex)
        {
            SetEnvironment(memoryEnvironment, sourceMemoryIndex, false);
        }

        protected virtual IMemorySetEnvironmentCommand CreateSetEnvironmentCommand() {
            return MemoryBaseCommandBuilder.BuildCommand<IMemorySetEnvironmentCommand>();
        }

        public void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool targetMatchInProgress)
        {
            SetEnvironment(memoryEnvironment, sourceMemoryIndex, targetMatchInProgress, false);
        }

        public void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool targetMatchInProgress, bool isBinauralOperation)
        {
            this.CreateSetEnvironmentCommand().Execute(this, this._environmentSettings, memoryEnvironment, sourceMemoryIndex, targetMatchInProgress, isBinauralOperation);
        }

        public bool IsTargetMatchedOnSetEnvironment(MemoryEnvironment targetMemoryEnvironment)
        {
            return this.CreateSetEnvironmentCommand().IsTargetMatchedOnExecute(targetMemoryEnvironment, this.ParentInstrument);
        }

        /// <summary>
        /// When either side is monaural below a device specific HwLevel, never give the bilateral
        /// adjustment that option.  This is modeled after a number of functions in 
        /// IAudiologyInstrumentExtensions.cs.
        /// </summary>
        /// <param name="inst">The parent instrument that contains the memories.</param>
        protected virtual void UpdateEarToEarEnableAdjustments(IAudiologyInstrument inst)
        {
            return;
        }

        /// <summary>
        /// Determines if the memory is currently in a music environment.
        /// </summary>
        /// <param name="memoryEnvironment">Memory environment to check</param>
        public bool IsMusicMemoryEnvironment(MemoryEnvironment memoryEnvironment)
        {
            if (memoryEnvironment == MemoryEnvironment.Music || memoryEnvironment == MemoryEnvironment.Toddler
                || memoryEnvironment == MemoryEnvironment.JuniorKid || memoryEnvironment == MemoryEnvironment.Baby
                || memoryEnvironment == MemoryEnvironment.HighSchool)
            {
                return true;
            }

            return false;
        }

        #region 2.2.0
        public IAdjustment[] GetSupportedAcousticSignatureAdjustments()
        {
            List<IAdjustment> supportedAdjustmentsList = new List<IAdjustment>();

            string[] names = new string[]
            {
                MemoryBase.NAME_EXPANSION,
                MemoryBase.NAME_QUIETGAINREDUCTION,
                MemoryBase.NAME_WINDNOISEGAINREDUCTION,
                MemoryBase.NAME_MACHINENOISEGAINREDUCTION,
                MemoryBase.NAME_OTHERSPEECHGAINREDUCTION,
                MemoryBase.NAME_NOISEMANAGEMENT,
                MemoryBase.NAME_NOISEONLYGAINREDUCTION,
                MemoryBase.NAME_SINGLEMICNOISEREDUCTION,
                MemoryBase.NAME_MUSICADAPTATION
            };

            foreach (string s in names)
                if (Adjustments[s] != null)
                    supportedAdjustmentsList.Add(Adjustments[s]);

            // Returns null, not an empty array, when none of the adjustments exist.
            return supportedAdjustmentsList.Count > 0 ? supportedAdjustmentsList.ToArray() : null;
        }

        private const string NAME_OTHERSPEECHGAINREDUCTION = "OtherSpeechGainReduction";
        private const string NAME_QUIETGAINREDUCTION = "QuietGainReduction";
        private const string NAME_WINDNOISEGAINREDUCTION = "WindNoiseGainReduction";
        private const string NAME_MACHINENOISEGAINREDUCTION = "MachineNoiseGainReduction";
        private const string NAME_NOISEMANAGEMENT = "NoiseManagement";
        private const string NAME_EXPANSION = "Expansion";
        private const string NAME_NOISEONLYGAINREDUCTION = "NoiseOnlyGainReduction";
        private const string NAME_SINGLEMICNOISEREDUCTION = "SingleMicNoiseReduction";
        private const string NAME_MUSICADAPTATION = "MusicAdaptation";

        public static string TranslateAcousticSignatureAdjustment(IAudiologyInstrument instrument, IAdjustment adjustment)
        {
            if (adjustment == null)
                return string.Empty;
            
            switch (adjustment.Name)
            {
                case MemoryBase.NAME_OTHERSPEECHGAINREDUCTION:   // tendency
                    return LocalizeFeatureName(EnvironmentType.NoiseManagement, instrument);
                case MemoryBase.NAME_QUIETGAINREDUCTION: // tendency
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Quiet);
                case MemoryBase.NAME_WINDNOISEGAINREDUCTION:   // tendency
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Wind);
                case MemoryBase.NAME_MACHINENOISEGAINREDUCTION: // tendency
                    return LocalizeFeatureName(EnvironmentType.MachineNoise, instrument);
                case MemoryBase.NAME_NOISEMANAGEMENT:    // system
                    return LocalizeFeatureName(EnvironmentType.NoiseManagement, instrument);
                case MemoryBase.NAME_EXPANSION:   // system
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Expansion);
                case MemoryBase.NAME_NOISEONLYGAINREDUCTION:    // system
                    return LocalizeFeatureName(EnvironmentType.NoiseOnly, instrument);
                case MemoryBase.NAME_SINGLEMICNOISEREDUCTION:    // system
                    return instrument.GetTranslatedSynonym(Synonyms.SingleMicNoiseReductionSynonym);
                case MemoryBase.NAME_MUSICADAPTATION:    // system
                    return LocalizeFeatureName(EnvironmentType.Music, instrument);
                default:
                    return string.Empty;
            }
        }

        private static string LocalizeFeatureName(EnvironmentType envType, IAudiologyInstrument instrument)
        {
            string sReturn = string.Empty;

            switch (envType)
            {
                case EnvironmentType.Quiet:
                case EnvironmentType.Normal:
                    sReturn = instrument.GetTranslatedSynonym(Synonyms.QuietSynonym);
                    break;
                case EnvironmentType.WindNoise:
                    sReturn = AudiologyTranslator.GetString(AudiologyStringKeys.WindNoise);
                    break;
                case EnvironmentType.MachineNoise:
                    sReturn = instrument.GetTranslatedSynonym(Synonyms.MachineNoiseSynonym);
                    break;
                case EnvironmentType.NoiseManagement:
                    sReturn = instrument.GetTranslatedSynonym(Synonyms.NoiseManagement);
                    break;
                case EnvironmentType.NoiseOnly:
                    sReturn = AudiologyTranslator.GetString(AudiologyStringKeys.Noise);
                    break;
                case EnvironmentType.Music:
                    sReturn = AudiologyTranslator.GetString(AudiologyStringKeys.Music);
                    break;
            }
            return sReturn;
        }

        /// <summary>
        /// Determines whether the memory supports a kneepoint adjustment.
        /// </summary>
        public bool SupportsKneepoint()
        {
            if (this.Adjustments["ThresholdSpectrumType"] != null)
            {
                return this.Adjustments["ThresholdLowFrequencyFlat"] != null || this.Adjustments["ThresholdHighFrequencyFlat"] != null;
            }

            // Threshold low or high frequency flat adjustments, or any channel with LowThreshold,
            // mean the memory supports a kneepoint. When ThresholdSpectrumType exists, only the
            // flat adjustments count.
            if (this.Adjustments["ThresholdLowFrequencyFlat"] != null || this.Adjustments["ThresholdHighFrequencyFlat"] != null)
            {
                return true;
            }

            foreach (IChannel channel in this.Channels)
            {
                if (channel.Adjustments["LowThreshold"] != null)
                {
                    return true;
                }
            }

            return false;
        }

        private string GetLocalStringForEnvironment(MemoryEnvironment environment, string suffix = null, string productFamilyString = null)
        {
            string localSuffix = suffix;

            IMemoryAdjustment e2eBlendMode = Adjustments["E2EPhoneStreamingMode"];
            // The _Streaming suffix is added only for this memory's current environment while
            // E2EPhoneStreamingMode is at position 1.
            if (e2eBlendMode != null && this.MemoryEnvironment == environment && e2eBlendMode.Position == 1)
            {
                localSuffix += "_Streaming";
            }

            string returnValue = Naming.GetEnviromentName(environment, localSuffix, productFamilyString);

            // If no name was found for the suffix, fall back to the name without a suffix.
            if (string.IsNullOrEmpty(returnValue))
            {
                returnValue = Naming.GetEnviromentName(environment, string.Empty, productFamilyString);
            }

            return returnValue;
        }

        private EnvironmentItem[] GetCurrentMemoryEnvironmentList()
        {
            if (this.CurrentMemoryEnvironmentIsLowestNormal())
            {
                return new EnvironmentItem[]{new EnvironmentItem(MemoryEnvironment.Normal,
                    GetLocalStringForEnvironment(MemoryEnvironment.Normal, STAR_NORMAL_SUFFIX))}; 
            }
            else
            {
                return new EnvironmentItem[]{new EnvironmentItem(this.MemoryEnvironment,
                    GetLocalStringForEnvironment(this.MemoryEnvironment))}; 
            }
        }

        private EnvironmentItem[] GetStarNormalEnvironmentList()
        {
            // We only need to fix the *Normal environment IF we ever changed from Star Normal to Normal.    
            // Plus since this function is called very frequently, let's only translate the string once.
            if (m_starNormalEnvironmentItems[0] == null || m_starNormalEnvironmentItems[0].MemoryEnvironment == MemoryEnvironment.Normal)
            {
                m_starNormalEnvironmentItems =
                    new EnvironmentItem[] { new EnvironmentItem(MemoryEnvironment.Normal, GetLocalStringForEnvironment(MemoryEnvironment.Normal, STAR_NORMAL_SUFFIX)) };
            }

            return m_starNormalEnvironmentItems;
        }

        private bool CurrentMemoryEnvironmentIsLowestNormal()
        {
            return m_memoryIndex == this.FindStarNormalMemoryIndex();
        }

        /// <summary>
        /// Scans the design memory list for the first memory with a normal setting, which
        /// becomes the "Star Normal".
        /// </summary>
        internal int FindStarNormalMemoryIndex()
        {
            return this.FindStarNormalMemoryIndex(0);
        }

        /// <summary>
        /// Scans the design memory list for the first memory with a normal setting starting at the
        /// target memory index.  The first Normal one it finds becomes the "Star Normal".
        /// </summary>
        internal int FindStarNormalMemoryIndex(int memoryIndex)
        {
            foreach(IMemory memory in this.ParentInstrument.BaseMemories.Where(i => i.MemoryIndex >= memoryIndex))
            {
                if(memory.MemoryEnvironment == MemoryEnvironment.Normal)
                {
                    return memory.MemoryIndex;
                }
            }
            
            throw new AudiologyException("No *Normal Memory was found.");
        }

        private void ValidateMemoryCopyOperation(MemoryEnvironment memoryEnvironment, IAudiologyInstrument destInstrument, int destMemoryIndex)
        {
            ValidateMemoryOperation(memoryEnvironment, destInstrument, destMemoryIndex, true);
        }

        private void ValidateMemoryMoveOperation(MemoryEnvironment memoryEnvironment, IAudiologyInstrument destInstrument, int destMemoryIndex)
        {
            ValidateMemoryOperation(memoryEnvironment, destInstrument, destMemoryIndex, false);
        }

        private void ValidateMemoryOperation(MemoryEnvironment memoryEnvironment, IAudiologyInstrument destInstrument, int destMemoryIndex, bool isCopyOperation)
        {
            // Memory index 0 can NEVER be any of the memory types listed here.
            if (destMemoryIndex == 0 && memoryEnvironment == MemoryEnvironment.Unused)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionUnusedOnMemoryIndex0));
            }

            if (destMemoryIndex == 0 && memoryEnvironment == MemoryEnvironment.Telecoil)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionTelecoilOnMemoryIndex0));
            }

            if (destMemoryIndex == 0 && memoryEnvironment == MemoryEnvironment.Autocoil)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionAutocoilOnMemoryIndex0));
            }

            if (destMemoryIndex == 0 && memoryEnvironment == MemoryEnvironment.AutoTelephone)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionTelephoneOnMemoryIndex0));
            }

            if (destMemoryIndex == 0 && memoryEnvironment == MemoryEnvironment.TelecoilLoop)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionTelecoilOnMemoryIndex0));
            }

            IAudiologyIdentityMdaV1 idMda = (IAudiologyIdentityMdaV1)destInstrument.IdentityMDA;
            // For a primary aid whose identity MDA is version 1.3 or later, coil support can come
            // either from telecoil support or from the primary memory coil feature. CBC receivers
            // are always exempt from this check.
            if (idMda != null && idMda.IsMinimumVersion(1, 3) && idMda.AidState == AidStateEnum.Primary)
            {
                if (memoryEnvironment == MemoryEnvironment.Telecoil || memoryEnvironment == MemoryEnvironment.TelecoilLoop)
                {
                    if (!destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.SupportsTelecoil) &&
                        !destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil) &&
                        destInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.IsCBCReceiver)
                    {
                        throw new AudiologyException("Illegal attempt to set memory to Telecoil or Telecoil Loop in a device that doesn't support Autocoil or Telecoil in MfgSettings");
                    }
                }
            }
            else
            {
                if (memoryEnvironment == MemoryEnvironment.Telecoil || memoryEnvironment == MemoryEnvironment.TelecoilLoop)
                {
                    if (!destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.SupportsTelecoil) &&
                        destInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.IsCBCReceiver)
                    {
                        throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionTelecoilOnMemIdx0));
                    }
                }
            }

            if (memoryEnvironment == MemoryEnvironment.AutoTelephone && !destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeTelephone))
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionTelephoneOnMemIdxNot0));
            }

            if (memoryEnvironment == MemoryEnvironment.Autocoil &&
                 !destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.PrimaryMemoryCanBeCoil) &&
                 destInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.IsCBCReceiver)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionAutocoilOnMemIdxNot0));
            }

            // Only one memory may hold E2E mode 1, and only one memory may hold mode 2 or 3. The
            // destination's own current value does not count. These rules apply to copies only.
            if ((memoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.Normal &&
                (this.Adjustments["E2EPhoneStreamingMode"] != null && this.Adjustments["E2EPhoneStreamingMode"].Position == 1))
                && isCopyOperation)
            {
                foreach (IMemory memory in destInstrument.BaseMemories)
                {
                    if (memory.MemoryIndex != destMemoryIndex && (memory.Adjustments["E2EPhoneStreamingMode"] != null && memory.Adjustments["E2EPhoneStreamingMode"].Position == 1))
                    {
                        throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMemoryE2EBlendModeFull));
                    }
                }
            }
            if ((memoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.EarToEarStream &&
                (this.Adjustments["E2EPhoneStreamingMode"] != null &&
                (this.Adjustments["E2EPhoneStreamingMode"].Position == 3
                || this.Adjustments["E2EPhoneStreamingMode"].Position == 2)))
                && isCopyOperation)
            {
                foreach (IMemory memory in destInstrument.BaseMemories)
                {
                    if (memory.MemoryIndex != destMemoryIndex && (memory.Adjustments["E2EPhoneStreamingMode"] != null))
                    {
                        if (memory.Adjustments["E2EPhoneStreamingMode"].Position == 3
                            || memory.Adjustments["E2EPhoneStreamingMode"].Position == 2)
                        {
                            throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMemoryE2EBlendModeFull));
                        }
                    }
                }
            }

            // it is illegal to do a copy that would result in having more the one automatic memory, since that would mean having
            // more than one skip memory and there can only be a single skip memory.
            if (memoryEnvironment.IsAutomaticMemoryEnvironment() && isCopyOperation)
            {
                foreach (IMemory memory in destInstrument.Memories)
                {
                    if (memory.MemoryIndex != destMemoryIndex && destInstrument.GetMemory(memory.MemoryIndex).MemoryEnvironment.IsAutomaticMemoryEnvironment())
                    {
                        throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMemoryOnlyOneSkipMemory));
                    }

                } 
            }

            // If we're doing a non-*Normal Copy or Move into a preexisting memory, we need to ensure that
            // operation doesn't produce a configuration where we have zero *Normal memories
            if (isCopyOperation && memoryEnvironment != MemoryEnvironment.Normal)
            {
                int normalMemoryCount = 0;
                bool containsOverWrittenMem = false;
                foreach (IMemory memory in destInstrument.Memories)
                {
                    if (memory.MemoryEnvironment == MemoryEnvironment.Normal)
                    {
                        normalMemoryCount++;
                        if (memory.MemoryIndex == destMemoryIndex)
                        {
                            containsOverWrittenMem = true;
                        }
                    }
                }

                if (containsOverWrittenMem && normalMemoryCount <= 1)
                {
                    throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionInvalidOverwrite));
                }
            }

            bool destLinked = false;
            if (destInstrument.Memories.LinkedMemories.Count > 1
                             && destInstrument.Memories.LinkedMemories.Any(memory => memory.MemoryIndex == destMemoryIndex))
            {
                if (destInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle == MemoryLinkingStyle.TwoWay)
                {
                    destLinked = true;
                }
                else if (destInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle == MemoryLinkingStyle.OneWay &&
                    destInstrument.FindStarNormalMemoryIndex() == destMemoryIndex)
                {
                    destLinked = true;
                }
            }

            if (destLinked)
            {
                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionLinkedMemory));
            }

            bool validCopyDestination = false;
            // The destination memory's own environment list is the final word on whether the
            // environment is allowed there.
            EnvironmentItem[] validDestinationMemoryEnvironments = destInstrument.GetMemory(destMemoryIndex).GetEnvironmentList();
            foreach (EnvironmentItem item in validDestinationMemoryEnvironments)
            {
                if (item.MemoryEnvironment == memoryEnvironment)
                {
                    validCopyDestination = true;
                    break;
                }
            }

            if (!validCopyDestination)
            {
                throw new CopyMoveMemoryException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionNotAllowedInMemory),
                        GetLocalStringForEnvironment(memoryEnvironment),
                        (destMemoryIndex + 1)));
            }

            if (destInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.ZivaSupport))
            {
                validCopyDestination = false;

                validDestinationMemoryEnvironments = destInstrument.GetMemory(destMemoryIndex).GetEnvironmentList();

                foreach (EnvironmentItem item in validDestinationMemoryEnvironments)
                {
                    if (item.MemoryEnvironment == memoryEnvironment)
                    {
                        validCopyDestination = true;
                        break;
                    }
                }

                if (!validCopyDestination)
                {
                    throw new CopyMoveMemoryException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryExceptionNotAllowedInMemory),
                             GetLocalStringForEnvironment(memoryEnvironment),
                            (destMemoryIndex + 1)));
                }
            }
        }
        #endregion

        /// <summary>
        /// Determines whether the memory has the given alert.
        /// </summary>
        /// <param name="alert">The alert to check</param>
        public bool MemoryHasAlert(MemoryAlert alert)
        {
            switch (alert)
            {
                case MemoryAlert.MemoryIntent:
                    return !MemoryBaseCommandBuilder.BuildCommand<ICalculateMemoryIntentCommand>().Execute(this);
                case MemoryAlert.FeedbackCancellation:
                    return FeedbackCancellationState == FeedbackCancellationState.AggressiveFeedback;
                default:
                    throw new System.ArgumentException("Unhandled MemoryAlert in MemoryBase.MemoryHasAlert");
            }
        }

        /// <summary>
        /// Protected implementation of MemoryHasIntent() provided for subclasses to use so that they can
        /// abstract away the need to expose instrument properties on the memory class in order for the memory class
        /// implementation of this method to use it.
        /// </summary>
        protected class CalculateMemoryIntentCommand : ICalculateMemoryIntentCommand {
            public bool Execute(IMemory memoryIndex) {
                return MemoryHasIntent(memoryIndex);
            }

            /// <summary>
            /// If the memory is disabled, the memory does not have intent.
            /// </summary>
            public bool MemoryHasIntent(IMemory memory)
            {
                var instrument = memory.ParentInstrument;

                // It's possible for the memory to be outside the number of visible memories.
                // In this case, the memory doesn't have intent.
                if (memory.MemoryIndex >= instrument.BaseMemories.Count())
                {
                    return false;
                }

                // If it's the first memory, it always has intent.  Otherwise, it may be
                // disabled.
                if (memory.MemoryIndex == 0)
                {
                    return true;
                }

                // Determine the number of enabled memories.  This determines if a user can utilize
                // the memory.
                uint enabledCount = 0;
                foreach (var candidateMemory in instrument.BaseMemories)
                {
                    if (candidateMemory.Enabled)
                    {
                        enabledCount++;
                    }
                }

                // Only allow the accessing of memories if we have at least two, since
                // memory 0 is always enabled.
                if (enabledCount <= 1)
                {
                    return false;
                }
                // Unused memories are not intended.
                else if (memory.MemoryEnvironment == MemoryEnvironment.Unused)
                {
                    return false;
                }
                // We have some automatic memories that are intended to be used for that purpose.
                else if (memory.MemoryEnvironment.IsAutomaticMemoryEnvironment())
                {
                    return true;
                }
                else
                {
                    // We need to handle the case that we have gain bank indicators enabled on either or both of 
                    // the instruments of the same type (right to right, or left to left) with a memory
                    // that is the same and is the same automatic memory environment as its "sibling".  
                    // For instance, Memory 3 (hard button) on the right instrument is set to Telecoil, and the
                    // Memory 3 on the left is telecoil as well.  In this case, because GMR is turned on, 
                    // this memory is also intended on the right as well as the left since it's manually controlled.
                    IAudiologyInstrument otherInstrument = instrument.GetOtherSideInstrument();
                    if (otherInstrument != null)
                    {
                        IMemory otherMemory = otherInstrument.GetMemory(memory.MemoryIndex);
                        if (otherMemory != null)
                        {
                            if (otherMemory.MemoryEnvironment.IsAutomaticMemoryEnvironment())
                            {
                                IInstrumentAdjustment adj = instrument.Adjustments["GMRActiveE2E"];
                                if ((adj != null) && (adj.Position == 1))
                                {
                                    return true;
                                }
                                if (((otherInstrument != null) && (otherInstrument.Adjustments["GMRActiveE2E"] != null)) && (otherInstrument.Adjustments["GMRActiveE2E"].Position == 1))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // This is for bouncing, including from the remote control
                    bool isEnabledForE2EMemoryControl = false;
                    // Index 3 can gain intent from remote control settings or from push-and-hold
                    // switching. When the last memory is excluded from rotation, it loses intent
                    // wherever the wearer's control decides.
                    if (memory.MemoryIndex == 3)
                    {
                        if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PcStreaming))
                        {
                            IInstrumentAdjustment remoteControlSpecialFeature = instrument.Adjustments["RemoteControlSpecialFeature"];
                            IInstrumentAdjustment remoteCellPhoneEnabled = instrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
                            IInstrumentAdjustment remoteControlTypeAdjustment = instrument.Adjustments["RemoteControlType"];
                            IInstrumentAdjustment remoteControlEnabled = instrument.Adjustments["RemoteControlEnabled"];

                            bool isRemoteEnabled =
                                ((remoteControlTypeAdjustment != null) && remoteControlTypeAdjustment.Position == 0)
                                || (remoteCellPhoneEnabled != null) && remoteCellPhoneEnabled.Position == 1;

                            bool isConfigurationForRemote = (remoteControlSpecialFeature != null) && remoteControlSpecialFeature.Position == 4;

                            if (((remoteControlEnabled != null) && remoteControlEnabled.Position == 1) || ((remoteCellPhoneEnabled != null) && (remoteCellPhoneEnabled.Position == 1)))
                            {
                                if (isConfigurationForRemote && isRemoteEnabled)
                                {
                                    return true;
                                }
                            }
                        }

                        IInstrumentAdjustment includeLastMemoryInRotation = instrument.Adjustments["IncludeLastMemoryInRotation"];
                        IInstrumentAdjustment pushAndHoldSwitchMemoriesEnabled = instrument.Adjustments["PushAndHoldSwitchMemoriesEnabled"];
                        if (pushAndHoldSwitchMemoriesEnabled != null && pushAndHoldSwitchMemoriesEnabled.Position == 1)
                        {
                            return true;
                        }
                        if ((includeLastMemoryInRotation != null) && (includeLastMemoryInRotation.Position == 0))
                        {
                            isEnabledForE2EMemoryControl = true;
                        }
                    }
                    if ((otherInstrument != null && otherInstrument.UserControlManager.IsE2EMemoryEnabled) ||
                        ((instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth) ||
                        (instrument.Has(AudiologyFeature.NeuroPower) && instrument.Has(AudiologyFeature.Hydra)))))
                    {
                        bool eitherSideControlsMemory = DetermineIfEitherSideControlsMemory(memory, memory.MemoryIndex);

                        /* 
                         * When one or two instruments with an automatic memory environment they all must be available.
                         *      Left = Telecoil Enabled     Right = Telecoil Enabled 
                         *      Left = Telecoil Enabled     Right = Telecoil Disabled 
                         *      Left = Telecoil Disabled    Right = Telecoil Enabled 
                         *      Left = Telecoil Enabled     Right = Normal 
                        */
                        if (DetermineIfMemoryBankIsAutomatic(memory, memory.MemoryIndex))
                        {
                            return true;
                        }

                        // These binaural memories are not affected by non-automatic memory environments
                        if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NeuroPower))
                        {
                            return true;
                        }

                        if (eitherSideControlsMemory)
                        {
                            return !isEnabledForE2EMemoryControl;
                        }
                    }
                    // Sides are linked (E2EMemory or GMR), so we just need to determine if these non-automatic
                    // memories are just left for manual control.  When sides are linked, 
                    // we assume that any memory control was translated for the other (mirrored) instrument.
                    if (instrument.UserControlManager.SidesLinkedForE2EMemoryControl)
                    {
                        return true;
                    }

                    // Sides are either linked or not linked, but we're monaural, so we can expect the
                    // MC manager to know if a control is present to change memories.
                    return (!isEnabledForE2EMemoryControl) &&
                        (instrument.VolumeControlManager.IsThereAMethodToChangeMemories);
                }
            }

            /// <summary>
            /// Determines if either instrument is capable of changing memories.  This will help 
            /// determine if a non-automatic memory environment should be consider actually intended
            /// vs being left in that memory manually.
            /// </summary>
            public bool DetermineIfEitherSideControlsMemory(IMemory memory, int memoryIndex)
            {
                return GetInstruments(memory).Either(
                    (IAudiologyInstrument ins, Side side) => ((ins != null) && ins.VolumeControlManager.IsThereAMethodToChangeMemories));
            }

            /// <summary>
            /// Checks to ensure that either this instrument or the other instrument, if they are both
            /// the same (right/left) have the same memory bank.  They must be the same memory bank
            /// (automatic: telecoil or telephone for this discussion).
            /// </summary>
            /// <returns>True if either side has an automatic memory at the memory index; false otherwise.</returns>
            public bool DetermineIfMemoryBankIsAutomatic(IMemory memory, int memoryIndex)
            {
                return GetInstruments(memory).Either((IAudiologyInstrument ins, Side side) => {
                    if (ins != null)
                    {
                        IMemory otherMemory = ins.GetMemory(memoryIndex);
                        if (otherMemory == null)
                        {
                            return false;
                        }
                        return otherMemory.MemoryEnvironment.IsAutomaticMemoryEnvironment();
                    }
                    return false;
                });
            }

            /// <summary>
            /// Helper method to find the right and left instruments.  Used by methods DetermineIfEitherSideControlsMemory
            /// and DetermineIfMemoryBankIsAutomatic.
            /// </summary>
            /// <returns>A Pair of instruments.  Either value
            /// of the instruments can be null.</returns>
            private GenericPair<IAudiologyInstrument> GetInstruments(IMemory memory) {
                IAudiologyInstrument instrument = memory.ParentInstrument;
                return new GenericPair<IAudiologyInstrument>(
                    instrument,
                    GetOtherInstrumentProvider(instrument).GetOtherInstrument(instrument));
            }

            public IOtherInstrumentProvider GetOtherInstrumentProvider(IAudiologyInstrument instrument)
            {
                // Falls back to a provider that reports no other instrument, so the binaural
                // checks work the same way for monaural fittings.
                return instrument.ExternalServices.GetService<IOtherInstrumentProvider>() ?? MonauralService.Default;
            }

            /// <summary>
            /// We still want to leverage the binaural functionality when using monaural fittings, so we 
            /// can't do attribute validation on them.  We need to tell the binaural paths that the other instrument
            /// is null.
            /// </summary>
            private class MonauralService : IOtherInstrumentProvider
            {
                public static MonauralService Default
                {
                    get { return new MonauralService(); }
                }

                public IAudiologyInstrument GetOtherInstrument(IAudiologyInstrument ai)
                {
                    return null;
                }
            }
        }

        public bool IsMusicMECOMemory()
        {
            IAdjustment musicMecoEnabled = Adjustments["MusicMECOEnabled"];
            return musicMecoEnabled != null && musicMecoEnabled.Position == 1;
        }

        public bool DoGainTargetsNeedUpdate
        {
            get;
            set;
        }

        public virtual void UpdateMusicMECOGainTargets()
        {

        }
        /// <summary>
        /// Returns a mechanism for denoted the primary output destinations for streaming in this memory.
        /// This is a useful distinction if some memories use different output destinations for streaming than
        /// others.  For instance, a memory could be configured to send audio to the contralateral side's 
        /// speaker during streaming, while another memory could route to the local device's speaker during streaming.
        /// </summary>
        /// <seealso cref="BestFitGroup"/>
        public virtual BestFitGroup GetBestFitGroup(bool isTargetMatch) {
            return new BestFitGroup(this, isTargetMatch);
        }

        public virtual void ClearDataCache()
        {

        }
    
        protected virtual void DoMicModeChanged(MicMode micMode)
        {
        }

        protected virtual MicMode ReflectMicMode()
        {
            return MicMode.Undefined;
        }

        public MicMode MicMode {
            get {
                return this.ReflectMicMode();
            }
            set {
                this.DoMicModeChanged(value);
            }
        }

        /// <summary>
        /// This value is used to indicate whether or not tinnitus is enabled when switching memories which use user-defined
        /// environments. In general, this will return false and not be necessary. What this gives us is the ability to create
        /// a special "Tinnitus Memory" that will have tinnitus enabled when that memory environment is active without having
        /// to worry about it being changed when switching.
        /// </summary>
        public virtual bool IsTinnitusEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// This will be called if a change was made to the matrix.
        /// When that happens we need to recreate any dependency trees
        /// on the adjustments in the memory, so all we have to do
        /// here is call MatrixChangeRefresh on the adjustments, channels and bands.
        /// </summary>
        public virtual void MatrixChangeRefresh()
        {
            foreach (IMemoryAdjustment adj in this.Adjustments)
                adj.MatrixChangeRefresh();

            foreach (IChannel channel in this.Channels)
            {
                channel.MatrixChangeRefresh();
            }

            foreach (Band band in this.Bands)
            {
                band.Adjustment.MatrixChangeRefresh();
            }
        }

        /// <summary>
        /// Virtual method allowing subclasses to modify the memory as needed to target indicator playback 
        /// through the telecoil path.
        /// </summary>
        /// <remarks>This is only called when the memory has been configured through SetEnvironment to support
        /// the contained hardware memory's telecoil.  There are some aspects of the fitting memory that must
        /// be configured specific to indicator playback - such as the toggling of E2EStreaming when an
        /// auto streaming memory is active in order to target telecoil.  
        ///
        /// This method MUST be implemented for any sub-class of Memory that can be the 'cross'-memory - the memory
        /// utilized to target something other than it's own telecoil.
        /// 
        /// This method should be called only after all other memory manipulation has been performed - since this
        /// memory may be overwritten in another call.  Think of it as a type of 'final' transformation of the memory.</remarks>
        public virtual void ConfigureForIndicatorPlayback()
        {
        }

        /// <summary>
        /// Virtual method to determine if the memory needs to be configured for indicator playback.  
        /// </summary>
        public virtual bool NeedsToBeConfiguredForIndicatorPlayback
        {
            get
            {
                return false;
            }
        }

        #region Memory Env Private functions

        /// <summary>
        /// This function will query the fitting MDA to determine the current MemoryEnvironment.  This can be used
        /// to help "sync" the MemoryEnvironment when changes can not be detected, such as when we are reading from
        /// hardware. NOTE: The Instrument must be setup with a FittingMDA before calling this function!
        /// </summary>
        private bool SyncMemoryEnvironment_Private(bool delayFiringEnvironmentChangedEvent)
        {
            MemoryEnvironment newMemoryEnvironment = ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(MemoryIndex);

            // Unused is not allowed on memory 0. It is mapped to Star, which the next method
            // resolves to Normal, or to Unused for an auto-streaming memory.
            if (MemoryIndex == 0 && newMemoryEnvironment == MemoryEnvironment.Unused)
            {
                newMemoryEnvironment = MemoryEnvironment.Star;
            }
            return this.SetMemoryEnvironmentWithoutFiringOffsettingCode_Private(newMemoryEnvironment, delayFiringEnvironmentChangedEvent);
        }

        /// <summary>
        /// Sets the field and the target environment together and keeps Enabled in step with
        /// Unused. When delayFiringEnvironmentChangedEvent is true and someone is subscribed, it
        /// returns true and leaves firing the events to the caller. With no subscribers it returns
        /// false even though the environment changed.
        /// </summary>
        private bool SetMemoryEnvironmentWithoutFiringOffsettingCode_Private(
            MemoryEnvironment newMemoryEnvironment, bool delayFiringEnvironmentChangedEvent)
        {
            if (m_memoryEnvironment != newMemoryEnvironment)
            {
                if (newMemoryEnvironment == MemoryEnvironment.Star)
                {
                    // Star is never stored. It is resolved here, and the resolved value is written
                    // back to the fitting MDA.
                    newMemoryEnvironment = (_isAutoStreamingMemory) ? MemoryEnvironment.Unused : MemoryEnvironment.Normal;     
                    
                    ((IFittingMdaV1)ParentInstrument.FittingMDA).SetMemoryEnvironment(m_memoryIndex, newMemoryEnvironment);
                }

                // Code to disable non FM origin memory environment settings
                if (newMemoryEnvironment == MemoryEnvironment.Baby || newMemoryEnvironment == MemoryEnvironment.HighSchool ||
                    newMemoryEnvironment == MemoryEnvironment.Toddler || newMemoryEnvironment == MemoryEnvironment.JuniorKid)
                {
                    newMemoryEnvironment = MemoryEnvironment.Normal;
                     ((IFittingMdaV1)ParentInstrument.FittingMDA).SetMemoryEnvironment(m_memoryIndex, newMemoryEnvironment);
                }

                bool enableMemory = !(newMemoryEnvironment == MemoryEnvironment.Unused);
                if (enableMemory != m_enabled)
                {
                    SetEnabled(enableMemory);
                }

                MemoryEnvironment oldEnvironment = m_memoryEnvironment;

                m_memoryEnvironment = newMemoryEnvironment;
                m_TargetMemoryEnvironment = newMemoryEnvironment;

                if (this.MemoryEnvironmentChanged != null || this.MemoryEnvironmentPartiallyChanged != null)
                {
                    if (delayFiringEnvironmentChangedEvent)
                    {
                        return true;
                    }
                    OnMemoryEnvironmentPartiallyChanged(this, newMemoryEnvironment, oldEnvironment);
                    OnMemoryEnvironmentChanged(this, newMemoryEnvironment, oldEnvironment);
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the fields directly. It raises no events and writes nothing to the MDA.
        /// </summary>
        protected void SetMemoryEnvironmentMinimally(MemoryEnvironment memoryEnvironment)
        {
            m_enabled = !(memoryEnvironment == MemoryEnvironment.Unused);
            m_memoryEnvironment = memoryEnvironment;
            TargetMemoryEnvironment = memoryEnvironment;
        }

        #endregion

        #region SetEnvironmentCommands
        protected class MemoryBaseSetEnvironmentCommand : IMemorySetEnvironmentCommand
        {
            /// <summary>
            /// Refuses to turn a Normal memory into anything else when it is the only Normal memory
            /// among the base memories. Memories that are not part of BaseMemories are exempt.
            /// Example: base memories Normal, Telecoil, Unused. Setting memory 0 to Music throws,
            /// because the count of Normal memories is 1.
            /// </summary>
            protected virtual void EnsureNoOverwriteOfSingleNormalMemory(IMemory targetMemory, MemoryEnvironment nextMemoryEnvironment)
            {
                IAudiologyInstrument instrument = targetMemory.ParentInstrument;
                MemoryEnvironment currentMemoryEnvironment = targetMemory.MemoryEnvironment;
                if (nextMemoryEnvironment != MemoryEnvironment.Normal && currentMemoryEnvironment == MemoryEnvironment.Normal)
                {
                    if (!instrument.BaseMemories.Any(x => x.MemoryIndex == targetMemory.MemoryIndex))
                    {
                        return;
                    }

                    if (instrument.BaseMemories.Count(x => x.MemoryEnvironment == MemoryEnvironment.Normal) == 1)
                    {
                        throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryNoReplaceableNormal));
                    }
                }
            }

            /// <summary>
            /// The source must be Normal, Telecoil or TelecoilLoop, unless it is the memory itself.
            /// Example: setting memory 2 from source memory 3 while memory 3 is Music throws.
            /// </summary>
            protected virtual void EnsureSourceMemoryIsNormal(IAudiologyInstrument instrument, int currentMemoryIndex, int sourceMemoryIndex)
            {
                if (currentMemoryIndex != sourceMemoryIndex && 
                    instrument.GetMemory(sourceMemoryIndex).MemoryEnvironment != MemoryEnvironment.Normal &&
                    instrument.GetMemory(sourceMemoryIndex).MemoryEnvironment != MemoryEnvironment.Telecoil &&
                    instrument.GetMemory(sourceMemoryIndex).MemoryEnvironment != MemoryEnvironment.TelecoilLoop)
                {
                    throw new AudiologyException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "Unable to set Memory:{0} to the selected Memory Environment.  Source Memory: {1} is of ineligible source environment type {2}",
                            currentMemoryIndex,
                            sourceMemoryIndex,
                            instrument.GetMemory(sourceMemoryIndex).MemoryEnvironment));
                }
            }

            /// <summary>
            /// Only ever enables a memory; it never disables one.
            /// </summary>
            protected virtual void RefreshMemoryEnabledStates(MemoryEnvironment nextMemoryEnvironment, MemoryBase memoryBase)
            {
                bool shouldEnable = !(nextMemoryEnvironment == MemoryEnvironment.Unused);
                if ((shouldEnable != memoryBase.m_enabled) && shouldEnable)
                    memoryBase.SetEnabled(shouldEnable);
            }

            /// <summary>
            /// Try to set the Telecoil environment data from the memory's normals... 
            /// otherwise this memory will have Telecoil + TelephoneBeepTone
            /// when it is a Telecoil Memory and we don't want that.
            /// </summary>
            /// <param name="nextMemoryEnvironment">The memory environment being set</param>
            /// <param name="memoryBase">The memory being changed</param>
            protected virtual void CheckAndSetTelephoneBeepToneSettingToOff(MemoryEnvironment nextMemoryEnvironment, MemoryBase memoryBase)
            {
                if (nextMemoryEnvironment != MemoryEnvironment.Telephone &&
                    memoryBase.m_memoryEnvironment == MemoryEnvironment.Telephone ||
                    memoryBase.m_memoryEnvironment == MemoryEnvironment.Unused)
                {
                    memoryBase.SetTelephoneBeepToneParametersOnOrOff(false);
                }
            }

            /// <summary>
            /// Returns the current EnableMT position only when both the old and the new environment
            /// are coil or loop environments. Otherwise it returns -1, which the restore method
            /// treats as "nothing to restore".
            /// </summary>
            public virtual int RetrieveEnableMTPositionForTelephoneMemoryIfNecessary(
                MemoryEnvironment nextMemoryEnvironment,
                MemoryEnvironment currentMemoryEnvironment,
                MemoryAdjustments adjustments)
            {
                if ((nextMemoryEnvironment.IsCoilOrLoopEnvironment() && currentMemoryEnvironment.IsCoilOrLoopEnvironment()) && (adjustments["EnableMT"] != null))
                {
                    return adjustments["EnableMT"].Position;
                }
                return -1;
            }

            /// <summary>
            /// Uses the same rule as the EnableMT position, applied to TelecoilMicAttenuation. A
            /// result of -1 means nothing to restore.
            /// </summary>
            public virtual int RetrieveTelecoilMicPositionForTelephoneMemoryIfNecessary(
                MemoryEnvironment nextMemoryEnvironment,
                MemoryEnvironment currentMemoryEnvironment,
                MemoryAdjustments adjustments)
            {
                if ((nextMemoryEnvironment.IsCoilOrLoopEnvironment() && currentMemoryEnvironment.IsCoilOrLoopEnvironment()) && (adjustments["TelecoilMicAttenuation"] != null))
                {
                    return adjustments["TelecoilMicAttenuation"].Position;
                }
                return -1;
            }

            /// <summary>
            /// Copies Band0, Band1 and so on until the destination has no band with the next index.
            /// The source is expected to have every band index the destination has.
            /// </summary>
            public virtual void CopySourceMemoryBandAdjustmentsToDestinationMemory(IMemory sourceMemory, IMemory destinationMemory)
            {
                for (int i = 0; ; i++)
                {
                    IAdjustment destinationBandAdj = destinationMemory.Adjustments["Band" + i];
                    if (destinationBandAdj == null)
                    {
                        break;
                    }

                    IAdjustment sourceBandAdj = sourceMemory.Adjustments["Band" + i];
                    destinationBandAdj.Position = sourceBandAdj.Position;
                }
            }

            /// <summary>
            /// Performs bands minimization so as to prepare for the upcoming Music environment set.
            /// </summary>
            /// <remarks>The idea here is to prepare the bands for the new environment set.  But we don't simply
            /// want to copy the band positions themselves.  We want to make sure that there are no limits violations
            /// on the incoming (and willy-nilly in "transition state") band settings.  To make sure this doesn't
            /// happen, the band positions are minimized before we enter the music environment set.  These values
            /// are *always* in convergence with their high atten values - which are empty for this environment at 
            /// that point in time.  This minimization process should always produce convergent values.</remarks>
            /// <param name="destinationMemory">The memory whose bands are minimized</param>
            public void MinimizeBandsToPrepareForMusicEnvironmentSet(IMemory destinationMemory)
            {
                // Walks indices 0 to Bands.Count - 1 and sets each existing BandN adjustment to
                // its minimum. Band indices with no adjustment are skipped.
                for (int i = 0; i < destinationMemory.Bands.Count; i++)
                {
                    IAdjustment destinationBandAdj = destinationMemory.Adjustments["Band" + i];
                    if (destinationBandAdj != null)
                    {
                        destinationBandAdj.SetToMin();
                    }
                }
            }

            public virtual bool IsTargetMatchedOnExecute(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument)
            {
                return false;
            }

            /// <summary>
            /// The loop stops at the first channel without a LowThreshold adjustment, so later
            /// channels are never copied. The source memory must have at least as many channels as
            /// the destination.
            /// </summary>
            protected virtual void CopyLowThresholdAdjustmentsToDestinationMemory(IMemory sourceMemory, IMemory destinationMemory)
            {
                for (int i = 0; i < destinationMemory.Channels.Count; i++)
                {
                    IAdjustment destinationLowThresholdChanAdj = destinationMemory.Channels[i].Adjustments["LowThreshold"];
                    if (destinationLowThresholdChanAdj == null)
                    {
                        break;
                    }

                    IAdjustment sourceLowThresholdChanAdj = sourceMemory.Channels[i].Adjustments["LowThreshold"];
                    destinationLowThresholdChanAdj.Position = sourceLowThresholdChanAdj.Position;
                }
            }

            /// <summary>
            /// The loop stops at the first channel without GLoud. GAverage is copied only for
            /// channels that have it.
            /// </summary>
            protected virtual void CopyGAverageAndGLoudAdjustmentsToDestinationMemory(IMemory sourceMemory, IMemory destinationMemory)
            {
                for (int i = 0; i < destinationMemory.Channels.Count; i++)
                {
                    IAdjustment destinationGLoudChanAdj = destinationMemory.Channels[i].Adjustments["GLoud"];
                    if (destinationGLoudChanAdj == null)
                    {
                        break;
                    }

                    IAdjustment sourceGLoudChanAdj = sourceMemory.Channels[i].Adjustments["GLoud"];
                    destinationGLoudChanAdj.Position = sourceGLoudChanAdj.Position;

                    IAdjustment destinationGAverageChanAdj = destinationMemory.Channels[i].Adjustments["GAverage"];
                    if (destinationGAverageChanAdj != null)
                    {
                        IAdjustment sourceGAverageChanAdj = sourceMemory.Channels[i].Adjustments["GAverage"];
                        destinationGAverageChanAdj.Position = sourceGAverageChanAdj.Position;

                        destinationGLoudChanAdj.Position = sourceGLoudChanAdj.Position;
                        destinationGAverageChanAdj.Position = sourceGAverageChanAdj.Position;

                        destinationGLoudChanAdj.Position = sourceGLoudChanAdj.Position;
                    }
                }
            }

            /// <summary>
            /// The loop stops at the first channel without MaxOutput.
            /// </summary>
            protected virtual void CopyMaxOutputAdjustmentsToDestinationMemory(IMemory sourceMemory, IMemory destinationMemory)
            {
                for (int i = 0; i < destinationMemory.Channels.Count; i++)
                {
                    IAdjustment destinationMaxOutputChanAdj = destinationMemory.Channels[i].Adjustments["MaxOutput"];
                    if (destinationMaxOutputChanAdj == null)
                    {
                        break;
                    }

                    IAdjustment sourceMaxOutputChanAdj = sourceMemory.Channels[i].Adjustments["MaxOutput"];
                    destinationMaxOutputChanAdj.Position = sourceMaxOutputChanAdj.Position;
                }
            }

            protected virtual void SetEnviromentFinalActions(MemoryEnvironment nextMemoryEnvironment, int sourceMemoryIndex, MemoryBase memoryBase, bool isTargetMatchInProgress)
            {
                memoryBase.SetEnviromentFinalActions(nextMemoryEnvironment, sourceMemoryIndex, isTargetMatchInProgress);
            }

            protected virtual void EnableTelephoneBeepToneIfNeeded(MemoryEnvironment nextMemoryEnvironment, MemoryBase memoryBase)
            {
                if (nextMemoryEnvironment == MemoryEnvironment.Telephone ||
                    nextMemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.Telephony ||
                    nextMemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.EarToEarStream)
                {
                    memoryBase.SetTelephoneBeepToneParametersOnOrOff(true);
                }
            }

            /// <summary>
            /// A negative position means it was not captured, so the method returns without writing
            /// anything. The coil-or-loop condition is checked again here against the same pair of
            /// environments.
            /// </summary>
            protected virtual void RestoreEnableMTPositionIfNeeded(
                MemoryEnvironment nextMemoryEnvironment,
                MemoryEnvironment currentMemoryEnvironment,
                int position,
                MemoryAdjustments adjustments)
            {
                if (position < 0) return;

                if ((nextMemoryEnvironment.IsCoilOrLoopEnvironment() && currentMemoryEnvironment.IsCoilOrLoopEnvironment()) && (adjustments["EnableMT"] != null))
                {
                    adjustments["EnableMT"].Position = position;
                }
            }

            protected virtual void RestoreTelecoilMicPositionIfNeeded(
                MemoryEnvironment nextMemoryEnvironment,
                MemoryEnvironment currentMemoryEnvironment,
                int position,
                MemoryAdjustments adjustments)
            {
                if (position < 0) return;

                if ((nextMemoryEnvironment.IsCoilOrLoopEnvironment() && currentMemoryEnvironment.IsCoilOrLoopEnvironment()) && (adjustments["TelecoilMicAttenuation"] != null))
                {
                    adjustments["TelecoilMicAttenuation"].Position = position;
                }
            }

            protected virtual void UpdateMDA(int memoryIndex, MemoryEnvironment nextMemoryEnvironment, IFittingMdaV1 fittingMDA)
            {
                fittingMDA.SetMemoryEnvironment(memoryIndex, nextMemoryEnvironment);
            }

            protected virtual void DoProcessingBeforeFireEnvironmentChanged(IMemory memory, MemoryEnvironment nextMemoryEnvironment, bool isBinauralOperation)
            {
            }

            /// <summary>
            /// Runs one environment change from start to finish. The order of the steps matters.
            /// The checks come first and can throw before any state is touched. Then the
            /// adjustments are rebuilt from the source memory inside suppressing transactions. The
            /// backing field and the fitting MDA are updated only after the adjustments are
            /// settled. The changing and partially-changed events fire inside the try, and the
            /// changed event fires in the finally. So a listener on MemoryEnvironmentChanged hears
            /// of the change even when a later step throws, as long as the environment value
            /// differed at entry.
            /// </summary>
            public virtual void Execute(
                MemoryBase memoryBase,
                MemoryBaseEnvironmentSettingsHelper environmentSettings,
                MemoryEnvironment nextMemoryEnvironment, 
                int sourceMemoryIndex, 
                bool targetMatchInProgress, 
                bool isBinauralOperation)
            {
                // The target environment is recorded before validation. If a check below throws,
                // TargetMemoryEnvironment already holds the requested value while
                // MemoryEnvironment still holds the old one.
                memoryBase.m_TargetMemoryEnvironment = nextMemoryEnvironment;

                // Before doing anything, make certain that a change in memory environment is not trying to destroy a one-and-only basic normal
                // memory.  If the currentMemoryEnvironment is *Normal, and the nextMemoryEnvironment is not *Normal, make certain
                // that the state will still produce at least one normal memory in being set into the memory that already exists
                // in the memory, is not currently *Normal, and is being set in this operation to nextMemoryEnvironment.
                EnsureNoOverwriteOfSingleNormalMemory(memoryBase, nextMemoryEnvironment);

                // Verify that this Memory Environment can be set in this memory
                memoryBase.ValidateMemoryCopyOperation(nextMemoryEnvironment, memoryBase.ParentInstrument, memoryBase.MemoryIndex);

                EnsureSourceMemoryIsNormal(memoryBase.ParentInstrument, memoryBase.MemoryIndex, sourceMemoryIndex);

                bool enableMemory = !(nextMemoryEnvironment == MemoryEnvironment.Unused);

                AudiologyInstrumentBase instrument = (AudiologyInstrumentBase)memoryBase.ParentInstrument;
                instrument.BeginMemoryEnvironmentChange();

                // The old environment is captured before any step can change m_memoryEnvironment.
                // Every event raised below reports this value as the previous environment, and
                // memoryEnvironmentChanged decides whether any event fires at all.
                MemoryEnvironment oldMemoryEnvironment = memoryBase.m_memoryEnvironment;
                bool memoryEnvironmentChanged = (oldMemoryEnvironment != nextMemoryEnvironment);
                try
                {
                    // The call of disable that was in this event is moved down
                    if (nextMemoryEnvironment != MemoryEnvironment.Unused && !memoryBase.Enabled)
                    {
                        memoryBase.SetEnabled(enableMemory);
                    }

                    CheckAndSetTelephoneBeepToneSettingToOff(nextMemoryEnvironment, memoryBase);

                    // NULL memories must remain NULL
                    if ((memoryBase.m_memoryEnvironment != MemoryEnvironment.Unused) || (nextMemoryEnvironment != MemoryEnvironment.Unused))
                    {
                        // Load FM data from Mfg and Start files
                        environmentSettings.LoadEnvironmentData(nextMemoryEnvironment, memoryBase.ParentInstrument);

                        using (memoryBase.ParentInstrument.BeginSuppressUpdatesToStreamBoostMemoryTransaction())
                        {
                            //Suppress NotifyPropertyChange that cause intermediate memory environment.
                            using (memoryBase.ParentInstrument.BeginAdjustmentChangeTransaction())
                            {
                                // The source memory is looked up inside the transactions. The
                                // band, threshold, gain and max-output copies below all read from
                                // this one memory.
                                IMemory sourceMemory = memoryBase.ParentInstrument.GetMemory(sourceMemoryIndex);

                                if (memoryEnvironmentChanged)
                                {
                                    // Fire memory environment changing event
                                    memoryBase.OnMemoryEnvironmentIsChanging(memoryBase, nextMemoryEnvironment, oldMemoryEnvironment);
                                }

                                // start with MusicMECO in the disabled state, so that we can later set
                                // it to the correct setting as the last step if we're going to Music
                                // environment
                                IMemoryAdjustment musicMecoAdj = memoryBase.Adjustments["MusicMECOEnabled"];
                                // MusicMECOEnabled is forced to 0 before the bands are touched.
                                // SetFBCAdjustmentForMusicMemory then reads IsMusicMECOMemory near
                                // the end of the sequence, after the environment data has been
                                // applied, so this line sets the state it starts from.
                                if (musicMecoAdj != null)
                                {
                                    musicMecoAdj.Position = 0;
                                }

                                memoryBase.UpdateThresholds(nextMemoryEnvironment);
                                // Only a Music target on an instrument with BinauralTargetMatch
                                // takes the suppression path. Every other environment copies the
                                // source memory's band positions as they are.
                                bool binauralTargetMatchAdjustmentsNeeded = ((nextMemoryEnvironment == MemoryEnvironment.Music)
                                    && memoryBase.ParentInstrument.Has(AudiologyFeature.BinauralTargetMatch));

                                if (!binauralTargetMatchAdjustmentsNeeded)
                                {
                                    this.CopySourceMemoryBandAdjustmentsToDestinationMemory(sourceMemory, memoryBase);
                                }
                                else
                                {
                                    // BinauralTargetMatchAdjustments.  The following code handles side processing for binaural target match adjustments
                                    memoryBase.GetGainControlConstraintSuppressor().BeginSuppressionScope();
                                    this.MinimizeBandsToPrepareForMusicEnvironmentSet(memoryBase);
                                }

                                // Load FM File Information, substituting DataMemory values where appropriate.
                                // Load Start File only values overwriting where appropriate.
                                environmentSettings.NormalizeDestinationMemory(sourceMemory, memoryBase, targetMatchInProgress);

                                // This MUST happen after issuing NormalizeDestinationMemory because doing so basically sets the two anchors
                                // together by positioning the low threshold component at the normal value.  That would destroy information if it happened after.
                                this.CopyLowThresholdAdjustmentsToDestinationMemory(sourceMemory, memoryBase);

                                // Same dilemna as the low threshold adjustment, just did with GAverageAndGLoud.
                                this.CopyGAverageAndGLoudAdjustmentsToDestinationMemory(sourceMemory, memoryBase);

                                // Same dilemna as above, serverd by the max output adjustment subsystem
                                this.CopyMaxOutputAdjustmentsToDestinationMemory(sourceMemory, memoryBase);

                                // Load Dig Months
                                environmentSettings.ApplyEnvironmentOffsets(targetMatchInProgress, sourceMemory, memoryBase);

                                this.SetEnviromentFinalActions(nextMemoryEnvironment, sourceMemoryIndex, memoryBase, targetMatchInProgress);

                                this.EnableTelephoneBeepToneIfNeeded(nextMemoryEnvironment, memoryBase);
                                // CBC receivers keep whatever feedback cancellation the earlier
                                // steps left. The music FBC rule is never applied to them.
                                if (memoryBase.ParentInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.IsCBCReceiver)
                                    this.SetFBCAdjustmentForMusicMemory(memoryBase, memoryBase.ParentInstrument, nextMemoryEnvironment);

                                this.SetPositionLimitsForPediatricMemory(memoryBase, nextMemoryEnvironment);

                                // Disabling happens only here, after all adjustments are written.
                                // Enabling happens at the top of the try. So a memory going to
                                // Unused stays enabled while its adjustments change, and a memory
                                // leaving Unused is enabled before they change.
                                if ((enableMemory != memoryBase.m_enabled) && (!enableMemory))
                                {
                                    memoryBase.SetEnabled(enableMemory);
                                }

                                // At this point the memory is in a safe state where we can update the MemoryEnvironment property
                                // This prevents callbacks that recursively call SetEnvironment() with changing data.
                                memoryBase.m_memoryEnvironment = nextMemoryEnvironment;

                                // UpdateMDA can fire change events. By this point
                                // m_memoryEnvironment already holds the new value, so any handler
                                // that reads it sees the final environment.
                                UpdateMDA(memoryBase.MemoryIndex, nextMemoryEnvironment, (IFittingMdaV1)instrument.FittingMDA); //This code fires some change events...

                                bool linkingRemoved = false;
                                // The memory is taken out of the linked set while
                                // DoProcessingBeforeFireEnvironmentChanged runs. It is added back
                                // only if it was linked before and MemoryIsLinkable still accepts
                                // it under the new environment. If the new environment is not
                                // linkable, the memory stays unlinked.
                                if (memoryBase.ParentInstrument.Memories.LinkedMemories.Contains(memoryBase))
                                {
                                    memoryBase.ParentInstrument.Memories.LinkedMemories.Remove(memoryBase);
                                    linkingRemoved = true;
                                }

                                // EndSuppressionScope is called inside the ignore-updates
                                // transaction, so work triggered by ending the suppression does
                                // not update the stream boost memory.
                                using (memoryBase.ParentInstrument.BeginIgnoreUpdatesToStreamBoostMemoryTransaction())
                                {
                                    if (binauralTargetMatchAdjustmentsNeeded)
                                    {
                                        memoryBase.GetGainControlConstraintSuppressor().EndSuppressionScope();
                                    }

                                    this.DoProcessingBeforeFireEnvironmentChanged(
                                        memoryBase,
                                        nextMemoryEnvironment,
                                        isBinauralOperation);
                                }

                                if (linkingRemoved && memoryBase.ParentInstrument.Memories.LinkedMemories.MemoryIsLinkable(memoryBase))
                                {
                                    memoryBase.ParentInstrument.Memories.LinkedMemories.Add(memoryBase);
                                }

                                // The partially-changed event fires only when the environment
                                // differs from the old one. It always comes before
                                // MemoryEnvironmentChanged, which fires in the finally block.
                                if (memoryEnvironmentChanged)
                                {
                                    memoryBase.OnMemoryEnvironmentPartiallyChanged(memoryBase, memoryBase.m_memoryEnvironment,
                                        oldMemoryEnvironment);
                                }
                                IMemoryEnvironmentNamingService namingService = instrument.ExternalServices.GetService<IMemoryEnvironmentNamingService>();
                                if (namingService != null)
                                    namingService.UpdateMemoryName(memoryBase);

                                // During a target match the ear-to-ear enable adjustments are left
                                // alone. They are refreshed only for single changes on
                                // PcStreaming, Bluetooth or Hydra definitions.
                                if (!targetMatchInProgress)
                                {
                                    if ((instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PcStreaming)) ||
                                        (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Bluetooth)) ||
                                        (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Hydra)))
                                    {
                                        memoryBase.UpdateEarToEarEnableAdjustments(instrument);
                                    }
                                }

                                // Locate and update all indicators that may be effected based on this MEMChange.
                                memoryBase.SetIndicatorOnMemoryEnvironmentChange(memoryBase.m_memoryEnvironment, oldMemoryEnvironment);

                                // Indicators are recalculated on both sides, using the same from
                                // and to environments and the same memory index for each.
                                if (!instrument.SynchronizeIndicatorsForMemoryChangedSuppressed)
                                {
                                    SynchronizeIndicatorsForMemoryChanged(instrument, oldMemoryEnvironment, nextMemoryEnvironment, memoryBase.MemoryIndex);
                                    IAudiologyInstrument otherSideInstrument = instrument.GetOtherSideInstrument();
                                    if (otherSideInstrument != null)
                                    {
                                        SynchronizeIndicatorsForMemoryChanged(otherSideInstrument, oldMemoryEnvironment, nextMemoryEnvironment, memoryBase.MemoryIndex);
                                    }
                                }

                                memoryBase.ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                                this.PerformFeatureMemoryEnvironmentActions(
                                    memoryBase,
                                    targetMatchInProgress);

                                // Indicator playback configuration runs last among the steps. The
                                // memory may be overwritten by other calls, so this is applied as
                                // a final transformation.
                                if (memoryBase.NeedsToBeConfiguredForIndicatorPlayback)
                                {
                                    memoryBase.ParentInstrument.ConfigureForIndicatorPlaybackIfNecessary();
                                }
                            }
                        }
                    }

                }
                finally
                {
                    // EndMemoryEnvironmentChange always runs, even when a step throws, so that it
                    // pairs with BeginMemoryEnvironmentChange.
                    instrument.EndMemoryEnvironmentChange(memoryBase.MemoryIndex);

                    if (memoryEnvironmentChanged)
                    {
                        memoryBase.OnMemoryEnvironmentChanged(memoryBase, memoryBase.m_memoryEnvironment, oldMemoryEnvironment);
                    }
                }
            }

            /// <summary>
            /// Returns at once unless the definition supports AutoTelecoilSupport or
            /// PediatricEustachianTubeSupport. The Telephone indicator, and telephone-type memory
            /// indicators, are recalculated only when either environment is telephone-indicator
            /// compatible. MemChange and the CROS stream indicators are always recalculated.
            /// </summary>
            private static void SynchronizeIndicatorsForMemoryChanged(IAudiologyInstrument instrument, MemoryEnvironment fromMemoryEnvironment, MemoryEnvironment toMemoryEnvironment, int memoryIndex)
            {
                if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoTelecoilSupport) &&
                    !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PediatricEustachianTubeSupport))
                    return;

                PediatricGroup instGroup = ((IFittingMdaV1)instrument.FittingMDA).PediatricGroup;
                Dictionary<IndicatorID, IIndicator> indicatorCollection = instrument.IndicatorMgr.Indicators;

                if (indicatorCollection.ContainsKey(IndicatorID.Telephone))
                {
                    if (fromMemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment()
                        || toMemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment())
                    {
                        ((IndicatorBase)indicatorCollection[IndicatorID.Telephone]).CalculateAvailableStateAndEnabledPosition(instGroup);
                    }
                }

                if (indicatorCollection.ContainsKey(IndicatorID.MemChange))
                {
                    ((IndicatorBase)indicatorCollection[IndicatorID.MemChange]).CalculateAvailableStateAndEnabledPosition(instGroup);
                }

                if (indicatorCollection.ContainsKey(IndicatorID.CrosStreamStart))
                {
                    ((IndicatorBase)indicatorCollection[IndicatorID.CrosStreamStart]).CalculateAvailableStateAndEnabledPosition(instGroup);
                }

                if (indicatorCollection.ContainsKey(IndicatorID.CrosStreamStop))
                {
                    ((IndicatorBase)indicatorCollection[IndicatorID.CrosStreamStop]).CalculateAvailableStateAndEnabledPosition(instGroup);
                }

                // Only memory indices 0 to 3 have MemoryN indicators. Changes to index 4 or higher
                // leave them alone.
                if (memoryIndex < 4)
                {
                    IndicatorID[] indicators = new IndicatorID[] { IndicatorID.Memory1, IndicatorID.Memory2, IndicatorID.Memory3, IndicatorID.Memory4 };

                    foreach (IndicatorID id in indicators)
                    {
                        if (indicatorCollection.ContainsKey(id))
                        {
                            if (((indicatorCollection[id] as IMemoryIndicator)?.MemoryIndicatorType != MemoryIndicatorType.Telephone) ||
                                fromMemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment() ||
                                toMemoryEnvironment.IsTelephoneIndicatorCompatibleEnvironment())
                            {
                                ((IndicatorBase)indicatorCollection[id]).CalculateAvailableStateAndEnabledPosition(instGroup);
                            }
                        }
                    }
                }
            }

            private void PerformFeatureMemoryEnvironmentActions(MemoryBase memoryBase, bool isTargetMatch)
            {
                memoryBase.PerformFeatureMemoryEnvironmentActions(isTargetMatch);
            }

            /// <summary>
            /// Applies only to music-class environments: Music, Toddler, JuniorKid, Baby and
            /// HighSchool. MusicMECO sets feedback cancellation to 1, and sensitivity to 1 when the
            /// binaural lock feature allows. UseMusicPosition sets feedback cancellation to 2.
            /// Otherwise the value is copied from the star Normal memory.
            /// </summary>
            protected virtual void SetFBCAdjustmentForMusicMemory(MemoryBase memoryBase, IAudiologyInstrument instrument, MemoryEnvironment memoryEnvironment)
            {
                if (!memoryBase.IsMusicMemoryEnvironment(memoryEnvironment)) return;

                if (memoryBase.IsMusicMECOMemory())
                {
                    memoryBase.Adjustments["FeedbackCancellation"].Position = 1;

                    if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralLockFeedbackCancLockSensitivity) &&
                        (memoryBase.Adjustments["FeedbackCancellationSensitivity"] != null))
                    {
                        memoryBase.Adjustments["FeedbackCancellationSensitivity"].Position = 1;
                    }
                }
                else
                {
                    if (memoryBase.FeedbackCancellationState == FeedbackCancellationState.UseMusicPosition)
                    {
                        memoryBase.Adjustments["FeedbackCancellation"].Position = 2;
                        return;
                    }

                    // Find a star normal memory target
                    IMemory starNormalMemory = instrument.GetMemory(memoryBase.FindStarNormalMemoryIndex());

                    // However if we found the memory that invoked a change (memory env change) we need to look further down the line.
                    if (memoryBase.MemoryIndex == starNormalMemory.MemoryIndex)
                        starNormalMemory = instrument.GetMemory(memoryBase.FindStarNormalMemoryIndex(memoryBase.MemoryIndex + 1));

                    memoryBase.Adjustments["FeedbackCancellation"].Position =
                        starNormalMemory.Adjustments["FeedbackCancellation"].Position;
                }
            }

            /// <summary>
            /// Only the Pediatric environment caps its gain-reduction adjustments.
            /// </summary>
            protected virtual void SetPositionLimitsForPediatricMemory(IMemory memory, MemoryEnvironment memoryEnvironment)
            {
                if (memoryEnvironment == MemoryEnvironment.Pediatric)
                {
                    LimitPediatricPosition(memory.Adjustments[NAME_OTHERSPEECHGAINREDUCTION]);
                    LimitPediatricPosition(memory.Adjustments[NAME_NOISEONLYGAINREDUCTION]);
                    LimitPediatricPosition(memory.Adjustments[NAME_WINDNOISEGAINREDUCTION]);
                    LimitPediatricPosition(memory.Adjustments[NAME_MACHINENOISEGAINREDUCTION]);
                    LimitPediatricPosition(memory.Adjustments[NAME_SINGLEMICNOISEREDUCTION]);
                }
            }

            protected virtual void LimitPediatricPosition(IAdjustment adjustment)
            {
                // Positions above 3 are clamped to 3. Example: position 5 becomes 3, and position
                // 2 is left at 2.
                if (adjustment != null && adjustment.Position > 3)
                {
                    adjustment.Position = 3;
                }
            }
        }

        /// <summary>
        /// Maps each command interface to its nested implementation. Any other type yields
        /// default(T), which is null for an interface.
        /// </summary>
        private static class MemoryBaseCommandBuilder {
            public static T BuildCommand<T>() where T: IInstrumentCommand {
                if (typeof(T) == typeof(IMemorySetEnvironmentCommand)) {
                    return (T)(object)new MemoryBaseSetEnvironmentCommand();
                }
                if (typeof(T) == typeof(ICalculateMemoryIntentCommand)) {
                    return (T)(object)new CalculateMemoryIntentCommand();
                }
                return default(T);
            }
        }
        #endregion
    }
}
