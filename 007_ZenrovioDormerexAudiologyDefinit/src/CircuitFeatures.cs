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

        //#34407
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
    }
}
