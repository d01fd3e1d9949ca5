namespace Zenrovio.Dormerex.Engineering {
    
    
    /// <summary>
    ///  Defines the features an instrument may have.
    /// </summary>
    public enum EngineeringInstrumentFeature {
        SingleMicrophoneDirectionality = 1,
        Omni = 2,
        ProgrammableTelecoil = 4,
        AutomaticTelecoil = 5,
        AnalogVolumeControl = 6,
        MultipleMemories = 22,
        DualMicrophoneDirectionality = 23,
        Telecoil = 47,
        AutoSwitch = 48,
        SingleMemory = 41,
        OneMemory = 41,
        TwoMemory = 45,
        ThreeMemory = 49,
        FourMemory = 46,
    }
    
    /// <summary>
    ///  Defines the instrument shell size, also known as the enclosures.
    /// </summary>
    public enum InstrumentCase {
        OTE = 84,
        K13 = 54,
        K312 = 226,
        J675 = 57,
        RIC = 221,
        RenoRIC = 246,
        Other = -1,
    }
    
    /// <summary>
    ///  Defines the instrument shell geometry. This is also known as the form that the enclosures come in.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true)]
    public enum ShellCode {
        ITE = 98,
        ITC = 99,
        CIC = 100,
        BTE = 101,
        OTE = 103,
        RIC = 105,
        Vertical = 5101,
        Vertical_OpenFit = 5102,
        Minicanal = 5103,
        Microcanal_MicroRIC_CustomIIC = 5104,
        RITE = 5105,
    }
    
    /// <summary>
    ///  Identifies which spectrum used for a particular calculation.
    /// </summary>
    public enum SpectrumIdentifier {
        SpectrumA = 0,
        SpectrumB = 1,
        SpectrumC = 2,
        SpectrumD = 3,
        SpectrumDefault = 4,
    }
    
    /// <summary>
    ///  Identifies the stimulus mode
    /// </summary>
    public enum StimulisMode {
        Broadband = 0,
        Puretone = 1,
        Sequential = 1100,
        Undefined = 1101,

        /// <summary>
        /// Stimuli of the Tatra model calculations (speech in third-octave bands, broadband, and the output with gain at an 80 dB input).
        /// </summary>
        SpeechIn3rdOctave = 1200,
        BroadBand = Broadband,
        OutputWithGain80dBInputLevel = 1201,
    }
    
    /// <summary>
    ///  Defines the suffix to use for the model calculation XMLs.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true)]
    public enum ModelCalculationType {
        dBFullAnalog = 0,
        dBFullAnalogForFrequency = 1,
        dBFullAnalogForChannel = 2,
        AcousticOutput = 3,
        InputToLevelDetect = 4,
        InputToLevelDetectForChannel = 5,
        DigitalOutputToSystemOutput = 6,
        AnalysisFilterbankOutputGain = 7,
        AnalysisFilterbankOutputChannelLevel = 8,
        DigitalStageGain = 9,
        MaximumDigitalGainEffect = 10,
        InputStageGain = 11,
        OutputStageGain = 12,
        OutputSaturationGain = 13,
        OutputStageGainFromdBSPL = 14,
        GetMaxCompressionGain = 15,
        GetCompressionGainWithVC = 16,
        FullAnalogWithoutSaturationConsideration = 17,
        FullAnalogWithoutSaturationConsiderationAndWithoutAcousticPlumbingOffsets = 18,
        FullAnalogWithoutSaturationConsiderationForChannel = 19,
        ElectricalGain = 20,
        MaxChannelDigitalToOutputGain = 21,
        DigitalStageOutputLevel = 22,
        DigitalStageOutputLevelWithoutAcousticPlumbingOffsets = 23,
        HiOutputLevelMinOclThreshold_dBSPL = 24,
        GainAtCompressionThresholdAcousticToDigitalDifference = 25,
        InputStageLevel = 26,
        OutputStageLevel = 27,
        ElectricalInputLevel = 28,
        ReceiverOutputLevelFromDetectorLevel = 29,
        MicrophonePlusElectricalInputGain = 30,
        MicrophoneOutputAndReceiverInput = 31,
        ElectricalInputToLevelDetectGainForSpeechAcousticTranslation = 32,
        DigitalStageGainForSpeechAcousticTranslation = 33,
        FirmwareInputToDetectorLevel = 34,
        FirmwareInputToHearingInstrumentOutputLevel = 35,
        InputToLevelDetectForWOLAChannel = 36,
        ApproximatedOCLGain = 37,
        MaxGainFreqResponseOffset = 38,
        MaxPowerFreqResponseOffset = 39,
        MECO = 1100,
        Transform = 1101,

        /// <summary>
        /// The response at the ear, and the input a 9 cc coupler measurement expects.
        /// </summary>
        Ear = 1200,
        ExpectedMeasured9ccInput = 1201,
    }
    
    /// <summary>
    ///  Defines the suffix to use for model data XMLs.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true)]
    public enum ModelDataComponent {
        ReceiverSensivity = 1,
        ReceiverSaturation = 2,
        NoiseFloor = 3,
        DirectionalCorrection = 7,
        AntiAlias = 6,
        PlatformCircuitResponse = 6,
        BandCorrections = 8,
        Filter = 9,
        MicMeasurementLevel = 5,
        MicrophoneSensivity = 4,
        ADCInputSaturation = 10,
        InputStageAdjustment = 11,
        OuputStageAdjustment = 12,
        AdultGreenFilter = 13,
        AdultWhiteFilter = 14,
        AdultNoFilter = 15,
        PediatricGreenFilter = 16,
        PediatricWhiteFilter = 17,
        PediatricNoFilter = 18,
        BandFilterReal = 21,
        BandFilterImaginary = 22,
        InsertionGainSmoothing = 23,
        DirectionalCompensationFull = 24,
        DirectionalCompensationPartial = 41,
        AnalysisFilterbankBandGainDb = 42,
        AugmentedChannelBandBounds = 43,
        ChannelMinMaxBandBoundsForBand = 44,
        ChannelMinMaxBandBounds = 45,
        AdultShortGreenFilter = 46,
        AdultShortWhiteFilter = 47,
        AdultShortNoFilter = 48,
        PediatricShortGreenFilter = 49,
        PediatricShortWhiteFilter = 50,
        PediatricShortNoFilter = 51,
        OpenEarNoFilter = 52,
        ReceiverBroadbandNoiseFloor = 53,
        J675AdultGreenFilter = 54,
        J675AdultWhiteFilter = 55,
        J675AdultNoFilter = 56,
        J675PediatricGreenFilter = 57,
        J675PediatricWhiteFilter = 58,
        J675PediatricNoFilter = 59,
        HybridInputResponse = 72,
        HybridOutputResponse = 73,
        ThirdOctaveTo100HzBandwidthConversion = 74,
        HearClear2 = 75,
        PreAmpGain = 76,
        DecimationFilterGain = 77,
        ReceiverSaturationOclPlus = 80,
        ColorOutput = 81,
        HBXLOverrideMaxOutput = 82,
        HBXLOverrideMaxOutputWBPlus = 83,
        HearClear = 84,
        HearClearLevelAdjust = 85,
        HybridOutput = 86,
        MaxOutput = 87,
        MaxOutputOffset = 88,
        Output150dB70dB = 89,
        Output150dB90dB = 90,
        TympCR = 91,
    }
    
    /// <summary>
    ///  Handles a change to the points of a collection.
    /// </summary>
    public delegate void PointsChangedHandler(object Collection, object Key, ChangeType ChangeType);
}
