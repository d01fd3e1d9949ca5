namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various indicator tones supported by the device.
    /// </summary>
    public enum IndicatorID
    {
        /// <summary>Used for PlayIndicator commands to specify that all indicators be played.</summary>
        AllIndicators = -1,

        /// <summary>IDJ "Low Battery" indicator</summary>
        LowBattery = 0,
        
        /// <summary>IDJ "Power On" indicator</summary>
        PowerOn,
        
        /// <summary>IDJ "Memory Change" indicator</summary>
        MemChange,
        
        /// <summary>IDJ "Telephone" indicator (obsolete)</summary>
        Telephone,
        
        /// <summary>IDJ "Volume Control Max" indicator</summary>
        VCMax,
        
        /// <summary>IDJ "Volume Control Increase" indicator</summary>
        VCIncrease,

        /// <summary>IDJ "Volume Control Programmed" indicator this is used when the user comes to the original programmed value.</summary>
        VCProgrammed,

        /// <summary>IDJ "Volume Control Decrease" indicator</summary>
        VCDecrease,
        
        /// <summary>IDJ "Volume Control Min" indicator</summary>
        VCMin,
        
        /// <summary>IDJ "Standby" indicator</summary>
        Standby,
        
        /// <summary>IDJ "Diagnostics Pass" indicator</summary>
        SelfCheckPass,
        
        /// <summary>IDJ "Diagnostics Fail" indicator</summary>
        SelfCheckFail,
        
        /// <summary>IDJ "Reminder" indicator</summary>
        Reminder,

        /// <summary>IDJ "T2 Ready" indicator</summary>
        T2Wake,
        
        /// <summary>IDJ "Special Feature Active" indicator</summary>
        SpecialFeature,
        
        /// <summary>IDJ "Phone Alert Indicator" indicator</summary>
        PhoneAlertIndicator,

        /// <summary>IDJ "Generic Fail" indicator</summary>
        GenericFail,

        /// <summary>IDJ "Memory Change" indicator whenever memory's stream boost is 80
        /// for memory change input or 110 for telephone change input</summary>
        TruLinkStreamBoostMemoryChange,

        /// <summary>IDJ "Noise Control" indicator</summary>
        NoiseControl,

        /// <summary>IDJ "VC Intermediate" indicator when the user comes to intermediate values.</summary>
        VCIntermediate,

        /// <summary>IDJ "Tinnitus Home" indicator.</summary>
        TinnitusHome,

        /// <summary>IDJ "Tinnitus Max" indicator.</summary>
        TinnitusMax,

        /// <summary>IDJ "Tinnitus Min" indicator.</summary>
        TinnitusMin,

        /// <summary>IDJ "Tinnitus Step" indicator.</summary>
        TinnitusStep,

        /// <summary>IDJ "Cros Stream" indicator.</summary>
        CrosStreamStart,

        /// <summary>IDJ "Cros Stream" indicator.</summary>
        CrosStreamStop,

        /// <summary>IDJ "Balance Home" indicator.</summary>
        BalanceHome,

        /// <summary>IDJ "Balance Min" indicator.</summary>
        BalanceMin,

        /// <summary>IDJ "Balance Max" indicator.</summary>
        BalanceMax,

        /// <summary>IDJ "Balance Step" indicator.</summary>
        BalanceStep,

        /// <summary>IDJ "ANCSAlert" indicator.</summary>
        ANCSAlert,

        /// <summary>IDJ "Memory BB 1"</summary>
        Memory1,

        /// <summary>IDJ "Memory BB 2"</summary>
        Memory2,

        /// <summary>IDJ "Memory BB 3"</summary>
        Memory3,

        /// <summary>IDJ "Memory BB 4"</summary>
        Memory4,

        /// <summary>IDJ "Memory BB 5"</summary>
        Memory5,

        /// <summary>IDJ "Memory BB 6"</summary>
        Memory6,

        /// <summary>IDJ "PowerOff" indicator</summary>
        PowerOff,

        /// <summary>Memory indicator of the hearing aid memories</summary>
        HearingAidIndicator = 140,

        /// <summary>Memory indicator of the music memory</summary>
        MusicIndicator = 141,

        /// <summary>Memory change indicator played as two short tones</summary>
        MemoryChangeTwoShortTones = 142,
        AifMemories = 5101,
        AllMemories = 5102,
        AudioStreaming = 5103,
        AutomaticAndManual = 5104,
        BalanceLeft = 5105,
        BalanceLeftB3 = 5106,
        BalanceRight = 5107,
        BalanceRightB3 = 5108,
        DigitalVolumeControlDecrease = 5109,
        DigitalVolumeControlIncrease = 5110,
        DigitalVolumeControlMax = 5111,
        Global = 5112,
        GlobalAnalog1 = 5113,
        GlobalAnalog1IncreaseB3 = 5114,
        GlobalDigitalVolumeControl = 5115,
        Indicator0 = 5116,
        Indicator1 = 5117,
        MemoryLevel1 = 5118,
        MemoryLevel2 = 5119,
        MemoryLevel3 = 5120,
        MemoryLevel4 = 5121,
        NONE = 5122,
        None = NONE,
        QuietMemory = 5124,
        Touch = 5125,
        TouchBoost = 5126,
        TransceiverProgressAppStatus = 5127,
        VCMemory = 5128,
        WhistleMemory = 5129,
        WirelessStatusMobile = 5130,
        WirelessStatusSelfCheck = 5131,
        WirelessStatusTinnitus = 5132,
        AHSAlert = 1100,
        AHSAlertLastChance = 1101,
        AHSWarning = 1102,
        ANCSBeepTones = ANCSAlert,
        ActivitiesLowDate = 1103,
        AutosensorIndicator = 1104,
        BatteryLow = LowBattery,
        BatteryReplace = 1105,
        CustomAHS = 1106,
        DynamicRangeExpansionActiveIndicator = 1107,
        GainAdjustmentStepFavourite = 1108,
        GenericFailBeepTone = GenericFail,
        HomeIndicator = TinnitusHome,
        IntegratedProgramSelection = 1109,
        MemoriesInInstrumentIndicator = 1110,
        MemoryChangeIndicator = MemChange,
        MuteOff = 1111,
        MuteOn = 1112,
        NoiseControlBeepTone = NoiseControl,
        NoteIn = 1113,
        OccludedLowDate = 1114,
        OffOnePart = 1115,
        OnOnePart = 1116,
        OnSettingsTone = 1117,
        PhoneSwitchIndicator = 1118,
        PowerOffIndicator = PowerOff,
        PowerOnToneIndicator = PowerOn,
        RatechangeTwoBeeps = 1119,
        RemoteServicesHeartbeat = 1120,
        SoundSourceDirectionLowDate = 1121,
        SpecialFeatureBeepTone = SpecialFeature,
        TiMax = TinnitusMax,
        TiMin = TinnitusMin,
        TiStep = TinnitusStep,
        TruLinkStreamBoostMemoryChangeBeepTones = TruLinkStreamBoostMemoryChange,
        UnlockBeep = 1122,
        UpperNearZeroDb = 1123,
        VCLeavesReservedGain = 1124,
        VCLeavesZeroDb = 1125,
        VCReachesReservedGain = 1126,
        VCReachesZeroDb = 1127,
        VolumeControlChangeBeepTones = 1128,
        ImmersionBassAdjustment = 4401,
        Loudness = 4402,
        MaximumOutput = 4403,
        ModeButtonPress = 4404,
        PushAndHold = 4405,
        PushAndHoldOnPosition = 4406,
        TRAININDICATORTONE = 4407,
        UsageDuration = 4408,
        VentOcclusion = 4409,
        VolumeControlAdjustment = 4410,
        VolumeControlDecrementIndicator = VCDecrease,
        VolumeControlHomeIndicator = VCProgrammed,
        VolumeControlIncrementIndicator = VCIncrease,
        VolumeControlMaxIndicator = VCMax,
        VolumeControlMinIndicator = VCMin,
        /// <summary>
        /// Indicators the Tatra builder wires up.
        /// </summary>
        AncsAlert,
        NoiseControlMode,
        Phone,
        PhoneAlert,
        SelfDiagFailAndReminder,
        SelfDiagPass,
        TruLinkStreamBoostMemoryChangeBeepTone,
        Unknown,
        VCMinus,
        VCPlus,
        // Indicators the Tatra adjustments name (values kept apart from the other additions).
        AverageCue = 1200,
        // Names the Topaz files use.
        Feedback = 23000,
        HearingAid1 = 23001,
        HearingAid2 = 23002,
        HearingAid3 = 23003,
        HearingAid4 = 23004,
        SwitchType = 23005,
    }
}
