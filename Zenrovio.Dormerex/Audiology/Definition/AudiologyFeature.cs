namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// No member sets an explicit value, so each one takes its position in the list, starting at 0.
    /// Inserting or removing a member shifts the value of every member after it. That breaks any
    /// stored or exchanged integer form, so add new members at the end only.
    /// </summary>
    public enum AudiologyFeature
    {
        /// <summary>
        /// Values in Situ functionality
        /// </summary>
        InSitu,

        /// <summary>
        /// Fit to Verify Loudness functlaity
        /// </summary>
        VerifyLoudness,

        /// <summary>
        /// Fit to Verify Loudness Point Dragging functionality
        /// </summary>
        VerifyLoudnessPointDragging,

        /// <summary>
        /// SoundView Screen functionality
        /// </summary>
        SoundView,                                

        /// <summary>
        /// AutoPath Computing
        /// </summary>
        AutoPath,

        /// <summary>
        /// Compensation control functionality
        /// </summary>
        Compensation,

        /// <summary>
        /// Data logging screen functionality
        /// </summary>
        DataLogging,
        
        /// <summary>
        /// Numbered by position like every other member. Its value moves if anything above it is
        /// added or removed.
        /// </summary>
        RealEarMeasurement,

        /// <summary>
        /// Used to set the canvas for the self diagnostics gauges
        /// </summary>
        SelfDiagnostics,

        DigitalDamping,

        /// <summary>
        /// Indicates the SpeechInNoise functionality (screens, compression, etc)
        /// </summary>
        SpeechInNoise,

        AFI,

        /// <summary>
        /// Indicates Receiver Change
        /// </summary>
        ReceiverChange,

        /// <summary>
        /// The name ties this member to an older firmware generation. Its value still depends only
        /// on its place in the list.
        /// </summary>
        SupportedAutoPathBeforeInspire30,

        /// <summary>
        /// Indicates SpeechInNoise datalogging feature
        /// </summary>
        SpeechInNoiseForDataLoggingOnly,

        /// <summary>
        /// Indicates support for old data log control look in feel
        /// </summary>
        OldDataLogLookAndFeel,

        /// <summary>
        /// Indicates ATR uses directional mode.
        /// </summary>
        ATRUsesDirectionalMode,

        /// <summary>
        /// Indicates support for full bandwidth real time processing.
        /// </summary>
        FullSpeedRealTime,

        /// <summary>
        /// Indicates current probe tube supports real ear measurements.
        /// </summary>
        CurrentEarhookSupportsRealEar,

        /// <summary>
        /// Indicates firmware supports speech in noise.
        /// </summary>
        FirmwareSupportsSpeechInNoise,

        /// <summary>
        /// Indicates support for channel frequency range group types.
        /// </summary>
        ChannelFrequencyRangeGroupTypes,

        /// <summary>
        /// Indicates Support for Fine Tuning Adjustments.
        /// </summary>
        FineTuningAdjustments,

        /// <summary>
        /// Indicates support for DTMF volume control.
        /// </summary>
        DTMFVolumeControl,

        /// <summary>
        /// Indicates support for dynamic performance strings.  The performance strings are calculated using different stimulu levels depending on the curves and gains.
        /// </summary>
        DynamicPerformanceStrings,

        /// <summary>
        /// Indicates support for 3D speech mapping.
        /// </summary>
        ThreeDSpeechMapping,

        /// <summary>
        /// Indicates support for advanced real ear measurement.
        /// </summary>
        AdvancedRealEarMeasurement,

        /// <summary>
        /// Indicates support for customizable compression ratios in hearxpert and dynamically calculated vc gain.
        /// </summary>
        CompressionRatioAdjustment,

        /// <summary>
        /// Indicates True Speech Settings.
        /// </summary>
        TrueSpeech,

        /// <summary>
        /// Indicates that they want to use speech testing as the normal test.
        /// </summary>
        SpeechUsedAsNormal,
        
        /// <summary>
        /// Indicates that Derived Normal is configured.
        /// </summary>
        DerivedNormal,

        /// <summary>
        /// Indicates support for follow up reminder.
        /// </summary>
        FollowUpReminder,

        /// <summary>
        /// Indicates that AFI level dependent speech indicators are defined.
        /// </summary>
        LevelDependentSpeechIndicators,

        /// <summary>
        /// Indicates support for advaned AFI.
        /// </summary>
        AdvancedAFI,

        /// <summary>
        /// Indicates support for powern on indicator.
        /// </summary>
        PowerOnIndicator,

        /// <summary>
        /// Indicates support for new user interface added in 2009.
        /// </summary>
        UserInterface2009,

        /// <summary>
        /// Indicates SingleMic Noise Reduction
        /// </summary>
        SingleMicNoiseReduction,

        /// <summary>
        /// The Tatra builder's name for single mic noise reduction.
        /// </summary>
        AdaptiveNoiseManagement = SingleMicNoiseReduction,

        /// <summary>
        /// Inidcates minigraphs from the NatalieCollectionTest class should be stored on the hearing in noise.
        /// </summary>
        StoreMSGCurves,

        /// <summary>
        /// Indicates if Whoop management is available to the Firmware
        /// </summary>
        WhoopManagement,

        /// <summary>
        /// DTMF Remote Programming settings will show in Customize, Feedback Screen
        /// </summary>
        DTMFRemoteProgramming,

        /// <summary>
        /// Record the VC ajust level by sound classification type during the data log.
        /// </summary>
        VCBySoundClassDataLog,

        /// <summary>
        /// Displays noise and SIN descriptors in one control for the data log histograms
        /// </summary>
        SpeechInNoiseAndNoiseCombinedForDataLogging,

        /// <summary>
        /// Indicates support for indicators control generation 2.
        /// </summary>
        IndicatorsGeneration2,

        /// <summary>
        /// Indicates support for fitting summary.
        /// </summary>
        FittingSummary,

        /// <summary>
        /// For each memory enable 7 position VC and 2dB step sizes for VC (currently only #389 & #401 & #389A)
        /// </summary>
        VCAllows7PositionsAnd2dbStepSize,

        /// <summary>
        /// Used to populate DAI menu settings in the view
        /// </summary>
        DAIAdvanced,

        /// <summary>
        /// Used to enable fitting report generation 2 settings
        /// </summary>
        FittingReportGeneration2,

        /// <summary>
        /// Used to enable VC tone indexes generation 2
        /// </summary>
        VCToneIndexesGeneration2,

        /// <summary>
        /// Used to enable OTP and Wireless Programming Device (Glacier Firmware, Gutter Firmware, Enterprise Firmware..)
        /// </summary>
        WirelessConfiguration,

        /// <summary>
        /// Used to enable Reserve Gain adjustement feature
        /// </summary>
        ReserveGainAdjustments,

        /// <summary>
        /// Members from here down have no summary text. Their order still fixes their integer
        /// values.
        /// </summary>
        MusicGenre,

        SubjectiveSpace,

        VoiceIQ2,

        SelfLearning,

        FrequencyTranslation,

        DualOmniDirectionality,

        AdjustableVCSprinklerDirection,

        VCToneIndexesGeneration3,

        VentModel,
        
        /// <summary>
        /// SwapFitSource and SwapFitDestination sit next to each other, so their values differ by
        /// exactly one.
        /// </summary>
        SwapFitSource,
        
        SwapFitDestination,

        /// <summary>
        /// Indicates support for dialog during a custom fit.
        /// </summary>
        UserControlDialog,

        /// <summary>
        /// Indicates support for forcing memory envelopes at the time of creation by analog compression.
        /// </summary>
        ForceMemEnvAtCreation2,

        //Cadenza firmware and 930 products have user-controllable VC
        DualCompressionRatios,

        /// <summary>
        /// Indicates support for Automatic Environment (prinko) Transitions and Independent Aggressiveness.
        /// </summary>
        AutomaticAdaptiveDirectionalityParameters,

        /// <summary>
        ///this is a version of Auto Adaptive Directionality Parameters with an additional metric available
        /// </summary>
        AutomaticAdaptiveDirectionalityPlus,

        /// <summary>
        /// Indicates support for Ear2Ear phone streaming
        /// </summary>
        Ear2EarPhoneStreaming,

        /// <summary>
        /// Indicates support for non acoustic input when computing an effective RTS gain. LESS 5
        /// </summary>
        NonAcousticInput,

        /// <summary>
        /// Used to filter unsupported tests on the validation messages screen
        /// </summary>
        FeatureValidationScreen,
       
        /// <summary>
        /// Adding a member anywhere above this point renumbers this block as well.
        /// </summary>
        SingleExpertAssistantView,

        BinauralProcessing,

        RollOffToDisplayInBalloon,

        DiamondCase,

        Tinnitus,

        Tinnitus_SoundTherapy_TinnitusRelief = Tinnitus,

        FBCSensitivity,

        Ear2EarCommunication,

        ToneIndicatorGlobalAdjustment,

        BluetoothStreaming,

        MemoryChangeByExternalDeviceOnly,

        iOSRemoteVolumeControl,

        /// <summary>
        /// Used to determine whether the firmware/product support the Bluetooth Wireless Connectivity - Foxglove
        /// </summary>
        BluetoothWirelessConnectivity,

        BluetoothWirelessConfiguration,

        iOSUsesMemory5,

        BandsAreLabeledAsChannels,

        /// <summary>
        /// Used to determine whether the firmware/product support Wireless Streaming - Bluewave
        /// </summary>
        BluWave3,
        
        /// <summary>
        /// Used for firmware-controlled Adaptive Directionalityand Dynamic Soft Noise in Inspire Firmware
        /// </summary>
        AdaptiveAndDynamicSupportedPerMemoryInFirmware,
        
        /// <summary>
        /// Used for firmware-controlled Adaptive Directionality and Dynamic Soft Noise
        /// </summary>
        AdaptiveAndDynamicSupportedPerMemoryInProduct,
        
        /// <summary>
        /// Used to turn on dependent Wireless Programming elements of HiPro 3.3 + wired Inspire firmware (for Inspire X)
        /// </summary>
        WirelessFirmwareButWiredProduct,

        /// <summary>
        /// Because values follow position, the list must only grow at the end.
        /// </summary>
        UseReverseDirectionalSwitchingPositions,      

        /// <summary>
        /// No SMNR
        /// </summary>
        SubstitutesMachineNoiseForSMNR,

        /// <summary>
        /// Used to indicate whether hearing instrument supports wireless programming over 900MHz.
        /// </summary>
        Wireless900MHzProgrammingSupport,

        /// <summary>
        /// Auto-Acclimatization Parameter
        /// </summary>
        AutoAcclimatization,
        AutoAcc = AutoAcclimatization,

        /// <summary>
        /// Tinnitus, Noise Generator, or Sprinkler feature functions as "Auto-Streaming"
        /// </summary>
        AutoStreaming,

        WidebandOCL,

        AdaptiveExpansionThresholds,

        /// <summary>
        /// Hides the diamondcase static FBC option for the product not the firmware because the option is supported by the firmware but not the product.
        /// </summary>
        HideStaticFBCOptionForProduct,
        
        ExposeAutoStreamingMemory,
        
        WirelessConfigurationThroughPhone,

        /// <summary>
        /// Indicates support for Bonded Gains sliders in the Streaming Tab.  The entire enabling of the BG sliders
        /// will rely on this feature and the GlobalNormalizationPoints existing to populate the slider's values.
        /// If this feature is supported, it is assumed that the EarLevels are populated.
        /// </summary>
        StreamBoostPlus,

        ApplyTargetMatchToMem6DuringFirstFit,

        MandarinSettingSupport,

        HideAccessoriesScreen,

        OmniAndStaticDirectionalOnly,

        VCIntermediateIndicator,

        MusicFeature,

        AdjacentChannelDifferenceConstraints,

        TargetMatchUsing2CCGainTarget,

        SideLoadOfSoundPointFWDef,

        SideLoadOfTinnitusSoundPointFWDef,

        DisplayAccessoryMicOffsetsForAutoStreamingMemory,

        AcousticAnalyzer,

        VCToneIndexesGeneration4,

        WiCROS,
        
        /// <summary>
        /// The Accessory MicControl is available.
        /// </summary>
        RemoteMicCapable,

        ExpandedVolumeControlTable,

        EarPhoneEarAlwaysOnForUserControls,

        /// <summary>
        /// Hide Audio Streaming, Remote Control, Live Listen from Dropdown Menu and FineTune>Streaming
        /// </summary>
        HideStreamingAccessories,

        /// <summary>
        /// Hide ResitiveID and Visible Bump entries from Yoke
        /// </summary>
        ResistiveID,

        /// <summary>
        /// Hide Graphics for Fixed VC settings to have simple dB range.
        /// </summary>
        FixedVCdBRange,
        
        WidebandOCLPlus,

        /// <summary>
        /// Show Microphone mode and acoustic port in realear view.
        /// </summary>
        CoburnAcousticOptions,

        /// <summary>
        /// t2333: true when remote control allows the IOS device to control the global volume
        /// </summary>
        iOSDeviceCanControlVolume,

        /// <summary>
        /// True when hearing instrument supports drag and drop user controls.
        /// </summary>
        DragAndDropUserControls,
        
        /// <summary>
        /// True when hearing instrument supports snap-on receiver cables.
        /// </summary>
        SnapFitReceiverCables,

        /// <summary>
        /// Used to enable experience level settings based on 2nd version of the algorithm
        /// </summary>
        ExperienceLevelGeneration2,

        /// <summary>
        /// Used to enable Indicators 3 settings
        /// </summary>
        IndicatorsGeneration3,

        CopyTinnitusSettings,

        BluetoothAccessories,

        /// <summary>
        /// Indicators will be enabled on the product modes that are linked with the
        /// StreamBoost memory when turned on of the device doesn't support Indicator Formatting.
        /// 
        /// This feature will not enable the virtual StreamBoost mode - eww.  This is taking an already
        /// configured product mode.
        /// </summary>
        IndicatorsPlayedThroughStreamBoostMemory,

        /// <summary>
        /// Spatial Hearing Cues (either Head Shadow or WDRC based).
        /// </summary>
        SpatialHearing,
        /// <summary>
        /// This member follows SpatialHearing directly, so its value is one higher.
        /// </summary>
        ThreeStageDirectionalityFirmware,

        //To get a DVC Curve, <curveID> from CDirectionalCompensation
        DynamicVolumeControl,
        //set VC in Memory as Zero for limiting VC feature
        VolumeResetOnMemoryChange,
        /// <summary>
        /// LowLevelNoiseReduction and NaturalEar are numbered by position, like the rest of the
        /// list.
        /// </summary>
        LowLevelNoiseReduction,
        NaturalEar,

        /// <summary>
        /// Napa Firmware Volume Control Indcators in Base Memory is in a different order to every other firmware/product, which
        /// requires the 'RemapVolumeControlWritesAndReads' flag in the product definitions to be 0 prior to Napa and 1 for Napa
        /// and all Open TV.  The NapaVCIndicatorStyleSwitching feature is used to determine which "files" to import for Napa vs
        /// Non-Napa since both firmwares are rendered by the appliation side by side in the tree.
        /// </summary>
        NapaVCIndicatorStyleSwitching,

        /// <summary>
        /// Indicators map to both volume and balance in each memory when volume and balance are ON.
        /// Indicator assignments are stored in the definitions using UserControlReference, the balance
        /// and volume indicators exist side by side by product mode. i.e. Binaural, volume, indicators
        /// series of 6, balance and indicators series of 6 vs Binaural, volume, indicators series of 
        /// 6 (volume), balance, indicators series of 6 (balance)
        /// </summary>
        SeparateVolumeAndBalanceIndicators,

        /// <summary>
        /// If PowerOff user control is supported the user should be able to select it from Fit => User Controls and add/remove/position it as appropriate.
        /// This is similar to the other hardware, pr tool toggle user controls which are able to be positioned and moved to various states in the data.
        /// </summary>
        PowerOffUserControl,

        /// <summary>
        /// Still numbered by position. Keep its place in the list.
        /// </summary>
        OsloSubbandOCL,

        /// <summary>
        /// NEW FEATURE DEVELOPMENT......
        /// 
        /// Indicates support for an accessory user control stream supported by the firmware that menu switches at the firmware level.  This feature will
        /// set the stream userControl equal to product mode and turn on the accessories in products that don't support it in a base memory.  
        /// </summary>
        AccessoryStreamUserControl,

        CloudFeatures,

        /// <summary>
        /// Features added later follow it at the end of the list, so they have higher values.
        /// </summary>
        Ear2EarCommunicationsViaNFMI,

        TunnelingGeneratingRTHz,

        TunnelingGeneratingLTHz,

        InSituMeasurementForIIC,

        DisableStreamingBeepsForAmpliFi,

        ShellCodeSylkFu,

        CrossHearingAidDifferentChannels,

        StreamUserControl,

        DecoupleVolumeControlToneFlagFromFitting,

        /// <summary>
        /// The aid keeps mobile indicator blocks beside its global parameters (read and written
        /// together by the app).
        /// </summary>
        ANCSLudicrous,
        Alpha3VoiceIndicators,
        AttenuatorModel,
        AutoStreamingToSoundPrintSupport,
        AutoTelecoilSupport,
        AutomaticAdaptiveDirectionality,
        BinauralLockFeedbackCancLockSensitivity,
        BinauralSynchronizedFitting,
        BinauralTargetMatch,
        Bluetooth,
        BluetoothPairing,
        Compression_WidebandOCL_3_2_6,
        DTMFProgramming,
        DataLoggingControl,
        DataLoggingGraph,
        DataLoggingSupportsEnd2End,
        DataLoggingSupportsEnd2EndAndReLocal,
        DirectAudioInputAdvanced,
        DirectWriteToFile,
        DualOmni,
        DualRealEar,
        EarToEar,
        EarToEarStreaming,
        EnableLessData,
        EnableMultiMemoryNavigation,
        EnableRetailProductSelectionFreezeUnfreeze,
        FittingReportVersion,
        Fitting_AutoFit_Multi_ChildAudittory_3_2_0,
        Fitting_MultiChannel_3_3_0,
        FullCircuitFeaturePackageLocking,
        GainPerfectSound,
        GeneratorVersion,
        HardwareSupportsLoopEndoscopy,
        HpaReInterpretationPermanent,
        HpaReInterpretationTemporary,
        HpcInUInt8_4_2_0,
        Hydra,
        IndicatorTonesGenerationVersion,
        LTFormulaAvailable_4_5_0,
        LinearBetaSupport,
        ManualTraceCaptureAndC8P,
        MemoryBasedVoiceCuing_4_5_0,
        MemoryEnvironment_3_2_0,
        MusicFineTuning,
        NeuroPower,
        NoninvasiveMeasures,
        NoninvasiveMeasuresCPED,
        NonlinearSupport,
        OneWayStreamingFromLeftToRight,
        OptInReserveGain_5_0_0,
        OutdoorMemoryAsDefaultWhenCreation,
        PcStreaming,
        PediatricEustachianTubeSupport,
        PediatricIndicatorSupport,
        PhysicalVolumeControlDouble,
        RemoteControlVC,
        SCEOnlyForDataLogging,
        SEPlusDLLevels,
        SelfDiagnosis,
        ShowPowerOnLED,
        ShowStyleAsBattery,
        ShowUserInterface,
        SoundPrintFriendlyMemoryNameSupport,
        SoundRecoveryPersonalized,
        Speech2In1,
        SpeechAndNoiseReduction2,
        Streaming,
        SupportMemoryComparison,
        SupportsSwapFitDestination,
        SupportsSwapFitSource,
        Tel2_5L300Gestures,
        TwoWayStreamingFromLeftToRightAndRightToLeft,
        UseMandarinParameters_5_4_0,
        UserVolumeDataLogging,
        UsesBluWave3Processing,
        VoiceIQ,
        VolumeControlStepSize,
        WidebandGainDisplay,
        WidebandSpecialAudioFile,
        Wireless,
        ZivaInstrumentSupport,

        /// <summary>
        /// Indicator, remote, ear-to-ear and user control features the instrument layer and its
        /// synchronizers check.
        /// </summary>
        Indicators,
        TrulinkTransitionAccessory,
        MDAStreaming,
        SupportsWireless,
        MPower,
        TruLinkAppAsRemoteControl,
        AdministerTruLinkApp,
        MobileRemote,
        VoiceLevelRepresentation,
        VCModifyTargetLanguageV2,
        UnifyGestureFeature,
        UnifyModeGestureFeature,
        E2EGestureEarToEar,
        E2EMuteEarToEar,
        E2EGestureMuteEarToEar,
        EarToEarVolumeControlIndicatorStyleToggle,
        E2ETelephoneStreamFrom,
        VolumeControlRangeControl,
        UCIndicators,
        StarUI,
        BalancePanning,
        RotaryHardware,
        MslamtaEarwaxManagement,
        ReceiverLengthMatrix,
        RECDMeasurement,
        MECOFineTuning,
        AdvancedRealEarDisplay,
        TwoExpatsPerMemory,

        /// <summary>
        /// Indicator, memory-change, data log recommendation and best-fit features the HIA indicators,
        /// data log and best fit check.
        /// </summary>
        Allow7PositionIn2dBSteps,
        BridgedNXT2OrNxT2,
        ComfortRecommendations,
        DTMF,
        DirectionalMicrophoneWhenCos,
        DirectionalityAdaptation,
        EnableNoiseControlIndicator,
        Environment_Classifier_Based_Volume_Control,
        InstrumentControls_KoilFNA,
        MachineNoise,
        MemoriesAndVolumeContolViaRFEnabled,
        Mic2FrontEnabled,
        NexckyT2,
        ProgrammedToneLogic,
        RemoteControl,
        RioNe,
        SupportsVolumeControlV2,
        SupportsWTGV2R2Changes,
        auto_streaming_adult_telephone,
        is_app_based_notifiations,
        non_visible_memory,
        Baseline,
        ANCS,
        AcousticOptions,
        AcousticOptionsForWithNonVent,
        ActivateTelephoneSwitchAutoIntegration,
        Aet,
        AllBeepToneEnabled,
        AllIndicators,
        AssistLoopTone,
        AudioStreamingMicrophonePerMemory,
        AudiologyToolSupportsAdvancedDirectionalParameters,
        AudiologyToolSupportsNaturalDirectionalParameters,
        AutoPathConfigMethod,
        AutoStreamingMemory,
        AutomaticAcclimatization = AutoAcclimatization,
        BinauralMemoryIndicatorAvailability,
        BoostEnabled,
        ColdState,
        DT_AutoPrioritySwitching,
        DataLoggingAvailable,
        DedicatedMemoryIndicator,
        DeviceDesign,
        DigitalVolumeControl,
        DualOutputAmplificationStrategy,
        DualWireless,
        DynamicDigitalVolumeControl,
        E2E,
        EarToEarPairing,
        ExperienceManager,
        FDPRoger,
        FittedUsingIITSv2,
        FrequencyTranslationThinLines,
        GlobalIndicator,
        HIAFrequencyTranslation,
        HIAMusicMECO,
        HIAOCLPlus,
        HardwareVCHasIntermediateBeepTone_580,
        HardwareVCShallNotHaveResumeInBetweenBeepTone_TH5_162,
        IOSTemporaryMemory,
        Indicator,
        IndividualDevicePairing,
        IndividualNonGestureControlledMemorySupport,
        InfoMenuLauncherV2,
        MemoryFTSupports,
        MemoryIndicators,
        MiniTekIntegration,
        Mobile,
        MobileMedicalAssistant,
        NFM,
        NoiseCancellation,
        OneDevicePairing,
        PatientLogLateralityCounselingImproved,
        PatientLogLateralityCounselingImprovedTatra,
        PatientLogLateralityCounselingImprovedWfm,
        PatientLogRestaurantConversationImproved,
        PatientLogRestaurantConversationImprovedWfm,
        RangeBeeps,
        RealTimeFittingRateSupport,
        RecommendedFittingModeAMT,
        RemoteDigitalVolumeControl,
        RemoteMicrophone,
        RemoteVC,
        RfModuleAddress,
        RfModuleLearn,
        RogerGmrE2e,
        SelfCheck,
        ShellMaterialsPropertyMenu,
        SimultaneousBallancingAndVolumeControl,
        Solo,
        SpatialHearingAid,
        StreamAudio,
        StreamingRestricted,
        TrueLink,
        TwoFilterFBC,
        TwoFilterFBCMultiMemoryWithGain,
        TwoStateOutputModes,
        VCSelfLearning,
        VentSizeModeling,
        WindProgram,
        WirelessInformation,
        WirelessInformationData,
        Xtreme,
        _274DTMF,
        ATVCFeature = 11000,
        AnalogRotaryVolumeControl = 11001,
        AsymmetricalVCBeepToneAdjustment = 11002,
        AudioStreaming = 11003,
        AudiologyFeatureCleanAndDry = 11004,
        AudiologyFeature_ActiveTonal = 11005,
        AudiologyFeature_UpDownBachHorn = 11006,
        AutomaticAdaptiveFixedDirectionalityAvailable = 11007,
        BeepPattern = 11008,
        BeepToneManagedByFW = 11009,
        BinauralVMX = 11010,
        CapSwitchVcRangeFW1_2 = 11011,
        CapSwitchVcRangeFW1_2_ND = 11012,
        CellStreamerControl = 11013,
        CellStreamerProgram = 11014,
        CrossVolumeControl = 11015,
        CueIndicator = 11016,
        DTMFToneAdjAvailable = 11017,
        DecoupledStreamerSupport = 11018,
        DigitalRangeIncreaseEnabled = 11019,
        DigitalVC = 11020,
        DynamicIndicatorTapers = 11022,
        DynamicVolumeController = 11023,
        EXPANDED_DIGITAL_VOLUME_CONTROL = 11024,
        EastHills = 11025,
        FirmwareVC2GTone = 11026,
        ForwardFocusAvailableInvisibleGorilla = 11027,
        HasDTMF = 11028,
        HasLEDLightE2EPairSupport = 11029,
        IndicatorGlobalControl = 11030,
        IndicatorToneSpecificationTable = 11031,
        InputReferredIndicatorLevels = 11032,
        InstantaneousInputCompression = 11033,
        InstrumentHasTinnitusParameters = 11034,
        Listening_Modes = 11035,
        LowDataIndicators = 11036,
        ManagedVC = 11037,
        MemoryChangeSignals = 11038,
        ModifiedCapSwitchVC = 11039,
        ModifiedVCTaper = 11040,
        MpauMuteIndicatorTones = 11041,
        NoAlertTones = 11042,
        NumericDigitalVC = 11043,
        PhysicalVC = 11044,
        PowerOffIndication = 11045,
        PushButtonControls = 11046,
        RemoteMic = 11047,
        RoundedVolumeControlAnswers = 11048,
        SELF_DIAGNOSIS = 11049,
        SUPPORTS_DYNAMIC_VC_TAPERS = 11050,
        SmallDspSupport = 11051,
        SpatialBandwidening = 11052,
        SymphonyToneRestructure = 11053,
        TFTHAdaptationFeature = 11054,
        TifthLimiter = 11055,
        TinnitusLevelControl = 11056,
        ToggleControl = 11057,
        USER_BEEP_TONES_SETTINGS = 11058,
        UnifiedIndicatorAlerts = 11059,
        VCAsCounterOfRelativeTo1kHzGain = 11060,
        VCLinkFullAccess = 11061,
        VifthAHL = 11062,
        Volume_Settings = 11063,
        DvMvWarpMan = 11064,
        DvDwdrcMvDwdrcWarpMan = 11065,
        HivRechargeable = 11066,
        AUDAPTEASEBINAURALCOORDINATION = 4401,
        AUDENRICHMENTPUSHHOLDTTLGROUPINGS = 4402,
        AdjustmentAcousticUserVolumeControl = 4403,
        AdjustmentAcousticVolumeControl = 4404,
        BinauralMonauralFamily = 4406,
        HasAlertBeepProfiles = 4407,
        HasfullRangeDTMFVolumeControl = 4408,
        IIC = 4409,
        IndicatorMgt = 4410,
        MaximumOutputScreenOutput = 4411,
        MusicMeco = 4412,
        NewAutocoil = 4413,
        ReminderDateDisplaysUsageDuration = 4414,
        RemoteMicEnabled = 4415,
        RotaryVolumeControl = 4416,
        SA11341_TranslatingIndicators = 4417,
        SpeechNamesAtInstrument = 4418,
        XrSetsGainReductionAdjustment = 4419,
        /// Features the Tatra instrument, its builders, serializers, copy-fitting exceptions and best fit check.
        /// </summary>
        ATC_Music_Availability,
        AdaptiveDirectionality,
        AdaptiveDirectionalityControl,
        AdvancedDirectAudioInputFeature,
        AdvancedIndicators,
        AutoAcc4Point0,
        AutomaticVolumeControl,
        BeepToneIndicatorAdjustmentsMedCore,
        BestFitIndicatorAdjustments2021,
        BinauralSync,
        BrDevice,
        Coburn,
        CustomIndicatorSetting,
        CustomReceiver_ForP9,
        DedicatedSpecialMemories,
        DigitalVolumeControlOn,
        DspWidePriorityRegion,
        DtmfRemoteProgrammingEnable,
        DualCompressionCrossover,
        DualCompressionThreshold,
        E2E2HandInsertTattooControls,
        E2EWirelessCommunicationAutotic,
        Ecosystem,
        EnhancedMemoryEnvironments,
        EvanstonWNR,
        FrequencyCompression,
        HINTMigrationExperienceLevel,
        IndicatorTone,
        Limiting,
        MUSIC_MODE,
        MaxHardSaturation,
        MaximumOutputMEMPO,
        MemorySelfLearning,
        MemoryWithAtrWillHaveDirectionalityOn,
        MusicModeTarget,
        NBESAudioUserProfileSerial,
        NewCapacativeMclApi,
        NonAcousticEnvironments,
        NonAcousticOpaqueReceiver,
        NonAcousticOutput,
        NonAcousticTargetMatch,
        NonAcoustic_Control,
        OCLMaxThreshold,
        OCL_For2_4,
        OtosclerosisCompensation,
        OutputMaximumAssist,
        PED_AUDIO_MATURITY,
        PremiumWreless,
        RicwithCoburnElement,
        SelfLearningAdaptation,
        SetTattooViaE2E,
        StaticDynamicDirectionality,
        SurfWireless,
        TonesMemoryChange,
        TransactionToneLibraryImplemented,
        VirtualSpatialHearingSHA,
        WirelessBlueTooth,
        iOSMemorySupport,
        VirtualDeviceAttachment,
        /// Features the Tatra adjustments and datalog check (values kept apart from the other additions).
        /// </summary>
        Allegro = 12000,
        EnhancedFaceToFaceNoiseReductionSetting = 12002,
        FeedbackCancellationSupport = 12003,
        FourPosDirectionalitySupport = 12004,
        GlobalMemoryRecall = 12005,
        INSTRUMENT_DIAGNOSTICS = 12006,
        Indicator_ReminderDateInterval = 12007,
        MatchTraq2 = 12008,
        MusicPerformanceModeSupport = 12009,
        MuteFunction = 12010,
        ProgramaticSineUniqueToneFlag = 12011,
        StokesNCHLYS5 = 12012,
        TBCBC_SINEWAVE = 12013,
        TBCBC_UNIQUE = 12014,
        TatraIndicatorLevelRevert = 12015,
        TelephoneCoil = 12016,
        TwoPosDirectionalitySupport = 12017,
        WindNoiseControlAdjustment = 12018,
        QuietGain = 12019,
        FrequencyTranspositionTopazTwo = 12020,
        /// Features the communication agent and its tasks check.
        /// </summary>
        ValidateREM2ccData,
        FBCInitializationPerMemory,
        NoahLink,
        RedesignSplitRelease_1_2_0,
        ExtendedBandwidth,
        FittingVoiceYoga,
        SelfDiagnosticTest,
        RtdSleepTime,
        SupportsClearSettingsResetDevice,
        ReadUserCalibration2Parameters,
        WriteUserCalibration2Parameters,
        RestoreDefaultWhenResetting,
        AutoAcclimatizationLog,
        ClearInstrumentDataLogOnSettingFactoryDefault,
        MemoryBasedIndicator,
        SupportsFittingRanges,
        AutoFit,
        DualVoiceAssets,
        StreamingCapable,
        SupportsAutoStreaming,
        InstrumentWirelessConfiguration,
        ReadingTheComplexionOfSpeech,
        TouchMemoryAndVolumeControlConfiguration,
        FirstTargetMatch,
        WirelessSwitchingDevice,
        SummitAAR,
        // Features the HIA adjustments check.
        HasSettableExtendedDynamicDirectionality = 20000,
        SupportsOwigoPremiums = 20001,
        /// <summary>
        /// Coil and loop memories take their own MECO gain parameters.
        /// </summary>
        UniqueMECOGainParametersForTelecoilMemory = 20002,
        // Names the Opal files use.
        AudioDeviceStreamingOverrideCommonCircuit = 22000,
        AudioDeviceStreamingOverrideCpedCircuit = 22001,
        DirectionalityOne = 22002,
        DirectionalityPlus = 22003,
        DynamicDirectionality = 22004,
        E2ECircuitSelfCheck = 22005,
        EarToEarCircuit = 22006,
        EarToEarCircuitCommon = 22007,
        EmbeddedAudioStreaming = 22008,
        HardwiredProductShouldIgnoreThisFeature = 22009,
        HasProcessOutWirelessVolume = 22010,
        MR = 22011,
        NearFieldCommunication = 22012,
        OpalWftEnabled = 22013,
        SelfCheckInit = 22014,
        SupportsAudioStreamMicrophoneEnabled = 22015,
        SuppressPhoneAlert = 22016,
        TinnitusGenerator = 22017,
        TitanWFT = 22018,
        WirelessCPED = 22019,
        WirelessE2ESelfCheck = 22020,
        WirelessTECPED = 22021,
        // Names the Topaz files use.
        DynamicDirectionalSwitchingUsingCIC = 23000,
        NALNL2 = 23001,
        NoiseGainReductionOnDownloads = 23002,
        NumberOfSingleMicNoiseReductionProfiles = 23003,
        PAC = 23004,
        TopazSelfLearning = 23005,
        VcPccReminderBeeper = 23006,
    }
}
