/*
 * The central contract for one hearing instrument in the fitting model. It exposes memories,
 * instrument-wide adjustments, identity and fitting MDAs, firmware configuration, data logging,
 * self diagnostics, pairing addresses and test modes, and it takes part in serialization and undo
 * through IReserializableUndoItem. Callers reach settings by going from the instrument to its
 * memories and from there to their adjustments. Transaction objects returned by the Begin methods
 * bracket groups of changes. Services come by two routes: GetInstrumentService for instrument
 * services and the ExternalServices broker for services supplied from outside.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents a hearing instrument in our Audiology Application.
    /// NOTE: Had to name this interface with an I so client code could still use IAudiologyInstrument name.
    /// </summary>
    public interface IAudiologyInstrument : IReserializableUndoItem
    {
        /// <summary>
        /// Started and Finished bracket a run of adjustment position changes; only the finished
        /// event carries its own event args type, and the start passes plain EventArgs.
        /// </summary>
        event EventHandler AdjustmentPositionChangeSequenceStarted;
        event EventHandler<AdjustmentPositionChangeSequenceFinishedEventArgs> AdjustmentPositionChangeSequenceFinished;

        /// <summary>
        /// A settable flag tied by name to the finished event; it has no scope object of its own,
        /// unlike the Begin transaction methods below.
        /// </summary>
        bool SuppressBinauralSyncOnAdjustmentPositionChangeSequenceFinished { get; set; }
        
        /// <summary>
        /// Broker for services supplied from outside the instrument; the obsolete
        /// RegisterExternalService and UnregisterExternalService members name it as their
        /// replacement.
        /// </summary>
        ServiceBroker ExternalServices { get; }

        #region Instrument Services

        [Obsolete("ServiceBroker is now exposed as its own component/functionality. Call <AudiologyInstrument>.ExternalServices.RegisterService instead.")]
        void RegisterExternalService<T>(T service);

        [Obsolete("ServiceBroker is now exposed as its own component/functionality. Call <AudiologyInstrument>.ExternalServices.UnregisterService instead.")]
        void UnregisterExternalService<T>();

        /// <summary>
        /// A generic lookup constrained to reference types that implement IInstrumentService. It is
        /// kept apart from the external service broker.
        /// </summary>
        T GetInstrumentService<T>() where T : class, IInstrumentService;

        #endregion

        #region Battery Services
        /// <summary>
        /// Gets the date and time of the next reminder date/time for battery replacement.
        /// </summary>
        DateTime ReminderDateInterval { get; }

        /// <summary>
        /// Gets a value indicating whether the battery on the instrument is a rechargeable battery.
        /// </summary>
        bool RechargeableBatteryInserted { get; }

        /// <summary>
        /// Returns a bool and also hands back the measured voltage through the out parameter, so
        /// callers get both from one call.
        /// </summary>
        bool HighVoltageDetect(out double BatteryVoltage);

        bool RechargeableBatteryHasBeenUsed { get; set; }
        #endregion

        #region Memories
        Model Model { get; }

        Memories Memories { get; }

        /// <summary>
        /// Memories held outside the visible Memories collection, using the same Memories type.
        /// </summary>
        Memories NonVisibleMemories { get; }


        IEnumerable<IMemory> BaseMemories { get; }

        [Obsolete("Use of this property can be problematic when used to determine memory indexes. Please use GetAllMemories().Count() if a count of all memories is truly needed.")]
        int CountOfAllMemories { get; }

        /// <summary>
        /// The memory listing and index lookups work together: GetMemory takes an index, and
        /// FindStarNormalMemoryIndex supplies one for the star normal memory. The obsolete
        /// CountOfAllMemories warns against using a count to work out indexes.
        /// </summary>
        IEnumerable<IMemory> GetAllMemories();
        IEnumerable<IMemory> GetAllMemoriesWithStarNormalFirst();
        IMemory GetMemory(int memoryIndex);
        #endregion

        #region Adjustments
        InstrumentAdjustments Adjustments { get; }
        #endregion

        #region Increase Plus Decrease VC Indicator support
        InstrumentAdjustments IncreasePlusDecreaseVCIndicatorAdjustments { get; }
        Dictionary<IndicatorID, IIndicator> VcIncreaseAndDecreaseIndicators { get; }
        #endregion Increase Plus Decrease VC Indicator support

        #region IndicatorTone Adjustment Support
        InstrumentAdjustments IndicatorToneAdjustments { get; }
        #endregion IndicatorTone Adjustment Support

        /// <summary>
        /// InstrumentReserveGain alongside its static and dynamic variants, all read-only floats,
        /// unlike DesiredReserveGain, which callers can set.
        /// </summary>
        float InstrumentReserveGain { get; }
        float InstrumentStaticReserveGain { get; }
        float InstrumentDynamicReserveGain { get; }

        [Obsolete("Use Definition.AudiologyInstrumentConfig instead.", false)]
        AudiologyInstrumentConfig AudiologyInstrumentConfig { get; }

        /// <summary>
        /// The definition that the obsolete AudiologyInstrumentConfig, IsFeatureSupported and
        /// SupportedCalibration members point callers to.
        /// </summary>
        AudiologyInstrumentDefinition Definition { get; }

        void SetFitDepth(FitDepth fitDepth);

        #region Audiology Instrument Model MDAs
        /// <summary>
        /// Typed as the base identity interface; cast it to the versioned V1, V2 or V3 interface it
        /// implements to reach fields such as the serial number or product family.
        /// </summary>
        IAudiologyIdentityMda IdentityMDA { get; }

        IFittingMda FittingMDA { get; }
        #endregion

        /// <summary>
        /// The pair address and ear-to-ear pair address each have a validity check here and an
        /// invalidate method further down; IsAddressValid checks any given string.
        /// </summary>
        string InstrumentAddress { get; }
        bool IsPairAddressValid();
        bool IsE2EPairAddressValid();
        bool IsAddressValid(string address);

        void SaveFullAutoAccState();
        void RestoreFullAutoAccState();

        #region Firmware
        /// <summary>
        /// Returns an IFirmwareConfiguration.  Need to change name or get rid of this.
        /// I do not believe we should expose it in this fashion.  The consumption of
        /// the objects that use this should be added to the AudiologyInstrument.
        /// </summary>
        IFirmwareConfiguration FirmwareConfig { get; }
        #endregion

        #region Feature Support
        /// <summary>
        /// Members marked Obsolete with error set to true cannot be called from code that compiles
        /// against this interface, but implementers still have to provide them.
        /// </summary>
        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportsInSitu { get; }

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportsVerifyLoudness { get; }

        /// <summary>
        /// Convenience method indicating whether this instrument supports SoundView.
        /// </summary>
        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportsSoundView { get; }

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportsAutoPath { get; }

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportedAutoPathBeforeInspire30 { get; }
        #endregion Feature Support

        int FindStarNormalMemoryIndex();

        IAdjustment VolumeControlEnabledAdjustment { get; }
        IndicatorManager IndicatorMgr { get; }
        void SetDigitalVC2GToneIndex(bool vcIncreaseAndDecreaseEnable);

        #region Fitting
        /// <summary>
        /// These overloads return nothing and hand results back through the caller's max and min
        /// Curve objects. The range is measured at an InputLevel, at a numeric level, or at a level
        /// with arrays saying whether each adjustment may move up or down.
        /// </summary>
        void GetAdjustmentMinMaxRangeOutput(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            InputLevel inputLevel,
            Curve maxCurve, Curve minCurve);

        void GetAdjustmentMinMaxRangeOutput(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            double level,
            Curve maxCurve, Curve minCurve);

        /// <summary>
        /// The two bool arrays are named per adjustment and sit beside adjustmentsUsedToMeasure,
        /// one entry for each adjustment measured.
        /// </summary>
        void GetAdjustmentMinMaxRangeOutput(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            bool[] allowPositionUpPerAdjustment,
            bool[] allowPositionDownPerAdjustment,
            double level,
            Curve maxCurve,
            Curve minCurve);

        /// <summary>
        /// The pushable variants take channel indexes instead of adjustments and produce separate
        /// max/min curve pairs for soft and loud input; the second overload adds
        /// useMaxOutputAdjustment.
        /// </summary>
        void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex,
            int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud,
            Curve maxCurveSoft, Curve minCurveSoft,
            Curve maxCurveLoud, Curve minCurveLoud);

        void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex,
            int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud,
            Curve maxCurveSoft, Curve minCurveSoft,
            Curve maxCurveLoud, Curve minCurveLoud,
            bool useMaxOutputAdjustment);

        /// <summary>
        /// The Gain overloads mirror the three Output ones; only one pushable Gain overload exists,
        /// and it has no useMaxOutputAdjustment flag.
        /// </summary>
        void GetAdjustmentMinMaxRangeGain(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            InputLevel inputLevel,
            Curve maxCurve, Curve minCurve);

        void GetAdjustmentMinMaxRangeGain(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            double level,
            Curve maxCurve, Curve minCurve);

        void GetAdjustmentMinMaxRangeGain(int memoryIndex,
            IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure,
            bool[] allowPositionUpPerAdjustment,
            bool[] allowPositionDownPerAdjustment,
            double level,
            Curve maxCurve,
            Curve minCurve);

        void GetPushableAdjustmentMinMaxRangeGain(int memoryIndex,
            int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud,
            Curve maxCurveSoft, Curve minCurveSoft,
            Curve maxCurveLoud, Curve minCurveLoud);

        /// <summary>
        /// Two parallel arrays: by their names, newPositions holds the target position for the
        /// adjustment at the same index in adjustmentsToChange.
        /// </summary>
        void ChangeMultipleAdjustments(IAdjustment[] adjustmentsToChange, int[] newPositions);
        #endregion

        #region Serialization Routines
        /// <summary>
        /// Both Serialize overloads produce strings; SerializeAsObject pairs with DeserializeObject
        /// for the object form.
        /// </summary>
        string Serialize();
        string Serialize(SerializationType serializationType);
        object SerializeAsObject();
        void DeserializeObject(object serializedObject);
        #endregion

        [Obsolete("Use Definition.SupportsCircuitFeature instead", false)]
        bool IsFeatureSupported(CircuitFeatures circuitFeature);

        string GetTranslatedSynonym(Synonyms synonym);

        #region Obsolete

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool SupportsSpeechInNoise();

        #endregion Obsolete

        /// <summary>
        /// Assuming the instrument is not a remote control and both instrument's hybrid IDs are non-zero,
        /// this returns a bool indicating whether both instruments have the same hybrid ID.
        /// </summary>
        bool HasSameHybridId(IAudiologyInstrument otherInstrument);

        /// <summary>
        /// Entering into a using scope of this object puts the instrument into a state where future changes to adjustments are 
        /// guaranteed to be consolidated into a single changed event.
        /// </summary>
        AdjustmentChangeTransaction BeginAdjustmentChangeTransaction();

        /// <summary>
        /// Starts a transaction tied to a source instrument that keeps parameters out of
        /// deserialization; the second overload names the parameters explicitly.
        /// </summary>
        ExcludeParametersFromDeserializationTransaction BeginExcludeParametersFromDeserializationTransaction(IAudiologyInstrument sourceInstrument);
        ExcludeParametersFromDeserializationTransaction BeginExcludeParametersFromDeserializationTransaction(IAudiologyInstrument sourceInstrument, IList<ParamIdentifier> paramsToExclude);
        #region Stream Boost Memory Ignore MDA Update Support
        /// <summary>
        /// Two distinct transactions for the stream boost memory, one named to suppress updates and
        /// the other to ignore them.
        /// </summary>
        SuppressUpdatesToStreamBoostMemoryTransaction BeginSuppressUpdatesToStreamBoostMemoryTransaction();
        IgnoreUpdatesToStreamBoostMemoryTransaction BeginIgnoreUpdatesToStreamBoostMemoryTransaction();
        #endregion Stream Boost Memory Ignore MDA Update

        [Obsolete("Use EnterTestMode instead, this method will go away after Lyon release", true)]
        void SetToFullOnGain();

        /// <summary>
        /// EnterTestMode reports success as a bool; ExitTestMode and ExitTestModeDuringRead are the
        /// two ways out.
        /// </summary>
        bool EnterTestMode(TestMode testMode);

        void ExitTestMode();

        void ExitTestModeDuringRead();

        /// <summary>
        /// One overload works without a memory index and the other targets a given memory index.
        /// </summary>
        void SetToMaxGain();
        void SetToMaxGain(int memoryIndex);

        /// <remarks>NOTE: This method does not compare side.</remarks>
        bool IsCompatible(IAudiologyInstrument instrument);
        void CopyFitting(IAudiologyInstrument instrument);

        void CopyRealEarMeasurementDataInto(IAudiologyInstrument sourceInstrument);


        /// <summary>
        /// Takes an identity MDA type and returns that area's bytes as an IByteBuffer.
        /// </summary>
        IByteBuffer GetByteBufferForMda(AudiologyIdentityMdaType mdaType);

        #region DataLogging
        /// <summary>
        /// ConstructDataLog takes a flag choosing sample log data; AttachDataLogToInstrument takes
        /// a log and returns an IDataLog.
        /// </summary>
        IDataLog ConstructDataLog(bool useSampleLogData);
        IDataLog AttachDataLogToInstrument(IDataLog dataLog);

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)] //Safe to remove from building - no test/client consumption
        bool DataLoggingOffered { get; }

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)] //Safe to remove from building - no test/client consumption
        bool SelfDiagnosticsOffered { get; }

        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)] //Safe to remove from building - no test/client consumption
        bool DigitalDampingOffered { get; }

        bool BaselineSucceededAndSelfDiagnosticFailed { get; }
        #endregion DataLogging

        ISelfDiagnostics SelfDiagnostics { get; }
        /// <summary>
        /// Recommendations managers are built from a data log, with an overload limited to one
        /// memory type.
        /// </summary>
        IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog);
        IRecommendationsManager ConstructRecommendationsManager(IDataLog dataLog, MemoryType memoryType);


        /// <summary>
        /// *DEPRECATED* Use Definition.CalibrationsSupported instead.
        /// </summary>
        [Obsolete("Use Definition.CalibrationsSupported instead.", false)]
        CalibrationType SupportedCalibration();

        /// <summary>
        /// Returns YesNoUnknown rather than bool, so an undetermined calibration state is kept
        /// apart from a no; IsCompensated below does the same.
        /// </summary>
        YesNoUnknown IsInstrumentCalibrated(CalibrationType calibrationType);

        /// <summary>
        /// *DEPRECATED* Use SupportsAudiologyFeature instead
        /// </summary>
        [Obsolete("Use SupportsAudiologyFeature Method Instead", true)]
        bool CompensationSupported();

        YesNoUnknown IsCompensated();

        void SetToMfgSettings();

        void SetToShipSettings();

        /// <summary>
        /// Indication to the firmware interface layer that the instrument should be accessed with privileges.  
        /// This means that the core triggers will be set to their "privatized" states and therefore more "low level"
        /// access to firmware will be possible.
        /// </summary>
        bool PrivateFirmwareAccessEnabled { get; set; }

        FirmwareInfo[] GetAvailableFirmwarePrograms();

        System.Version GetFirmwareVersion();

        #region Frequency Tranlation
        /// <summary>
        /// Frequency translation queries: the best fit check takes a borderline flag, and
        /// FixAidWhenBroughtIntoFitting returns a ForcedChangeType where FixAid returns only a
        /// bool.
        /// </summary>
        bool IsFixedDirectional { get; }
        bool IsFrequencyTranslationCandidate { get; }
        bool IsFrequencyTranslationBestFitCandidate(bool borderline);
        bool FixAid();
        ForcedChangeType FixAidWhenBroughtIntoFitting();
        #endregion

        /// <summary>
        /// A SortedList keyed by int, so keys come back in ascending order, and each value is an
        /// int array.
        /// </summary>
        SortedList<int, int[]> VerifyComfortFrequencyChannelIndexMap { get; }

        /// <summary>
        /// Customer Reserve Gain of the instrument. Value may be locked to its current value in IAudiologyInstrument.ShouldHideDesiredReserveGainUIRelatedFields property.
        /// </summary>
        float DesiredReserveGain { get; set; }

        int DefaultVoiceLanguagePosition { get; }

        VolumeControlManager VolumeControlManager { get; }

        IUserControlManager UserControlManager { get; }

        string GetRFRegionUsingDiscoveryChannels();

        #region Instrument Information

        Side Side { get; set; }
        string PatientName { get; set; }

        string PairAddress { get; set; }

        CrosBiCrosDeviceType CrosBiCrosDeviceType { get; set; }

        EarpieceType EarpieceType { get; set; }
        EarbudType EarbudType { get; set; }

        double BulkDelay { get; } // ms
        #endregion Instrument Information

        /// <summary>
        /// Groups remote control address, pairing and enabling; the obsolete remote control members
        /// below name it as their replacement.
        /// </summary>
        InstrumentRemoteControlBehavior InstrumentRemoteControlFeature { get; }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.", false)]
        int RemoteControlAddress { get; }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.", false)]
        void PairWithRemoteControl(int multicastRemoteControlAddress);

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.", false)]
        void UnpairFromRemoteControl();

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.", false)]
        bool IsPairedWithRemoteControl { get; }

        [Obsolete("This functionality is exposed as part of the InstrumentRemoteControlFeature property.", false)]
        void EnableRemoteControl(bool enable);

        void InvalidatePairAddress();
        void InvalidateE2EPairAddress();
        void ClearRechargeableBattHasBeenUsedFlag();

        /// <summary>
        /// Returns the adjacent channel constraint enforcer; its suppression scopes and undoable
        /// scopes are started from that object, not from the instrument.
        /// </summary>
        IAdjacentChannelConstraintEnforcer GetAdjacentChannelConstraintEnforcer();

        void ServiceRegistered(object service);


        /// <summary>
        /// Unsupported adjustment keys are recorded by AddUnsupportedAdjustmentKey and queried by
        /// HasUnsupportedAdjustmentKey.
        /// </summary>
        void AddUnsupportedAdjustmentKey(string adjustmentKey);
        bool HasUnsupportedAdjustmentKey(string adjustmentKey);

        /// <summary>
        /// Returns double arrays keyed by string for one memory;
        /// ClearMax2ccGainWithoutEnteringOCLCache is named as the way to drop its cache.
        /// </summary>
        IDictionary<string, double[]> GetMax2ccGainWithoutEnteringOCL(int memoryIndex);

        void ClearMax2ccGainWithoutEnteringOCLCache();

        #region Factory Reset
        bool NotProcessedDueToFactoryReset { get; set; }
        #endregion Factory Reset

        #region Local Simulator functionality
        void PairSimulatedInstrument(IAudiologyInstrument other);
        #endregion

        #region Fitting Formula

        /// <summary>
        /// Receives both the previous and the new fitting formula in one call.
        /// </summary>
        void OnFittingFormulaChanged(FittingFormula previousFittingFormula, FittingFormula newFittingFormula);

        void ClearDataCache();

        /// <summary>
        /// A suppressor object paired with the read-only
        /// SynchronizeIndicatorsForMemoryChangedSuppressed flag below.
        /// </summary>
        ISuppressor SynchronizeIndicatorsForMemoryChangedSuppressor { get; }

        bool SynchronizeIndicatorsForMemoryChangedSuppressed { get; }

        Target GetMusicTarget(int memoryIndex);
        #endregion Fitting Formula

        uint VoiceIndicatorVersion { get; }

        /// <summary>
        /// isTargetMatch selects which set of best fit groups is returned.
        /// </summary>
        IEnumerable<BestFitGroup> GetBestFitGroups(bool isTargetMatch);

        void ConfigureForIndicatorPlaybackIfNecessary();

        bool FunctionsLikeDRVC { get; }
    }
}
