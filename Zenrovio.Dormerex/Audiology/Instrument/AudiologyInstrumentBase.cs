using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Abstract class from which all audiology instruments shall inherit.
    /// </summary>
    public abstract class AudiologyInstrumentBase : IAudiologyInstrument, IReserializableUndoItem, IUndoItem, ICloneable, IDisposable
    {
        private const int NAPA_ENG_MALE_VALUE = 148;
        private const int TOPAZ_NX_ENG_MALE_VALUE = 55;
        private const int TOPAZ_ENG_MALE_VALUE = 7;

        private int _numberOfSuppressFiringAdjustmentPositionChangeSequenceFinishes;

        /// <summary>
        /// Event that is raised when a sequence of adjustment position changing transaction starts
        /// and before any IAdjustment associated with IInstrument has its position changed.
        /// For example:  
        /// using(instrument.BeginSetAdjustmentPositionChangesTransaction())
        /// {
        ///     TurnOnEvolvingNoiseReduction.Position=1;
        ///     MicLocation.Position=2;
        ///     etc...
        /// }
        /// 
        /// For the above, instrument.AdjustmentPositionChangeSequenceStarted would be raised once after the using
        /// block has been entered and before any AdjustmentPositionChange event is raised by an IAdjustment
        /// contained in the AdjustmentsCollection of the instrument.
        /// 
        /// This event is also raised when a single IAdjustment.Position has it position changed and doesn't 
        /// reside in a AdjustmentPositionChangeTransaction. 
        /// For example:
        /// instrument.Adjustments.Position=1;
        /// 
        /// For the above, this event will be raised then the Position's AdjustmentPositionChange event is raised.
        /// </summary>
        public event EventHandler AdjustmentPositionChangeSequenceStarted;

        /// <summary>
        /// Event that is raised when a sequence of adjustment position changing transaction is completed
        /// and before any IAdjustment associated with the instrument changes its position
        /// out of using scope.
        /// </summary>
        public event EventHandler<AdjustmentPositionChangeSequenceFinishedEventArgs> AdjustmentPositionChangeSequenceFinished;

        /// <summary>
        /// Allows the about-to-be finished <see cref="AudiologyInstrumentBase.AdjustmentPositionChangeSequenceFinished">sequence</see> 
        /// to suppress <see cref="BinauralInstrumentManager"/>'s behavior of synching another instrument 
        /// to the one being finished (the about-to-be raised sequence finished).
        /// Once ultilized, this property is reset back to false.
        /// </summary>
        public bool SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished { get; set; }

        internal void OnAdjustmentPositionChangeSequenceStarted()
        {
            // Sequences can nest, such as a transaction inside DeserializeIntoForUndo, so the
            // started event is only raised when the outermost sequence begins. Opening three
            // nested sequences raises it once.
            ++m_countCurrentlyInSequence;
            if (m_countCurrentlyInSequence == 1)
            {
                OnAdjustmentPositionChangeSequenceStarted(this, EventArgs.Empty);
            }
        }

        protected virtual void OnAdjustmentPositionChangeSequenceStarted(object sender, EventArgs e)
        {
            if (AdjustmentPositionChangeSequenceStarted != null)
            {
                AdjustmentPositionChangeSequenceStarted(sender, e);
            }
        }

        protected void TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(bool suppress)
        {
            _numberOfSuppressFiringAdjustmentPositionChangeSequenceFinishes = suppress
                ? _numberOfSuppressFiringAdjustmentPositionChangeSequenceFinishes + 1
                : Math.Max(0, _numberOfSuppressFiringAdjustmentPositionChangeSequenceFinishes - 1);
        }

        protected bool SuppressFiringAdjustmentPositionChangeSequenceFinished()
        {
            return _numberOfSuppressFiringAdjustmentPositionChangeSequenceFinishes > 0;
        }

        internal void OnAdjustmentPositionChangeSequenceFinished()
        {
            // This is the counterpart of the started method. Only the outermost finish (the count
            // returning to zero) raises the finished event and resets the changed flag. Every
            // started call must be balanced by exactly one finished call, or the count never
            // reaches zero again.
            m_countCurrentlyInSequence--;
            if (m_countCurrentlyInSequence == 0)
            {
                // The event args take a snapshot of the changed flag and the binaural-suppress
                // flag before the flag is cleared. Handlers therefore see whether anything
                // actually changed during the whole sequence.
                OnAdjustmentPositionChangeSequenceFinished(this, new AdjustmentPositionChangeSequenceFinishedEventArgs(m_anyAdjustmentActuallyChangedThisSequence, SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished));
                m_anyAdjustmentActuallyChangedThisSequence = false;
                SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished = false;
            }
        }

        protected virtual void OnAdjustmentPositionChangeSequenceFinished(object sender, AdjustmentPositionChangeSequenceFinishedEventArgs e)
        {
            // Even when the outer sequence completes, the event is withheld while any suppress
            // request is still outstanding. The counters are still reset in that case.
            if (!SuppressFiringAdjustmentPositionChangeSequenceFinished() && AdjustmentPositionChangeSequenceFinished != null)
            {
                AdjustmentPositionChangeSequenceFinished(sender, e);
            }
        }

        internal void RecordAdjustmentPositionActuallyChanging()
        {
            // Only changes made inside an open sequence are recorded. A change made outside any
            // sequence leaves the flag untouched, so it cannot leak into a later sequence's
            // result.
            if (m_countCurrentlyInSequence > 0)
                m_anyAdjustmentActuallyChangedThisSequence = true;
        }

        internal bool SuppressCalculatingMinMaxDuringAdjustmentPositionChange { get; set; }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsTrueSpeech
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.TrueSpeech);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSpeechUsedAsNormal
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SpeechUsedAsNormal);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsDerivedNormal
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DerivedNormal);
            }
        }

        public virtual bool SupportsAFI
        {
            get
            {
                // AFI is unavailable when memory 0's DirectAudioInput is at position 2, for the
                // listed product families, or for Bluetooth CROS/BiCROS devices. A missing
                // DirectAudioInput adjustment counts as not blocking. This indexes Memories[0], so
                // it assumes at least one memory has been configured.
                return (Memories[0].Adjustments["DirectAudioInput"] == null || Memories[0].Adjustments["DirectAudioInput"].Position != 2) &&
                 !((definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Image) ||
                  (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.InSaga) ||
                  (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.TopazNx) ||
                  (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Topaz) ||
                    (definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Sonic) ||
                    (CrosBiCrosDeviceType == CrosBiCrosDeviceType.Bluetooth));
            }
        }

        public virtual bool SupportsAdvancedAFI
        {
            get { return false; }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsBinauralProcessing
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralProcessing);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsRollOffToDisplayInBalloon
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.RollOffToDisplayInBalloon);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsDiamondCase
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DiamondCase);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsFBCSensitivity
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FBCSensitivity);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsInSitu
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.InSitu);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsVerifyLoudness
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VerifyLoudness);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsVerifyLoudnessPointDragging
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VerifyLoudnessPointDragging);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSoundView
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SoundView);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSwapFitSource
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsSwapFitSource);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSwapFitDestination
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsSwapFitDestination);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsAutoPath
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoPath);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportedAutoPathBeforeInspire30
        {
            get { return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportedAutoPathBeforeInspire30); }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsUserInterface2009
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.UserInterface2009);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        protected bool SupportsFeatureValidationScreen
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FeatureValidationScreen);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsVoiceIQ2
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VoiceIQ2);
            }
        }

        public DateTime ReminderDateInterval
        {
            get { return m_reminderDateInterval; }
        }

        public virtual bool RechargeableBatteryInserted
        {
            get
            {
                return false;
            }
        }

        public virtual bool HighVoltageDetect(out double BatteryVoltage)
        {
            // The base class has no voltage detection. It reports false and sets the voltage to
            // NaN rather than 0, so callers cannot mistake the result for a real reading.
            BatteryVoltage = double.NaN;
            return false;
        }

        public virtual bool RechargeableBatteryHasBeenUsed
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        #region protected member variables
        protected bool m_isFixedDirectional;

        protected ISelfDiagnostics m_SelfDiagnostics;

        /// <summary>
        /// Describes how the instrument is configured (ie the matrix).
        /// </summary>
        protected Matrix m_matrix;

        /// <summary>
        /// Memories which are configured for the instrument.
        /// </summary>
        private Memories m_memories;

        /// <summary>
        /// Memories which are configured for the instrument that are not visible to the HL7 consumer but are visible for data saving/security puproses.
        /// </summary>
        private Memories m_nonVisibleMemories;

        /// <summary>
        /// Instrument adujstments <i>not</i> part of a memory.
        /// </summary>
        private InstrumentAdjustments m_adjustments;

        /// <summary>
        /// Instrument adujstments used for indicator plus and indicator minus volume control plus and minus tones.
        /// </summary>
        private InstrumentAdjustments m_increasePlusDecreaseVCIndicatorAdjustments;

        /// <summary>
        /// Instrument indicators part of a memory used for indicator plus and indicator minus volume control plus and minus tones.
        /// </summary>
        private Dictionary<IndicatorID, IIndicator> m_vcIncreaseAndDecreaseIndicators;

        /// <summary>
        /// Instrument adujstments used for indicators other than indicator plus and indicator minus volume control plus and minus tones.
        /// </summary>
        private InstrumentAdjustments m_indicatorToneAdjustments;

        /// <summary>
        /// Model of the instrument which account for environmental parameters of the instrument.
        /// </summary>
        private Model m_model;

        /// <summary>
        /// Instrument's identity MDA
        /// </summary>
        private IAudiologyIdentityMda m_identityMDA;

        /// <summary>
        /// Instrument's fitting MDA
        /// </summary>
        private IFittingMda m_fittingMDA;

        /// <summary>
        /// A class for managing volume control adjustments.
        /// </summary>
        private VolumeControlManager m_volumeControlManager;

        /// <summary>
        /// A class for managing instrument user adjustments. 
        /// </summary>
        private IUserControlManager m_userControlManager;

        /// <summary>
        /// For the AudiologyInstrumentBase.AdjustmentPositionChangeSequence events, keeps track of
        /// how many sequences of adjustment change transactions that are currently occurring.
        /// </summary>
        protected int m_countCurrentlyInSequence;

        /// <summary>
        /// Keeps track of how many adjustment change transactions that are currently active.
        /// (To be used with IInstrument.AdjustmentPositionChangeSequence).
        /// </summary>
        protected int m_countCurrentlyInAdjustmentsChangeTransaction;
        /// <summary>
        /// Keeps track of how many exclude deserialization transactions that are currently active.
        /// </summary>
        protected int m_countCurrentlyInExcludeParametersFromDeserializationTransaction;

        /// <summary>
        /// Keeps track of whether updating to the stream boost memory is suppressed. If during suppression an update 
        /// is attempted the Memories will be configured when suppression is complete.
        /// </summary>
        protected bool m_updateToStreamBoostMemorySuppressed;

        /// <summary>
        /// Keeps track of whether updates to the stream boost memory are actively being suppressed at the current time.
        /// </summary>
        protected bool m_suppressUpdatesToStreamBoostMemory;

        protected int m_suppressUpdatesToStreamBoostMemoryScopeCount;

        protected bool m_ignoreUpdatesToStreamBoostMemory;

        protected IAudiologyInstrument m_sourceInstrumentForDeserializationParameterExclusion;

        protected IList<ParamIdentifier> m_paramsToExcludeFromDeserializationDuringTransaction;

        /// <summary>
        /// Keeps track of whether any adjustment actually changed as result of some Adjustment.Position setting during
        /// adjustment sequence. This information can be used to determine if anything really changed.
        /// </summary>
        private bool m_anyAdjustmentActuallyChangedThisSequence;

        /// <summary>
        /// Unique ID representing this particular instance of the class.  Used by undo/redo.
        /// </summary>
        private Guid m_UniqueObjectInstanceID;

        /// <summary>
        /// Keeps track of memory environment changes. Consumers of HL7 want to know when the instrument has
        /// been updated by the firmware so that they can ACQ.
        /// </summary>
        protected IndicatorManager m_indicatorMgr;

        private AudiologyInstrumentDefinition definition;

        protected DateTime m_reminderDateInterval = DateTime.MinValue;
        #endregion

        /// <summary>
        /// This stream contains all the external services that have been registered to the AudiologyInstrument.
        /// These services will contain functionality that is beyond the scope of the AudiologyInstrument
        /// and thus the AudiologyInstrument delegates this functionality to its registered services.
        /// </summary>
        public ServiceBroker ExternalServices { get; set; }

        [Obsolete("ServiceBroker is now exposed as its own component/functionality. Call <AudiologyInstrument>.ExternalServices.RegisterService instead.")]
        public void RegisterExternalService<T>(T service)
        {
            ExternalServices.RegisterService(service);
        }

        [Obsolete("ServiceBroker is now exposed as its own component/functionality. Call <AudiologyInstrument>.ExternalServices.UnregisterService instead.")]
        public void UnregisterExternalService<T>()
        {
            ExternalServices.UnregisterService<T>();
        }

        [Obsolete("ServiceBroker is now exposed as its own component/functionality. Call <AudiologyInstrument>.ExternalServices.GetExternalService instead.")]
        public T GetExternalService<T>()
        {
            return ExternalServices.GetService<T>();
        }

        public T GetInstrumentService<T>() where T : class, Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices.IInstrumentService
        {
            return instrumentServiceFactory.GetInstance<T>();
        }

        protected const string _InvalidAddress = "0";
        private const string _InvalidBluetoothAddress = "";
        private const string _InvalidE2EAddress = "0";

        protected TypeMappedFactory<IInstrumentService> instrumentServiceFactory = new TypeMappedFactory<IInstrumentService>();

        protected AudiologyInstrumentBase(AudiologyInstrumentDefinition definition)
        {
            if (definition == null)
            {
                // The definition is required because almost every feature query goes through it.
                throw new System.NullReferenceException("AudiologyInstrumentDefinition must not be null.");
            }
            m_memories = new Memories();
            m_nonVisibleMemories = new Memories();
            m_adjustments = new InstrumentAdjustments();
            m_increasePlusDecreaseVCIndicatorAdjustments = new InstrumentAdjustments();
            m_vcIncreaseAndDecreaseIndicators = new Dictionary<IndicatorID, IIndicator>();
            m_indicatorToneAdjustments = new InstrumentAdjustments();
            m_model = new Model(this);
            m_UniqueObjectInstanceID = Guid.NewGuid();
            m_indicatorMgr = new IndicatorManager();
            m_volumeControlManager = new VolumeControlManager(this);

            //register instrument-hosted services
            //if there is an instrument service that needs to be chosen based on specifics (ie onboard features registry)
            //the definition of the service will need to be lazy loaded at other points (such as
            //DeserializeInto, and AudiologyInstrument.SetFittingMda

            instrumentServiceFactory.Add<IInstrumentLockService>(() => new AudiologyInstrumentBaseLockService((IFittingMdaV1)FittingMDA));
            instrumentServiceFactory.Add<IReceiverTypeService>(() => new AudiologyInstrumentBaseReceiverTypeService((IFittingMdaV1)FittingMDA));

            ExternalServices = new ServiceBroker(this);

            this.definition = definition;
            // Registers this instance as the definition's hook for features whose support depends
            // on runtime state. The hook method returns null when the definition's own
            // configuration should decide.
            this.definition.ExceptionalAudiologyFeatureHook = SupportsExceptionalRuntimeAudiologyFeature;

            SuppressCalculatingMinMaxDuringAdjustmentPositionChange = false;         
        }

        private bool IsRealEarSupportedByCurrentEarhook()
        {
            bool supportsRealEar = false;

            if (Model != null)
            {
                AcousticPlumbingItem apItem = Model.AcousticPlumbingItem;
                if (apItem != null)
                {
                    supportsRealEar = apItem.SupportsIntegratedRealEarMeasurements;
                }
                else
                {
                    // When no acoustic plumbing item is known, real-ear support is assumed. A null
                    // Model, however, yields false.
                    supportsRealEar = true; //must not have any information about which ear hook is being used thus assume true.
                }
            }

            return supportsRealEar;
        }

        private bool? SupportsExceptionalRuntimeAudiologyFeature(AudiologyFeature feature)
        {
            // Returning true or false overrides the definition's static answer for a feature,
            // while null leaves the decision to the configuration.
            switch (feature)
            {
                case AudiologyFeature.AttenuatorModel:
                    return SupportsAFI;
                case AudiologyFeature.WidebandSpecialAudioFile:
                    return SupportsAdvancedAFI;
                case AudiologyFeature.DataLoggingGraph:
                    if (this.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Bluetooth)
                    {
                        return false;
                    }
                    else
                    {
                        return null;
                    }
                case AudiologyFeature.ShowPowerOnLED:
                    if (this.FittingMDA == null)
                    {
                        // ShowPowerOnLED is resolved from the fitting MDA, so querying it before
                        // SetFittingMDA is treated as a usage error rather than answered with a
                        // guess.
                        throw new InvalidOperationException("Cannot check for feature support before setting the FittingMDA");
                    }
                    else
                    {
                        return AudiologyInstrumentBuilder.SupportsAudiologyFeatureFromConfig(this.definition.AudiologyInstrumentConfig, this.FittingMDA, AudiologyFeature.ShowPowerOnLED);
                    }
                case AudiologyFeature.WidebandGainDisplay:
                    return SupportsFullSpeedRealTime();
                case AudiologyFeature.DualRealEar:
                    return IsRealEarSupportedByCurrentEarhook();
                case AudiologyFeature.UsesBluWave3Processing:
                    return AudiologyInstrumentBuilder.InstrumentConfigSupportsBluWave3(this.Definition.AudiologyInstrumentConfig, GetFirmwareVersion ());
                #region No features on public API for bico/cros
                case AudiologyFeature.ShowUserInterface:
                case AudiologyFeature.VoiceIQ:
                case AudiologyFeature.SpeechAndNoiseReduction2:
                case AudiologyFeature.Speech2In1:
                    // Any CROS/BiCROS device type other than Undefined hides these features.
                    // Standard devices fall back to the configuration.
                    if (this.CrosBiCrosDeviceType != CrosBiCrosDeviceType.Undefined)
                    {
                        return false;
                    }
                    else
                    {
                        return null;
                    }
                #endregion No features on public API for bico/cros
                case AudiologyFeature.WidebandOCLPlus:
                    return SupportsWidebandOCLPLus();
                case AudiologyFeature.ReserveGainAdjustments:
                    return this.SupportsDynamicReserveGain();
                case AudiologyFeature.WidebandOCL:
                    return this.SupportsWidebandOCL();
                default:
                    return null;
            }
        }

        protected abstract bool SupportsFullSpeedRealTime();

        protected abstract bool SupportsWidebandOCLPLus();

        protected abstract bool? SupportsWidebandOCL();

        public abstract string GetReceiverPartName();

        protected abstract bool? SupportsDynamicReserveGain();

        public abstract void SetDigitalVC2GToneIndex(bool vcIncreaseAndDecreaseEnable);

        /// <summary>
        /// API to get the value of the global reserve gain for this instrument.
        /// 
        /// This value includes both static and dynamic FBR gain.
        /// Should be overridden for instruments that support reserve gain.
        /// </summary>
        public abstract float InstrumentReserveGain
        {
            get;
        }

        /// <summary>
        /// API to get the settable static reserve gain for this instrument.
        /// This is the desired level that will be decayed to as current gain levels
        /// dynamically go above threshold and require FBR gain.
        /// 
        /// Should be overridden for instruments that support reserve gain.
        /// </summary>
        public abstract float InstrumentStaticReserveGain
        {
            get;
        }

        /// <summary>
        /// API to get the dynamic reserve gain for this instrument.
        /// This is the level that is temporarily being being applied
        /// in order to protect patient from excessive loudness. As gain
        /// levels decrease, the dynamic reserve gain amount will also
        /// decrease down to zero.
        /// 
        /// Should be overridden for instruments that support reserve gain.
        /// </summary>
        public abstract float InstrumentDynamicReserveGain
        {
            get;
        }

        /// <summary>
        /// The public address of the instrument being paired with. Dependent on the
        /// ASIC/PAS lib version. Retrieves the remote control ID for instruments that
        /// are paired with remote control.
        /// </summary>
        /// <value></value>
        public abstract string InstrumentAddress
        {
            get;
        }

        /// <summary>
        /// Updates the TwoStateOutputMode adjustment of this instrument based on currently stored audiogram data in FittingMDA and audiogram data of the inner instrument.
        /// This function should be called when audiogram data is updated in FittingMDA as a result of 
        /// environment change or editing the audiogram curve.
        /// </summary>
        public abstract void UpdateTwoStateOutputMode();
        protected abstract void WriteFittingMDAIntoInnerInstrument();
        protected abstract void WriteIdentityMDAIntoInnerInstrument();
        public abstract string Serialize();
        public abstract string Serialize(SerializationType serializationType);
        public abstract int GetDSPChannelFromFrequency(int freq);

        public abstract string GetTranslatedSynonym(Synonyms synonym);

        public virtual double AudiometerNoiseFloor
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Gets the channels that are used to measure gains related to the ANSI test signal using a ANSI Coupler method
        /// at the indicated threshold (input level).
        /// 
        /// The Minimum curve is the measure OGMC (OSPL 90 - Gain)
        /// The Maximum curve is the measure OSPL 90
        /// </summary>
        /// <param name="memoryIndex">The memory index from which the measurements should be made.</param>
        /// <param name="adjustmentsUsedToMeasure">Position changing of this collection of adjustments is used as the basis
        /// calculating minmax ranges for HL7. Note that if this parameter is null, the currently enabled parameters are changed
        /// should be used to set the minimum and maximum curve.</param>
        /// <param name="level">Defines the input level that is used to measure the output.</param>
        /// <param name="minCurve">Output: This curve provides the minimum output capable for the stimuli given the adjustment positions
        /// specified by channelIndexes. </param>
        /// <param name="maxCurve">Output: This curve provides the maximum output capable for the stimuli given the adjustment positions
        /// specified by channelIndexes.</param>
        /// <remarks>
        /// If the instrument does not have instrument to reference equalization enabled. Use GetAdjustmentMinMaxRangeGain instead.
        /// </remarks>        
        public abstract void GetAdjustmentMinMaxRangeOutput(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, double level, Curve maxCurve, Curve minCurve);

        /// <summary>
        /// This function is not used at the moment so has not been updated.
        /// </summary>        
        public abstract void GetAdjustmentMinMaxRangeOutput(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
                                                   bool[] allowPositionUpPerAdjustment, bool[] allowPositionDownPerAdjustment, double level, Curve maxCurve, Curve minCurve);

        /// <summary>
        /// Gets the channels that are used to measure gains related to the ANSI test signal using a ANSI Coupler method
        /// at the indicated threshold (input level) that are combinded with the additional desired push gains.
        /// 
        /// The Maximum Soft curve is the measure OSPL 90 + soft push
        /// The Minimum Soft curve is measure OSPL 90 + loud push
        /// The Maximum Loud curve is measure OGMC + soft push
        /// The Minimum Loud curve is measure OGMC + loud push
        /// </summary>
        /// <remarks>
        /// If the instrument does not have instrument to reference equalization enabled. Use GetPushableAdjustmentMinMaxRangeGain instead.
        /// </remarks>        
        public abstract void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud);
        /// <remarks>
        /// If the instrument does not have instrument to reference equalization enabled. Use GetPushableAdjustmentMinMaxRangeGain instead.
        /// </remarks>        
        public abstract void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud, bool useMaxOutputAdjustment);

        /// <summary>
        /// Gets the channels that are used to measure gains related to the ANSI test signal using a gain method
        /// at the indicated threshold (input level).
        /// 
        /// The Maximum curve is the measure Gain60
        /// The Minimum curve is the measure Ecutoff (the point that the curve goes flat)
        /// </summary>
        /// <param name="memoryIndex">The memory index from which the measurements should be made.</param>
        /// <param name="adjustmentsUsedToMeasure">Position changing of this collection of adjustments is used as the basis
        /// calculating minmax ranges for HL7. Note that if this parameter is null, the currently enabled parameters are changed
        /// should be used to set the minimum and maximum curve.</param>
        /// <param name="level">Defines the input level that is used to measure the output.</param>
        /// <param name="minCurve">Output: This curve provides the minimum output capable for the stimuli given the adjustment positions
        /// specified by channelIndexes. </param>
        /// <param name="maxCurve">Output: This curve provides the maximum output capable for the stimuli given the adjustment positions
        /// specified by channelIndexes.</param>
        /// <remarks>
        /// If the instrument has instrument to reference equalization enabled. Use GetAdjustmentMinMaxRangeOutput instead.
        /// If only MPO adjustment is used the effects can be measure using the GetAdjustmentMinMaxRangeOutput. 
        /// </remarks>        
        public abstract void GetAdjustmentMinMaxRangeGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, double level, Curve maxCurve, Curve minCurve);

        /// <summary>
        /// This function is not used at the moment so has not been updated.
        /// </summary>        
        public abstract void GetAdjustmentMinMaxRangeGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            bool[] allowPositionUpPerAdjustment, bool[] allowPositionDownPerAdjustment, double level, Curve maxCurve, Curve minCurve);

        /// <summary>
        /// Gets the channels that are used to measure gains related to the ANSI test signal using a gain method
        /// at the indicated threshold (input level) that are combinded with the additional desired push gains.
        /// </summary>
        /// <remarks>
        /// If the instrument has instrument to reference equalization enabled. Use GetPushableAdjustmentMinMaxRangeOutput instead.
        /// If only MPO adjustment is used the effects can be measure using the GetPushableAdjustmentMinMaxRangeOutput.
        /// </remarks>
        public abstract void GetPushableAdjustmentMinMaxRangeGain(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud);

        [Obsolete("Use EnterTestMode instead, this method will go away after Lyon release", true)]
        public abstract void SetToFullOnGain();

        /// <summary>
        /// Attempts to puts the instrument in the given test mode.
        /// </summary>
        /// <param name="testMode">Mode to which to put instrument in</param>
        /// <returns>True if able to put instrument in given testMode, false otherwise.</returns>        
        public abstract bool EnterTestMode(TestMode testMode);        

        /// <summary>
        /// Causes the instrument to exit the test mode. 
        /// </summary>
        public abstract void ExitTestMode();

        /// <summary>
        /// Causes the instrument to exit the test mode in a non-blocking way. This is useful for cases where the read operation 
        /// finished before the instrument could exit the test mode because the instrument didn't respond. This operation is especially
        /// useful for the Sonic family (which don't respond to the test mode a lot).
        /// </summary>
        public abstract void ExitTestModeDuringRead();        

        public abstract void SetToMaxGain();

        public abstract void SetToMaxGain(int memoryIndex);

        /// <summary>
        /// Attempts to set all the crossovers in the specified memory to the default crossover values found in the AdjustmentDefaults.xml file.
        /// </summary>
        /// <param name="memoryIndex">The memory index.</param>
        protected abstract void OnSetCrossoversToDefaults(int memoryIndex);

        /// <summary>
        /// Indicates whether the other instrument has the same hybrid id of this instrument. See HybridConstraint for more information.
        /// </summary>
        /// <param name="otherInstrument"></param>
        /// <returns></returns>
        public abstract bool HasSameHybridId(IAudiologyInstrument otherInstrument);

        public void SetFitDepth(FitDepth fitDepth)
        {
            this.Definition.SetFitDepth(fitDepth);

            // The fit depth can only be written to the identity MDA in normal access mode.
            // Privileged mode is dropped temporarily and then restored, so the caller's access
            // mode is unchanged afterwards. If the write throws, privileged mode is not restored.
            if ((m_identityMDA != null) && (m_identityMDA is AudiologyIdentityMdaV1))
            {
                AudiologyIdentityMdaV1 audiology = (AudiologyIdentityMdaV1)m_identityMDA;
                bool inPrivMode = audiology.AccessMode == AudiologyIdentityMdaAccessMode.Privileged;
                if (inPrivMode) audiology.AccessMode = AudiologyIdentityMdaAccessMode.Normal;
                ((AudiologyIdentityMdaV1)m_identityMDA).FitDepthId = (int)fitDepth;
                if (inPrivMode) audiology.AccessMode = AudiologyIdentityMdaAccessMode.Privileged;
            }
        }

        /// <summary>
        /// Indicates whether the instrument supports the specified circuit feature.
        /// </summary>
        /// <param name="circuitFeature"></param>
        /// <returns></returns>
        public bool IsFeatureSupported(CircuitFeatures circuitFeature)
        {
            return Definition.SupportsCircuitFeature(circuitFeature);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSpeechInNoise()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SpeechInNoise);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSpeechInNoiseForDataLoggingOnly()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SCEOnlyForDataLogging);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool FirmwareSupportsSpeechInNoise()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FirmwareSupportsSpeechInNoise);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsEarToEar
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.EarToEar);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsWireless
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.Wireless);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsReserveGainAdjustments
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.ReserveGainAdjustments);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSelfLearning
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsFrequencyTranslation
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsDualCompressionRatios
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionRatios);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsNonAcousticInput
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.NonAcousticInput);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsSingleExpertAssistantView
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SingleExpertAssistantView);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsAutomaticAdaptiveDirectionality
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveDirectionality);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsAutomaticAdaptiveDirectionalityPlus
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveDirectionalityPlus);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsAdjustableVCSprinklerDirection
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.AdjustableVCSprinklerDirection);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsVentModel
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VentModel);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsThreeDSpeechMapping()
        {
            return definition.SupportsAudiologyFeature(AudiologyFeature.ThreeDSpeechMapping);
        }

        public void GetAdjustmentMinMaxRangeOutput(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, InputLevel inputLevel, Curve maxCurve, Curve minCurve)
        {
            GetAdjustmentMinMaxRangeOutput(memoryIndex, adjustmentsUsedToMeasure, m_model.GetInputLevelFromEnum(inputLevel, memoryIndex), maxCurve, minCurve);
        }

        public void GetAdjustmentMinMaxRangeGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, InputLevel inputLevel, Curve maxCurve, Curve minCurve)
        {
            GetAdjustmentMinMaxRangeGain(memoryIndex, adjustmentsUsedToMeasure, m_model.GetInputLevelFromEnum(inputLevel, memoryIndex), maxCurve, minCurve);
        }

        public virtual void ChangeMultipleAdjustments(IAdjustment[] adjustmentsToChange, int[] newPositions)
        {
            // The two arrays are paired by index, so a length mismatch is rejected before anything
            // changes. Null entries in the adjustments array are skipped, and their positions are
            // ignored.
            if (adjustmentsToChange.Length != newPositions.Length)
            {
                throw new AudiologyException("NewPositions array passed in does not have the same number of items as the AdjustmentsToChange array.");
            }
            // Wrapping the changes in one transaction means listeners get a single
            // started/finished pair, not one pair per adjustment.
            using (BeginAdjustmentChangeTransaction())
            {
                for (int i = 0, upper = newPositions.GetUpperBound(0); i <= upper; i++)
                {
                    if (adjustmentsToChange[i] != null)
                    {
                        adjustmentsToChange[i].Position = newPositions[i];
                    }
                }
            }
        }

        public ExcludeParametersFromDeserializationTransaction BeginExcludeParametersFromDeserializationTransaction(IAudiologyInstrument sourceInstrument)
        {
            return BeginExcludeParametersFromDeserializationTransaction(sourceInstrument, null);
        }

        public ExcludeParametersFromDeserializationTransaction BeginExcludeParametersFromDeserializationTransaction(IAudiologyInstrument sourceInstrument, IList<ParamIdentifier> paramsToExclude)
        {
            // The count nests, but the source instrument and the parameter list hold only the most
            // recent transaction's values. Ending any transaction clears both, even if outer
            // transactions are still open.
            m_countCurrentlyInExcludeParametersFromDeserializationTransaction += 1;
            m_sourceInstrumentForDeserializationParameterExclusion = sourceInstrument;
            m_paramsToExcludeFromDeserializationDuringTransaction = paramsToExclude;
            return new ExcludeParametersFromDeserializationTransaction(this, sourceInstrument, paramsToExclude);
        }

        internal void EndExcludeParametersFromDeserializationTransaction()
        {
            --m_countCurrentlyInExcludeParametersFromDeserializationTransaction;
            m_sourceInstrumentForDeserializationParameterExclusion = null;
            m_paramsToExcludeFromDeserializationDuringTransaction = null;
        }

        public virtual void ConfigureForIndicatorPlaybackIfNecessary()
        {
            // does nothing in this class
        }

        public SuppressUpdatesToStreamBoostMemoryTransaction BeginSuppressUpdatesToStreamBoostMemoryTransaction()
        {
            // Only the outermost suppression scope resets the "update was attempted" flag and
            // turns suppression on. Nested scopes only increase the count.
            if (m_suppressUpdatesToStreamBoostMemoryScopeCount == 0)
            {
                m_updateToStreamBoostMemorySuppressed = false;
                m_suppressUpdatesToStreamBoostMemory = true;
            }
            m_suppressUpdatesToStreamBoostMemoryScopeCount++;

            return new SuppressUpdatesToStreamBoostMemoryTransaction(this);
        }

        public IgnoreUpdatesToStreamBoostMemoryTransaction BeginIgnoreUpdatesToStreamBoostMemoryTransaction()
        {
            // The ignore flag is a plain bool, not a count. Ending any ignore transaction clears
            // it, even when ignore transactions are nested.
            m_ignoreUpdatesToStreamBoostMemory = true;
            return new IgnoreUpdatesToStreamBoostMemoryTransaction(this);
        }

        internal void EndSuppressUpdatesToStreamBoostMemoryTransaction()
        { 
            m_suppressUpdatesToStreamBoostMemoryScopeCount--;
            // Once the last scope closes, a deferred reconfiguration runs if an update was
            // attempted while suppressed, unless an ignore transaction is active. The attempted
            // flag is cleared either way.
            if (m_suppressUpdatesToStreamBoostMemoryScopeCount == 0)
            {
                m_suppressUpdatesToStreamBoostMemory = false;

                if ((!this.m_ignoreUpdatesToStreamBoostMemory)
                    && (m_updateToStreamBoostMemorySuppressed))
                {
                    ConfigureForIndicatorPlaybackIfNecessary();
                }
                m_updateToStreamBoostMemorySuppressed = false;
            }
        }
        internal void EndIgnoreUpdatesToStreamBoostMemoryTransaction()
        {
            m_ignoreUpdatesToStreamBoostMemory = false;
        }

        public AdjustmentChangeTransaction BeginAdjustmentChangeTransaction()
        {
            return BeginAdjustmentChangeTransaction(false);
        }

        public AdjustmentChangeTransaction BeginAdjustmentChangeTransaction(bool suppress)
        {
            // The start notifications are sent only when the outermost transaction opens, and only
            // if it is not suppressed. A suppressed outer transaction sends no notifications for
            // its nested ones either, even if they are not suppressed.
            m_countCurrentlyInAdjustmentsChangeTransaction++;
            if((m_countCurrentlyInAdjustmentsChangeTransaction == 1) && !suppress)
            {
                OnAdjustmentPositionChangeSequenceStarted();
                OnBeginAdjustmentChangeTransaction();
            }
            return new AdjustmentChangeTransaction(this, suppress);
        }

        protected virtual void OnBeginAdjustmentChangeTransaction()
        {
        }

        internal void EndAdjustmentChangeTransaction(bool suppress)
        {
            --m_countCurrentlyInAdjustmentsChangeTransaction;
            // The end must use the same suppress value as the matching begin. Otherwise a finished
            // event is raised without a started one, or the sequence count is left unbalanced.
            if (m_countCurrentlyInAdjustmentsChangeTransaction == 0 && !suppress)
            {
                // The changed flag is captured before OnAdjustmentPositionChangeSequenceFinished,
                // because that method resets it once the outermost sequence ends.
                bool saveState = m_anyAdjustmentActuallyChangedThisSequence;
                OnEndAdjustmentChangeTransaction(saveState);
                OnAdjustmentPositionChangeSequenceFinished();
            }
        }

        protected virtual void OnEndAdjustmentChangeTransaction(bool anyAdjustmentActuallyChangedThisSequence)
        {
        }

        public bool CurrentlyInAdjustmentChangeTransaction
        {
            get
            {
                return m_countCurrentlyInAdjustmentsChangeTransaction > 0;
            }
        }       

        public virtual bool IsCompatible(IAudiologyInstrument otherInstrument)
        {
            if (otherInstrument == null)
            {
                throw new ArgumentNullException("otherInstrument", "otherInstrument cannot be null");
            }

            // Both identity MDAs are cast directly to V1, so an instrument with a different
            // identity MDA type throws here instead of returning false.
            AudiologyIdentityMdaV1 idMda = (AudiologyIdentityMdaV1)IdentityMDA;
            AudiologyIdentityMdaV1 otherIdMda = (AudiologyIdentityMdaV1)otherInstrument.IdentityMDA;
            return (Definition.FirmwareConfig.IsCompatibleWith(otherInstrument.Definition.FirmwareConfig) && (idMda.IsIdentityCompatible(otherIdMda)));
        }

        public virtual bool CanBeFitTogether(IAudiologyInstrument otherInstrument, out bool selfNeedsUpgrade, out bool otherInstNeedsUpgrade)
        {
            selfNeedsUpgrade = false;
            otherInstNeedsUpgrade = false;
            return true;
        }       

        public void CopyFitting(IAudiologyInstrument sourceInstrument)
        {
            if (!this.IsCompatible(sourceInstrument))
            {
                throw new AudiologyException("Instruments are not compatible. It is only possible to CopyFitting when instruments are compatible.");
            }

            //capture the data in the fitting MDA that need to remain the same.
            CopyFittingMementoAspect copyFittingMementoAspect = GetCopyFittingAspect(sourceInstrument);
            copyFittingMementoAspect.TakePreCopySnapshot(sourceInstrument);

            DoPreCopyFitting(sourceInstrument);
            try
            {
                WriteFittingFrom(sourceInstrument);
            }
            finally
            {
                DoPostCopyFitting(sourceInstrument);
            }

            copyFittingMementoAspect.RestoreSnapshotData();
        }

        protected abstract void DoPreCopyFitting(IAudiologyInstrument sourceInstrument);
        protected abstract void DoPostCopyFitting(IAudiologyInstrument sourceInstrument);
        protected abstract CopyFittingMementoAspect GetCopyFittingAspect(IAudiologyInstrument sourceInstrument);

        protected virtual void WriteFittingFrom(IAudiologyInstrument sourceInstrument)
        {
            AudiologyInstrumentBase clone = this;
            // A fitting is copied by round-tripping through the undo serialization format with
            // aid-is-king data skipped. The target takes the source's undo state, apart from
            // whatever the snapshot aspect restores afterwards.
            byte[] serializedState = sourceInstrument.SerializeForUndo();
            ((IUndoItem)clone).DeserializeIntoForUndo(serializedState, true);
        }

        protected virtual IUserControlManager CreateAppropriateUserControlManager()
        {
            return new UserControlManager(this);
        }

        public abstract IByteBuffer GetByteBufferForMda(AudiologyIdentityMdaType mdaType);

        /// <summary>
        /// Copies the real-ear measurement data of this instrument's model into the model of the given instrument.
        /// </summary>
        /// <param name="sourceInstrument">Instrument whose model receives the real-ear measurement data.</param>
        public virtual void CopyRealEarMeasurementDataInto(IAudiologyInstrument sourceInstrument)
        {
            // Data flows from this instrument into the argument, even though the parameter is
            // called sourceInstrument.
            Model.CopyRealEarMeasurementDataInto(sourceInstrument.Model);
        }

        public abstract IDataLog ConstructDataLog(bool useSampleLogData);

        public abstract IDataLog AttachDataLogToInstrument(IDataLog dataLog);

        public abstract IDataLog GetDataLog();

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool DataLoggingOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DataLoggingControl);
            }
        }

        public bool AdvancedRealEarMeasurementOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.AdvancedRealEarMeasurement);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SelfDiagnosticsOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnosis);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool PowerOnIndicatorOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.PowerOnIndicator);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool VCBySoundClassDataLogOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VCBySoundClassDataLog);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool CombinedSpeechInNoiseAndNoiseForDataLoggingOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SEPlusDLLevels);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SingleMicNoiseReductionOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.SingleMicNoiseReduction);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool StoreMSGCurvesOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.StoreMSGCurves);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool WhoopManagementOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.WhoopManagement);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool DTMFRemoteProgrammingOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMFProgramming);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool IndicatorsGeneration2Offered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.GeneratorVersion);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool IsFittingSummaryOffered()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FittingSummary);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool VCAllows7PositionsAnd2dbStepSizeOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VolumeControlStepSize);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool DAIAdvancedOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.DirectAudioInputAdvanced);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool FittingReportGeneration2Offered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.FittingReportVersion);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool VCToneIndexesGeneration2Offered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorTonesGenerationVersion);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool VCToneIndexesGeneration3Offered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.VCToneIndexesGeneration3);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool MusicGenreOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicGenre);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool OutdoorMemoryAsDefaultWhileCreationOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.OutdoorMemoryAsDefaultWhenCreation);
            }
        }

        /// <summary>
        /// See: SupportsWireless
        /// </summary>
        [Obsolete("Use SupportsWireless instead")]
        public bool WirelessConfigurationOffered
        {
            get
            {
                return this.Definition.SupportsAudiologyFeature(AudiologyFeature.Wireless);
            }
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public abstract bool DigitalDampingOffered
        {
            get;
        }

        public bool BaselineSucceededAndSelfDiagnosticFailed
        {
            // This is true only when a baseline was attempted and captured, diagnostics reached a
            // completed state, and the diagnostics did not pass. It is false when self-diagnosis
            // is not supported.
            get { return SelfDiagnostics != null && SelfDiagnostics.BaselineAttempted && SelfDiagnostics.BaselineCaptured && SelfDiagnostics.DiagnosticsCompletedState != DiagnosticsCompletedState.None && !SelfDiagnostics.DiagnosticsPassed; }
        }

        public ISelfDiagnostics SelfDiagnostics
        {
            get
            {
                if (this.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfDiagnosis))
                {
                    // The diagnostics object is created lazily and cached. Instruments that do not
                    // support self-diagnosis always return null and never create it.
                    if (m_SelfDiagnostics == null)
                    {
                        m_SelfDiagnostics = CreateSelfDiagnostics();
                    }
                    return m_SelfDiagnostics;
                }
                else
                {
                    return null;
                }
            }
        }

        public abstract ISelfDiagnostics CreateSelfDiagnostics();

        public abstract IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog);

        public abstract IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog, MemoryType memoryType);

        /// <summary>
        /// See: Definition.CalibrationsSupported
        /// </summary>
        [Obsolete("Use Definition.CalibrationsSupported instead.")]
        public CalibrationType SupportedCalibration()
        {
            return this.Definition.CalibrationsSupported;
        }

        public abstract YesNoUnknown IsInstrumentCalibrated(CalibrationType calibrationType);

        public abstract YesNoUnknown IsCompensated();

        public abstract void SetToMfgSettings();

        public abstract void SetToShipSettings();

        public abstract bool PrivateFirmwareAccessEnabled { get; set; }

        public abstract FirmwareInfo[] GetAvailableFirmwarePrograms();

        public abstract Version GetFirmwareVersion();

        public abstract bool FixAid();

        public abstract ForcedChangeType FixAidWhenBroughtIntoFitting();

        public abstract IAdjacentChannelConstraintEnforcer GetAdjacentChannelConstraintEnforcer();

        public abstract IModeledGainResponseProvider GetModeledGainResponseProvider();

        public abstract void ServiceRegistered(object service);

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool SupportsUserControlDialog()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.UserControlDialog);
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool CompensationSupported()
        {
            return this.Definition.SupportsAudiologyFeature(AudiologyFeature.Compensation);
        }

        /// <summary>
        /// The base class accepts every FeatureID. The answer does not depend on the feature.
        /// </summary>
        public bool SupportsAudiologyFeature(FeatureID feature)
        {
            return true;
        }

        public bool IsFixedDirectional
        {
            get { return m_isFixedDirectional; }
        }

        /// <summary>
        /// Straight cut and dry answer on whether an instrument is a Frequency Translation candidate because
        /// it has the proper Frequency Translation configuration with a valid audiogram
        /// </summary>
        public bool IsFrequencyTranslationCandidate
        {
            get { return IsFrequencyTranslationBestFitCandidate(true); }
        }

        public bool IsFrequencyTranslationBestFitCandidate(bool checkBorderlineCandidacy)
        {
            // The fitting MDA is cast to V1 without a check, so this throws if no fitting MDA is
            // set.
            IFittingMdaV1 mda = (IFittingMdaV1)m_fittingMDA;

            Audiogram audiogram = mda.GetAudiogramCopy(true);
            if (audiogram != null)
            {
                AudiogramCurve dataCurve = audiogram.GetATLOrBoneThresholdCurve(Side, mda.FittingFormula);

                FittingFormula thisFormula = mda.FittingFormula;

                var otherInstrument = this.GetOtherSideInstrument();

                IFittingMdaV1 otherMda = (otherInstrument != null)
                                             ? (IFittingMdaV1)otherInstrument.FittingMDA
                                             : null;

                AudiogramCurve otherCurve = (otherMda != null)
                                                ? otherMda.GetAudiogramCopy(true).GetATLOrBoneThresholdCurve(
                                                      this.Side.OtherSide(), otherMda.FittingFormula)
                                                : null;

                // If the other side's audiogram is similar, the combined curve replaces this
                // side's curve, so both ears are judged on the same data.
                if (otherCurve != null)
                {
                    //if other curve is also there, and they are similar return the combined curve
                    if (AudiogramProcessor.AreAudiogramsSimilar(dataCurve, otherCurve, thisFormula, otherMda.FittingFormula))
                    {
                        dataCurve = AudiogramProcessor.CombinedAudiogram(dataCurve, otherCurve, thisFormula).GetATLCurve(Side);
                    }
                }

                if (dataCurve != null)
                {
                    Curve storedData = new Curve(dataCurve.Keys);

                    foreach (int dataFreq in dataCurve.Keys)
                    {
                        storedData[dataFreq] = dataCurve[dataFreq].Value;
                    }

                    if (!checkBorderlineCandidacy)
                    {
                        return FrequencyTranslation.IsNormalBestFitCandidate(storedData, mda.PediatricGroup, otherCurve,
                                                                             mda.FittingFormula,
                                                                             otherMda != null
                                                                                 ? otherMda.FittingFormula
                                                                                 : (FittingFormula)(-1));
                    }

                    return FrequencyTranslation.IsBorderlineBestFitCandidate(storedData, mda.PediatricGroup, otherCurve,
                        mda.FittingFormula,
                        otherMda != null
                            ? otherMda.FittingFormula
                            : (FittingFormula)(-1));
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a mapping of verify comfort frequency to channel 
        /// indexes used to measure its gains.  This is used by HL7 to
        /// generate the loudness comfort curves.
        /// </summary>
        public virtual SortedList<int, int[]> VerifyComfortFrequencyChannelIndexMap
        {
            get
            {
                SortedList<int, int[]> verifyFrequencyToChannelIndexMap = new SortedList<int, int[]>();

                if (Definition.SupportsAudiologyFeature(AudiologyFeature.VerifyLoudness))
                {
                    foreach (FrequencyChannelRelationship frequencyChannelRelationship in VerifyComfortFrequencyChannelRelationships)
                    {
                        if (
                            Definition.SupportsAudiologyFeature(AudiologyFeature.VerifyLoudnessPointDragging))
                        {
                            // The channel indexes are cloned so that callers cannot change the
                            // shared relationship data.
                            verifyFrequencyToChannelIndexMap.Add(frequencyChannelRelationship.Frequency,
                                                                 frequencyChannelRelationship.ChannelIndexes.Clone() as
                                                                 int[]);
                        }
                        else
                        {
                            // When point dragging is not supported, the frequency is still listed,
                            // but with no channels.
                            verifyFrequencyToChannelIndexMap.Add(frequencyChannelRelationship.Frequency,
                                                                 new int[0] /*empty for verify comfort dragging*/);
                        }
                    }
                }

                return verifyFrequencyToChannelIndexMap;
            }
        }
        protected List<FrequencyChannelRelationship> VerifyComfortFrequencyChannelRelationships
        {
            get
            {
                return ProductFeatures.VerifyComfortFrequencyChannelRelationshipsFor(Definition);
            }
        }

        protected internal virtual void BeginMemoryEnvironmentChange()
        {
            FireUndoTransactionBegin("Environment Changed");
        }

        protected internal virtual void EndMemoryEnvironmentChange(int memoryIndex)
        {
            FireUndoTransactionEnd();
        }

        protected internal virtual void FireUndoTransactionBegin(string undoRedoText)
        {
            if (UndoTransationBegin != null)
            {
                UndoTransationBegin(this, new UndoTransactionEventArgs(undoRedoText, Side));
            }
        }

        protected internal virtual void FireUndoTransactionEnd()
        {
            if (UndoTransactionEnd != null)
            {
                UndoTransactionEnd(this, UndoTransactionEventArgs.Empty);
            }
        }

        protected internal virtual void FireUndoTransactionRollBack()
        {
            if (UndoTransactionRollBack != null)
                UndoTransactionRollBack(this, EventArgs.Empty);
        }

        protected internal virtual void FireUndoTransactionAbort()
        {
            if (UndoTransactionAbort != null)
                UndoTransactionAbort(this, EventArgs.Empty);
        }

        /// <summary>
        /// Represents the desired reserve/RPG the fitter wants to be applied to the output of the instrument
        /// to protect from excessive loudness.
        /// </summary>
        public float DesiredReserveGain { get; set; }

        protected virtual void PostUndoDeserializeActions(byte[] blobState)
        {
            // Code that inheritors of this should override.
            // Meant to be used for updating more firmware capabilities such as 
            // Speech In Noise that need to have deserialization complete first.
        }

        public void DeserializeIntoForUndo(byte[] blobState)
        {
            DeserializeIntoForUndo(blobState, true);
        }

        public void DeserializeIntoForUndo(byte[] blobState, bool skipAidIsKingData)
        {
            // The outer started/finished pair is kept open across the transaction and around the
            // post-deserialize hook's predecessor. Because of this the finished event fires even
            // if deserialization throws, and the nested transaction does not raise its own pair.
            OnAdjustmentPositionChangeSequenceStarted();
            try
            {
                using (BeginAdjustmentChangeTransaction())
                {
                    OnDeserializeInto(blobState, skipAidIsKingData);
                }
            }
            finally
            {
                OnAdjustmentPositionChangeSequenceFinished();
                // Runs after the sequence has closed, including after a failure, so subclasses
                // work on state that has been fully deserialized.
                PostUndoDeserializeActions(blobState);
            }
        }

        protected abstract void OnDeserializeInto(byte[] serializedData, bool skipAidIsKingData);

        public abstract byte[] SerializeForUndo();

        public abstract byte[] ReserializeForUndo(byte[] serializedData);

        /// <summary>
        /// Since IUndoItem extends IComparable, we need to provide an external ID that identifies this particular instance
        /// of this class. The external ID is used by the HL7 layer to attempt to keep the instance of the HL7 object consistent
        /// with this intance.
        /// </summary>
        public Guid UniqueObjectInstanceID
        {
            get { return m_UniqueObjectInstanceID; }
        }

        public event UndoTransationEventHandler UndoTransactionEnd;

        public event UndoTransationEventHandler UndoTransationBegin;

        private List<SerializationMemoryBlock> m_unreadMemoryBlocks = new List<SerializationMemoryBlock>(); 
        public void RecordMemoryBlockHasNotBeenRead(SerializationMemoryBlock block)
        {
            m_unreadMemoryBlocks.Add(block);
        }

        public void RecordMemoryBlockHasBeenRead(SerializationMemoryBlock block)
        {
            m_unreadMemoryBlocks.Remove(block);
            // Reading a block that was pending makes it valid to serialize, so listeners are asked
            // to refresh the stored undo state.
            if (RequestReserializeForUndo != null)
            {
                RequestReserializeForUndo(this, EventArgs.Empty);
            }
        }
        public bool IsMemoryBlockValidToSerialize(SerializationMemoryBlock block)
        {
            // A block recorded as unread stays invalid until a matching read is recorded. List
            // removal takes out one entry at a time, so a block recorded twice needs two reads.
            return !m_unreadMemoryBlocks.Contains(block);
        }
        public event EventHandler RequestReserializeForUndo;
        public event EventHandler UndoTransactionAbort;
        public event EventHandler UndoTransactionRollBack;

        public virtual Object Clone()
        {
            // Cloning is a full serialize/deserialize round trip, so the clone shares no object
            // references with this instance.
            return AudiologyInstrumentBuilder.Deserialize(Serialize(), true);
        }

        public void Dispose()
        {
            // Subclasses dispose their own parts first, while the model, adjustments and memories
            // they might use are still alive.
            ChildDispose();

            if (m_model != null)
            {
                m_model.Dispose();
                m_model = null;
            }            

            if (Adjustments != null)
            {
                Adjustments.Dispose();
            }

            foreach (IMemory memory in GetAllMemories())
            {
                foreach (IChannel channel in memory.Channels)
                {
                    ((ChannelBase)channel).Dispose();
                }
                memory.Channels.Clear();
                memory.Bands.Dispose();
                memory.Adjustments.Dispose();
            }

            // Setting both MDAs to null unhooks their Changed and audiogram handlers, so a
            // disposed instance stops receiving MDA events.
            SetIdentityMDA(null);
            SetFittingMDA(null);
        }

        protected virtual void ChildDispose()
        {
        }

        #region Instrument Level MDA

        /// <summary>
        /// Instrument's identity MDA
        /// </summary>
        public IAudiologyIdentityMda IdentityMDA
        {
            get
            {
                return m_identityMDA;
            }
        }

        /// <summary>
        /// Instrument's fitting MDA
        /// </summary>
        public IFittingMda FittingMDA
        {
            get
            {
                return m_fittingMDA;
            }
        }

        protected internal void SetIdentityMDA(IAudiologyIdentityMda identityMDA)
        {
            if (m_identityMDA != null)
            {
                m_identityMDA.Changed -= IdentityMdaChanged;
            }

            m_identityMDA = identityMDA;

            if (m_identityMDA != null)
            {
                m_identityMDA.Changed += IdentityMdaChanged;
                // The handler is invoked straight away so that the inner instrument reflects the
                // new MDA without waiting for its first change.
                IdentityMdaChanged(this, EventArgs.Empty);
            }
        }

        protected internal void SetFittingMDA(IFittingMda fittingMDA)
        {
            // The handlers are removed from the old MDA before it is replaced, so it cannot keep
            // calling into this instance. The MDA must implement IFittingMdaV1, because the cast
            // is unchecked.
            if (m_fittingMDA != null)
            {
                m_fittingMDA.Changed -= m_fittingMDA_Changed;
                var fittingMdaV1 = (IFittingMdaV1) m_fittingMDA;
                fittingMdaV1.AudiogramChanged -= FittingMDAAudiogramChanged;
                fittingMdaV1.TwoStateOutputModeUpdateNeeded -= m_fittingMDA_TwoStateOutputModeUpdateNeeded;
            }

            m_fittingMDA = fittingMDA;

            if (m_fittingMDA != null)
            {
                m_fittingMDA.Changed += m_fittingMDA_Changed;
                var fittingMdaV1 = (IFittingMdaV1) m_fittingMDA;
                fittingMdaV1.AudiogramChanged += FittingMDAAudiogramChanged;
                fittingMdaV1.TwoStateOutputModeUpdateNeeded += m_fittingMDA_TwoStateOutputModeUpdateNeeded;
                // The write is forced immediately, mirroring SetIdentityMDA. A null MDA triggers
                // no write.
                m_fittingMDA_Changed(this, EventArgs.Empty);
            }
        }

        private void IdentityMdaChanged(object sender, EventArgs e)
        {
            //Force the place that depends on the MDA's data to update the inner instrument.
            WriteIdentityMDAIntoInnerInstrument();
        }

        private void m_fittingMDA_Changed(object sender, EventArgs e)
        {
            //Force the place that depends on the MDA's data to update the inner instrument.
            WriteFittingMDAIntoInnerInstrument();
        }

        private void m_fittingMDA_TwoStateOutputModeUpdateNeeded(object sender, EventArgs e)
        {
            UpdateTwoStateOutputMode();
        }

        protected virtual void FittingMDAAudiogramChanged(object sender, ACAudiogramChangedEventArgs e)
        {
        }

        #endregion

        public virtual object SerializeAsObject()
        {
            return SerializeForUndo();
        }

        public virtual void DeserializeObject(object serializedObject)
        {
            // Only byte arrays produced by SerializeAsObject are accepted.
            if (serializedObject is byte[])
            {
                DeserializeIntoForUndo((byte[])serializedObject);
            }
            else
            {
                throw new ArgumentException("Expected byte[] as serializedObject");
            }
        }

        #region Instrument Input/Output

        /// <summary>
        /// Updates the instrument with received data associated with FittingMda.
        /// </summary>
        /// <param name="dataSet"></param>
        protected internal void DeserializeFitting(DataSet dataSet)
        {
        }

        #endregion        

        #region public Instrument instance variables

        /// <summary>
        /// Section markers used in the serialized form of the instrument.
        /// </summary>
        public const string SERIALIZATION_VERSION = "[SerializedVersion]";
        public const string SERIALIZED_RECEIVER_LINEARITY = "[SerializeReceiverLinearity]";
        public const string SERIALIZED_MEMORY1 = "[SerializeMemory1]";
        public const string SERIALIZED_MEMORY2 = "[SerializeMemory2]";
        public const string SERIALIZED_MEMORY3 = "[SerializeMemory3]";
        public const string SERIALIZED_MEMORY4 = "[SerializeMemory4]";
        public const string SERIALIZED_GLOBAL_PARAMETERS = "[SerializeGlobalParameters]";
        public const string SERIALIZED_ACS_GLOBAL_PARAMETERS = "[SerializeGlobalACSParameters]";
        public const string LINKED_MEMORIES = "[LinkedMemories]";
        public const string SERIALIZED_FITTING_DATA = "[SerializeFittingData]";
        public const string SERIALIZED_IDENTITY_MDA = "[SerializeIdentityMda]";
        public const string DATA_LOG = "[DataLog]";
        public const string MODEL_CONFIGURATION_DATA = "[ModelConfigurationData]";
        public const string FIRMWARE_CONFIGURATION = "[FirmwareConfiguration]";
        public const string SERIALIZED_ENGINEERING_IDENTITY_MDA = "[SerializedEngineeringInstrumentIdentityMda]";
        public const string SERIALIZED_SELF_DIAGNOSTICS = "[SerializeSelfDiagnostic]";
        public const string SERIALIZED_REMINDER_DATE = "[ReminderDate]";
        public const string SERIALIZED_FITTING_SOFTWARE = "[SerializeFittingSoftwareBlock]";

        public bool NotProcessedDueToFactoryReset { get; set; }

        #endregion


        /// <summary>
        /// Adjustment you can use to get the Gain/VC adjustment, not the push Gain. Usually this is "Gain" or in the case of
        /// Equinox VolumeControl.
        /// </summary>
        public virtual IAdjustment VolumeControlEnabledAdjustment
        {
            get
            {
                IAdjustment vcAdj = null;

                IAdjustment gainAdjust = VolumeControlManager.GetGainAdjustment(true);
                if (gainAdjust != null)
                {
                    // The enable switch is found by naming convention: the gain adjustment name
                    // with "Enabled" appended, for example "Gain" becomes "GainEnabled". It
                    // returns null when there is no gain adjustment or no such switch.
                    string gainEnableName = gainAdjust.Name + "Enabled";
                    vcAdj = Adjustments[gainEnableName];
                }

                return vcAdj;
            }
        }

        /// <summary>
        /// Gets the position of the voice language adjustment whose taper value maps to English,
        /// or -1 if there is none.
        /// </summary>
        public int DefaultVoiceLanguagePosition
        {
            get
            {
                if (Adjustments["VoiceLanguage"] != null)
                {
                    IAdjustment adjustment = Adjustments["VoiceLanguage"];
                    for (int i = 0; i < adjustment.Taper.Count; i++)
                    {
                        // The first taper entry that matches any of the three constants wins. Its
                        // index is returned, not its taper value.
                        if (adjustment.Taper[i] == TOPAZ_ENG_MALE_VALUE ||
                            adjustment.Taper[i] == TOPAZ_NX_ENG_MALE_VALUE ||
                            adjustment.Taper[i] == NAPA_ENG_MALE_VALUE)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns the patient name in the audiology MDA
        /// </summary>
        public virtual String PatientName
        {
            get
            {
                if (!(FittingMDA is IFittingMdaV2))
                {
                    return String.Empty;
                }

                return (FittingMDA as IFittingMdaV2).PatientName;
            }
            set
            {
                if (FittingMDA is IFittingMdaV2)
                {
                    (FittingMDA as IFittingMdaV2).PatientName = value;
                }
            }
        }

        public virtual Side Side
        {
            get
            {
                if (!(FittingMDA is IFittingMdaV1))
                {
                    // 0 is returned when the fitting MDA is missing or is not V1. Setting a value
                    // is silently ignored in that case.
                    return 0;
                }

                return (FittingMDA as IFittingMdaV1).Side;
            }
            set
            {
                if (FittingMDA is IFittingMdaV1)
                {
                    (FittingMDA as IFittingMdaV1).Side = value;
                }
            }
        }

        public virtual string PairAddress
        {
            get
            {
                // The pair is formatted as upper-case hex of the unsigned value, for example
                // DisplayPair 255 gives "FF". Without a V2 MDA the result is "0".
                return (FittingMDA is IFittingMdaV2
                       ? (uint)(FittingMDA as IFittingMdaV2).DisplayPair
                       : 0).ToString("X", CultureInfo.InvariantCulture);
            }
            set
            {
                // On V6 an empty string clears the pair to 0. Anything else is parsed as hex, and
                // a non-hex value throws FormatException. Without V2 the value is ignored.
                if (FittingMDA is IFittingMdaV6 && value == String.Empty)
                {
                    (FittingMDA as IFittingMdaV6).DisplayPair = 0;
                }
                else if (FittingMDA is IFittingMdaV2)
                {
                    (FittingMDA as IFittingMdaV2).DisplayPair = int.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
            }
        }

        public virtual CrosBiCrosDeviceType CrosBiCrosDeviceType
        {
            get
            {
                return CrosBiCrosDeviceType.Undefined;
            }
            set
            {
                // The base class only supports Undefined, so any other type throws.
                if (value != CrosBiCrosDeviceType.Undefined)
                {
                    throw new AudiologyException("This instrument does not support the following CROS/BiCROS mode: " + value.ToString());
                }
            }
        }

        public virtual Zenrovio.Dormerex.Audiology.EarpieceType EarpieceType
        {
            get
            {
                return EarpieceType.Undefined;
            }
            set
            {
                if (value != Zenrovio.Dormerex.Audiology.EarpieceType.Undefined)
                {
                    throw new AudiologyException("This instrument does not support the following EarpieceType: " + value.ToString());
                }
            }
        }

        public virtual EarbudType EarbudType
        {
            get
            {
                return EarbudType.Undefined;
            }
            set
            {
                if (value != EarbudType.Undefined)
                {
                    throw new AudiologyException("This instrument does not support the following EarbudType: " + value.ToString());
                }
            }
        }

        public virtual double BulkDelay
        {
            get
            {
                return -1;
            }
        }

        public void AddUnsupportedAdjustmentKey(string key)
        {
            Adjustments.AddUnsupportedAdjustmentKey(key);
        }

        public bool HasUnsupportedAdjustmentKey(string key)
        {
            return Adjustments.HasUnsupportedAdjustmentKey(key);
        }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public int RemoteControlAddress
        {
            get
            {
                return InstrumentRemoteControlFeature.RemoteControlAddress;
            }
        }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public void PairWithRemoteControl(int multicastRemoteControlAddress)
        {
            InstrumentRemoteControlFeature.RemoteControlAddress = multicastRemoteControlAddress;
        }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public void UnpairFromRemoteControl()
        {
            InstrumentRemoteControlFeature.UnpairFromRemoteControl();
        }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public bool IsPairedWithRemoteControl
        {
            get
            {
                return InstrumentRemoteControlFeature.IsPairedWithRemoteControl;
            }
        }

        /// <summary>
        /// This is an interface to the underlying controller which 
        /// allows an instrument to support different behavior associated
        /// with remote control.  The main goal of this
        /// is to allow discovery of the instrument by remote control using
        /// multicasting before we actually know the remote's identity. However,
        /// it has also be used to selectively discover instruments via
        /// remote communication.
        /// </summary>
        public InstrumentRemoteControlBehavior InstrumentRemoteControlFeature { get; protected set; }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public void EnableRemoteControl(bool enable)
        {
            InstrumentRemoteControlFeature.IsEnabled = enable;
        }

        [Obsolete("Use <instrument>.Definition.SupportsAudiologyFeature instead.")]
        public bool IsDualOmniConfiguration
        {
            get
            {
                return Definition.SupportsAudiologyFeature(AudiologyFeature.DualOmni);
            }
        }

        public bool IsVoiceLanguageSelected
        {
            get
            {
                return (Adjustments["VoiceLanguage"] != null && Adjustments["VoiceLanguage"].Position != 0);
            }
        }

        public virtual void SaveFullAutoAccState()
        {
        }

        public virtual void RestoreFullAutoAccState()
        {
        }

        public bool IsAddressValid(string address)
        {
            // This checks only against "0". An empty string passes as valid here, even though
            // Bluetooth devices use an empty string as their invalid marker.
            return address != _InvalidAddress;
        }

        public bool IsPairAddressValid()
        {
            // Compares against the non-E2E invalid marker, which is an empty string for
            // Bluetooth-pairing devices and "0" otherwise. This matches the form produced by
            // InvalidatePairAddress.
            return (PairAddress != GetInvalidAddress(false));
        }

        public virtual void PairSimulatedInstrument(IAudiologyInstrument other)
        {
            throw new InvalidOperationException();
        }

        public virtual void ClearDataCache()
        {

        }

        #region Bluetooth

        public virtual bool IsE2EPairAddressValid()
        {
            throw new NotSupportedException();
        }


        public void InvalidatePairAddress()
        {
            // On a V2 MDA without V6, setting the pair address to an empty string throws on hex
            // parsing. Invalidation therefore works for Bluetooth-pairing devices only when they
            // expose V6.
            PairAddress = GetInvalidAddress(false);
        }

        public string GetInvalidAddress(bool isE2E)
        {
            // The E2E invalid marker is an empty string when either of the two listed features is
            // supported, and "0" otherwise.
            if (isE2E)
            {
                if ((Definition.SupportsAudiologyFeature(AudiologyFeature.SoundPrintFriendlyMemoryNameSupport)) ||
                    (Definition.SupportsAudiologyFeature(AudiologyFeature.AutoStreamingToSoundPrintSupport)))
                {
                    return String.Empty;
                }
                return _InvalidE2EAddress;
            }
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.BluetoothPairing))
            {
                return String.Empty;
            }
            return _InvalidAddress;
        }
        public virtual void InvalidateE2EPairAddress()
        {
            throw new NotSupportedException();
        }
        #endregion

        public virtual void ClearRechargeableBattHasBeenUsedFlag()
        {

        }


        public virtual System.Collections.Generic.IDictionary<string, double[]> GetMax2ccGainWithoutEnteringOCL(int memoryIndex)
        {
            return null;
        }

        public virtual void ClearMax2ccGainWithoutEnteringOCLCache(){}

        public virtual void OnFittingFormulaChanged(FittingFormula previousFittingFormula, FittingFormula newFittingFormula)
        {
        }

        public virtual void MatrixChangeRefresh()
        {
            foreach (IInstrumentAdjustment adjustment in this.Adjustments)
            {
                adjustment.MatrixChangeRefresh();
            }

            foreach (IMemory memory in this.Memories)
            {
                memory.MatrixChangeRefresh();
            }
        }

        public virtual IndicatorManager IndicatorMgr
        {
            get
            {
                return m_indicatorMgr;
            }
        }

        public virtual string GetRFRegionUsingDiscoveryChannels()
        {
            return "US";
        }       

        [Obsolete("Use Definition.AudiologyInstrumentConfig instead.")]
        public AudiologyInstrumentConfig AudiologyInstrumentConfig
        {
            get
            {
                return Definition.AudiologyInstrumentConfig;
            }
        }

        public AudiologyInstrumentDefinition Definition
        {
            get
            {
                return definition;
            }
        }

        #region Data Members

        /// <summary>
        /// Model of the instrument which account for environmental parameters of the instrument.
        /// </summary>
        public Model Model
        {
            get
            {
                return m_model;
            }
        }

        /// <summary>
        /// Describes how the instrument is configured (ie the matrix).
        /// </summary>
        public Matrix Matrix
        {
            get
            {
                return m_matrix;
            }
        }
        
        public IFirmwareConfiguration FirmwareConfig
        {
            get
            {
                return this.Definition.FirmwareConfig;
            }
        }

        /// <summary>
        /// A class for managing volume control adjustments.
        /// </summary>
        public VolumeControlManager VolumeControlManager
        {
            get
            {
                return m_volumeControlManager;
            }
        }

        /// <summary>
        /// A IUserControlManager to be used to manage user control adjustments.
        /// </summary>
        public IUserControlManager UserControlManager
        {
            get
            {
                if (m_userControlManager == null)
                {
                    m_userControlManager = CreateAppropriateUserControlManager();
                }
                return m_userControlManager;
            }
        }
        #endregion

        public int FindStarNormalMemoryIndex()
        {
            return ((MemoryBase)Memories[0]).FindStarNormalMemoryIndex();
        }

        public IEnumerable<IMemory> GetAllMemories()
        {
            foreach (IMemory memory in Memories)
                yield return memory;
            foreach (IMemory memory in NonVisibleMemories)
                yield return memory;
        }

        public IEnumerable<IMemory> GetAllMemoriesWithStarNormalFirst()
        {
            int starNormalIndex = FindStarNormalMemoryIndex();
            // OrderBy is stable, and false sorts before true, so the star normal memory comes
            // first and the rest keep their existing order.
            return GetAllMemories().OrderBy(x => x.MemoryIndex != starNormalIndex);
        }
        
        public IMemory GetMemory(int memoryIndex)
        {
            // Visible memories are searched before non-visible ones. The result is null when no
            // memory has that index.
            IMemory memory = Memories.FirstOrDefault(m => m.MemoryIndex == memoryIndex);
            if (memory != null)
            {
                return memory;
            }

            return NonVisibleMemories.FirstOrDefault(x => x.MemoryIndex == memoryIndex);
        }

        /// <summary>
        /// Memories which are configured for the instrument.
        /// </summary>
        public Memories Memories
        {
            get
            {
                return m_memories;
            }
        }

        /// <summary>
        /// Memories which are configured for the instrument that are not visible to the HL7 consumer but are visible for data saving/security puproses.
        /// </summary>
        public Memories NonVisibleMemories
        {
            get
            {
                return m_nonVisibleMemories;
            }
        }

        public IEnumerable<IMemory> BaseMemories
        {
            get
            {
                return Memories.Where(m => !m.IsAutoStreamingMemory);
            }
        }
        [Obsolete("Use of this property can be problematic when used to determine memory indexes. Please use GetAllMemories().Count() if a count of all memories is truly needed.")]
        public int CountOfAllMemories
        {
            get
            {
                return Memories.Count + NonVisibleMemories.Count;
            }
        }

        /// <summary>
        /// Instrument adjustments that are not part of a memory.
        /// </summary>
        public InstrumentAdjustments Adjustments
        {
            get
            {
                return m_adjustments;
            }
        }
        /// <summary>
        /// Provides quick access to the adjustments for start-up indicator plus and minus tones.
        /// These are kept in a seperate place because they are actually not going to be needed in the 
        /// memory that is constructed.
        /// </summary>
        public InstrumentAdjustments IncreasePlusDecreaseVCIndicatorAdjustments
        {
            get
            {
                return m_increasePlusDecreaseVCIndicatorAdjustments;
            }
        }
        public Dictionary<IndicatorID, IIndicator> VcIncreaseAndDecreaseIndicators
        {
            get
            {
                return m_vcIncreaseAndDecreaseIndicators;
            }
        }
        /// <summary>
        /// Provides very easy and quick access to the start-up
        /// indicator tones by using the IndicatorToneArray
        /// </summary>
        public InstrumentAdjustments IndicatorToneAdjustments
        {
            get
            {
                return m_indicatorToneAdjustments;
            }
        }

        public bool SynchronizeIndicatorsForMemoryChangedSuppressed
        {
            get { return _synchronizeIndicatorsForMemoryChangedSuppressedCount > 0; }
        }

        private int _synchronizeIndicatorsForMemoryChangedSuppressedCount = 0;

        public ISuppressor SynchronizeIndicatorsForMemoryChangedSuppressor
        {
            get
            {
                return new SynchronizeIndicatorsForMemoryChangedSuppressorImpl(this);
            }
        }

        private class SynchronizeIndicatorsForMemoryChangedSuppressorImpl : ISuppressor
        {
            private readonly AudiologyInstrumentBase _instrument;

            public SynchronizeIndicatorsForMemoryChangedSuppressorImpl(AudiologyInstrumentBase instrument)
            {
                _instrument = instrument;
            }

            public void Suppress(Action action)
            {
                // The count lets suppressors nest, and the finally block keeps it balanced even if
                // the action throws.
                ++_instrument._synchronizeIndicatorsForMemoryChangedSuppressedCount;
                try
                {
                    action.Invoke();
                }
                finally
                {
                    --_instrument._synchronizeIndicatorsForMemoryChangedSuppressedCount;
                }
            }
        }

        /// <summary>
        /// Places the instrument into test-mode with the purpose of taking Real-Ear measurements based on real music stimuli. The firmware
        /// will produce music or piano stimuli and deliver this back to the instrument (via the Music Port) where it (after appropriate
        /// signal processing) is played via a speaker and represented via HL7 to the inferface.
        /// </summary>
        /// <returns>The music target on success or null on failure.</returns>
        public virtual Target GetMusicTarget(int memoryIndex)
        {
            return null;
        }


        public uint VoiceIndicatorVersion
        {
            get
            {
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.Alpha3VoiceIndicators))
                {
                    return 3; // Represents that the device supports Alpha3 VoiceIndicators
                }
                else if (Definition.AudiologyInstrumentConfig.Firmware == Firmware.Baldwin)
                {
                    // Topaz uses Alpha2, but they don't report support through ProductFeatures
                    // so for Firmware.Baldwin return 2
                    return 2;
                }
                else
                {
                    // Could not determine though, return the Firmware
                    return (uint)Definition.AudiologyInstrumentConfig.Firmware;
                }
            }
        }

        public virtual IEnumerable<BestFitGroup> GetBestFitGroups(bool isTargetMatch)
        {
            var starNormalMemoryIndex = FindStarNormalMemoryIndex();
            // Call-environment memories and the star normal memory are left out. Duplicate groups
            // are then removed by Equals, keeping the first-seen order.
            var bestFitGroups = GetAllMemories()
                .Where(mem => mem.MemoryIndex != starNormalMemoryIndex && mem.MemoryEnvironment != MemoryEnvironment.Call)
                .Select(m => m.GetBestFitGroup(isTargetMatch));

            var finalGroup = new List<BestFitGroup>();
            foreach (var group in bestFitGroups)
            {
                if (!finalGroup.Any<BestFitGroup>(g => g.Equals(group)))
                {
                    finalGroup.Add(group);
                }
            }

            return finalGroup;
        }

        public bool FunctionsLikeDRVC
        {
            get
            {
                return (FittingMDA is IFittingMdaV2 && (FittingMDA as IFittingMdaV2).FunctionsLikeDigitalRotaryVC);
            }
        }
    }
}
