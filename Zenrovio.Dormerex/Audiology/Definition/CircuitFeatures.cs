namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System.Reflection;

    /// <summary>
    /// Circuit features
    /// 
    /// IF YOU UPDATE THIS ENUMERATION:
    /// Hiprot A2B-C Documents
    /// Hiprot Text File Exporter
    /// Hiprot Browser View
    /// 
    /// IF YOU UPDATE THIS ENUMERATION AND ADD AN HA CIRCUIT FEATURE
    /// THAT DOES NOT ALREADY EXIST IN THE CIRCUIT FEATURE LIST YOU SHOULD ALSO
    /// UPDATE:
    /// CircuitFeaturePackage persistence layer
    /// Importer
    /// Exporter
    /// 
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public enum CircuitFeatures
    {
        /// <summary>
        /// Values are explicit and not contiguous, so do not reuse a number.
        /// </summary>
        SingleMemory = 1,
        MultiMemory = 2,
        VolumeControl = 3,
        Directional = 4,
        ProgrammableTelecoil = 5,
        AutomaticTelecoil = 6,
        AutomaticTelephoneResponse = 7,

        // The first four memories.
        OneMemory = 8,
        /// <summary>
        /// OneMemory to FourMemory are consecutive, 8 to 11. FiveMemory is 86, outside that run, so
        /// it cannot be derived from the memory count by arithmetic.
        /// </summary>
        TwoMemory = 9,
        ThreeMemory = 10,
        FourMemory = 11,

        FiveMemory = 86,

        // Input Coil
        InductionCoil = 12,

        /// <summary>
        /// Values jump from 13 to 86 and higher. Numbers 14 to 85 are not used by this enum.
        /// </summary>
        FixedDirectional = 13,

        /// <summary>
        /// 88 is not used, sitting between DigitalVolumeControl and CapSwitchVolumeControl.
        /// </summary>
        DigitalVolumeControl = 87,

        CapSwitchVolumeControl = 89,

        Switched = 90,

        // Capacitive touch pads
        // Electrical touch pads using single cap design (changes to Earhook, housing and
        // Circuit details). We name these touch pads.
        TouchVolumeControl = 91,

        // We call these TVC using this design. We also have to do something about the
        // Bad attenuation curves that push away customers. Performance will allow all but
        // Simultaneous twisting and squeezing. THIRD GENERATION TOUCH CONTROL DESIGNS
        TouchVCviaSingleCap = 92,

        //We call these TVC using this design. TVC OR TVCVDC?? SEE ALLX
        TouchVCviaDualCap = 94,

        //Rocker switch device similar to Wildcards
        RockerSwitch = 95,
        AnalogRotaryVC = 96,
        AudioBookContext1 = 97,
        AudioBookContext2 = 98,
        AudioBookContext3 = 99,
        AudioBookContext4 = 100,
        CapacativeSwitch = 101,
        CircuitIsBinaural = 102,
        CircuitIsMonaural = 103,
        CircuitLockMemory1 = 104,
        CircuitLockMemory2 = 105,
        CircuitLockMemory3 = 106,
        DigitalRotaryVC = 107,
        DigitalRotaryVolumeControl = 108,
        DirectionalMic = 109,
        FeedbackCanceller = 110,
        MultiMemory4 = 111,
        MultiMemory5 = 112,
        MultiMemory6 = 113,
        MultiMemory7 = 114,
        PhysicalVolumeControl = 115,
        PowerHiVolControl = 116,
        PrimaryMemoryCanBeCoil = 117,
        PrimaryMemoryCanBeTelephone = 118,
        PushButton = 119,
        SingleCapSwitch = 120,
        SingleCapSwitchII = 121,
        SupportsTelecoil = 122,
        VolumeControlDat4 = 123,
        ZivaSupport = 124,

        // Two microphones, the directional feature
        DualMicrophone = Directional,

        // Volume and tinnitus level controls
        OnDeviceVolumeControl = 125,
        OneE2EVolumeControlSensor = 126,
        OneE2ETinnitusLevelControl = 127,

        // Memory switching, wheel, telecoil, dynamic directional and streaming capabilities the HIA
        // indicators, data log and best fit check
        MemorySwitching = 1101,
        EightPositionWheel = 1102,
        T1 = 1103,
        T2CapSwitch = 1104,
        DynamicDirectional = 1105,
        AvantDynamicAdaptivFiltering = 1106,
        NX_24_GestureCapacitveMemory = 1107,
        Preselected_MPD = 1108,
        TMT401_streaming_capability = 1109,
        TMT600_streaming_capability = 1110,
        TMT700_streaming_capability = 1111,
        TMT800_streaming_capability = 1112,
        TMT801_streaming_capability = 1113,
        TMT802_streaming_capability = 1114,
        TMT806_streaming_capability = 1115,
        TMT808_streaming_capability = 1116,
        MicrophoneTestAvailable = 1117,
        AppVCProgrammed2Gains = 5101,
        AppVCProgrammed2GainsPlus = 5102,
        AudioGestureCapacitiveSwitch = 5103,
        AutoStreamingMemory = 5104,
        Autocoil = 5105,
        AutomaticTelephoneDetection = 5106,
        Automatic_Telecoil_Response = 5107,
        CapacitiveSwitch = CapacativeSwitch,
        DigitalVC2_AppVC = 5108,
        DigitalVC2_AppVC_Buzzer = 5109,
        DigitalVC2_CndlVC_Buzzer = 5110,
        DigitalVC2_DualVC = 5111,
        DirectionalMicrophone = DirectionalMic,
        Directionality = 5112,
        DriverVolumeControl = 5113,
        DuRmc_13 = 5114,
        DualMemoryPair = 5115,
        DualOmni = 5116,
        DynamicMicDirectionality = 5117,
        Filter = 5118,
        GmrTcHag = 5119,
        HA_EtaPlus = 5120,
        LimitedPushHoldActionSet = 5121,
        MemoryRotation = 5122,
        MemoryType1 = 5123,
        MemoryType2 = 5124,
        MemoryType3 = 5125,
        MemoryType4 = 5126,
        MultiMemoryMachine = 5127,
        MultiMemoryMachineFourMemories = 5128,
        MusicAutomaticTelephone = 5129,
        MusicOverTelephone = 5130,
        New3MemDsm = 5131,
        New4MemDsm = 5132,
        PassiveLimiting = 5133,
        ReceiverVC = 5134,
        RockerVC = 5135,
        RockerVolumeControl = 5136,
        RotorySwitchStyleOfOperation = 5137,
        SharedMicDirectionality = 5138,
        SoftLimiting = 5139,
        TelcoilSwitchProgrammable = 5140,
        Telecoil_Standard = 5141,
        Telephone = 5142,
        UTCTL_12Tml = 5143,
        UtelPomResume_94 = 5144,
        UtelPom_92 = 5145,
        VDrcGlobalLimiting = 5146,
        VariableVolumeControlA = 5147,
        VariableVolumeControlB = 5148,
        VcPuTel_91 = 5149,
        VcSwitchOnOffUnpTel_95 = 5150,
        VolControl = 5151,
        BTE_T2_Volume_Control = 1150,
        BTE_Volume_Function_0db_Position = 1151,
        CustomReceiverHasCapSwitch = 1152,
        DisableVCSoftLimiterBreakpointConstraint = 1153,
        FirmwareControlledDigitalVC = 1154,
        ModVolCtrl2ClickEnabled = 1155,
        RTOCM = 1156,
        VCToSecondSideWithCout2 = 1157,
        VC_Functional_Matrix = 1158,
        VcRange16Db = 1159,
        VolumeControlFeatureMask = 1160,
        DectCompliant = 4401,
        SingleRockerDispenserOnly = 4402,
        UseDRUC = 4403,
        UseSpun = 4404,
        WirelessDirectional = 4405,
        /// <summary>
        /// Circuit features the Tatra instrument and its builder check.
        /// </summary>
        BTE103P = 12000,
        BTE103S = 12001,
        BTE103SP = 12002,
        GestureCapacativeMjolnir = 12003,
        GestureCapacativeMjolnir20 = 12004,
        GestureCapacativeMjolnirClick = 12005,
        Multifunction = 12006,
        NoVCStepSizeWith8KCCOn = 12007,
        OnboardMicDirectionality = 12008,
        PushButtonPrimaryAndSecondaryParameters = 12009,
        PushButtonSimple = 12010,
        RockerSwitchAndRelatedAdjustments = 12011,
        // Names the Opal files use.
        CommonCircuit = 22000,
        DynamicDirectionalityOnClassic = 22001,
        E2EWireless = 22002,
        /// <summary>
        /// The tinnitus level control step size is fixed by the device (digital rotary).
        /// </summary>
        TakeCtlPlcBlkStpSizTaperFromCapp = 24000,
    }
}
