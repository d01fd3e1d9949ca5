namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Tone Sequences supported by the instrument for use
    /// in the instrument interface
    /// </summary>
    public enum ToneSequence
    {
        /// <summary>
        /// The values from Slow to PhoneAlertTone are implicit and run from 0 to 16. The event
        /// values start later at 0x40.
        /// </summary>
        Slow,
        Normal,
        Fast,
        Quick,
        LowBattWarning,
        Telecoil,
        LowBattShutDown,
        Standby,
        VCBeepTone,
        DiagPassedTone,
        DiagFailedTone,
        FollowUpReminderTone,
        CueTone,
        PowerOnTone,
        T2WakeTone,
        SpecialFeatureTone,
        PhoneAlertTone,
        /// <summary>
        /// The events from Memory1Event (0x40) to PowerOnEvent (0x54) each have a matching voice
        /// indicator exactly 0x40 higher. For example, 0x41 pairs with 0x81. From T2Wake onward the
        /// two lists no longer match this way.
        /// </summary>
        Memory1Event = 0x40,
        Memory2Event = 0x41,
        Memory3Event = 0x42,
        Memory4Event = 0x43,
        LowBatteryWarningEvent = 0x44,
        TelecoilEvent = 0x45,
        LowBatteryShutdownEvent = 0x46,
        StandbyEvent = 0x47,
        SelfDiagPassedEvent = 0x48,
        SelfDiagFailedEvent = 0x49,
        FollowUpReminderEvent = 0x4A,
        CueEvent = 0x4B,
        VCUseGainEvent = 0x4C,
        Memory5Event = 0x4D,
        VCMaxEvent = 0x4E,
        VCMinEvent = 0x4F,
        VCDefaultEvent = 0x50,
        VCIncEvent = 0x51,
        VCDecEvent = 0x52,
        VCIntEvent = 0x53,
        PowerOnEvent = 0x54,
        T2WakeEvent = 0x55,
        SpecialFeatureEvent = 0x56,
        PhoneAlertEvent = 0x57,
        TinnitusHomeEvent = 0x58,
        TinnitusMinEvent = 0x59,
        TinnitusMaxEvent = 0x5A,
        TinnitusStepEvent = 0x5B,
        CrosStreamStartEvent = 0x5C,
        CrosStreamStopEvent = 0x5D,
        DTMFLock = 0x5E,
        BalanceHomeEvent = 0x5F,
        BalanceMinEvent = 0x60,
        BalanceMaxEvent = 0x61,
        BalanceStepEvent = 0x62,

        // These should be all identical to the commands Zenrovio Legacy instruments accept
        Memory1VoiceIndicator = 0x80,
        Memory2VoiceIndicator = 0x81,
        Memory3VoiceIndicator = 0x82,
        Memory4VoiceIndicator = 0x83,
        LowBatteryWarningVoiceIndicator = 0x84,
        TelecoilVoiceIndicator = 0x85,
        LowBatteryShutdownVoiceIndicator = 0x86,
        StandbyVoiceIndicator = 0x87,
        SelfDiagPassedVoiceIndicator = 0x88,
        SelfDiagFailedVoiceIndicator = 0x89,
        FollowUpReminderVoiceIndicator = 0x8A,
        CueVoiceIndicator = 0x8B,
        VCUseGainVoiceIndicator = 0x8C,
        Memory5VoiceIndicator = 0x8D,
        VCMaxVoiceIndicator = 0x8E,
        VCMinVoiceIndicator = 0x8F,
        VCDefaultVoiceIndicator = 0x90,
        VCIncVoiceIndicator = 0x91,
        VCDecVoiceIndicator = 0x92,
        VCIntVoiceIndicator = 0x93,
        PowerOnVoiceIndicator = 0x94,
        CrosStreamStartIndicator = 0x95,
        CrosStreamStopIndicator = 0x96,
        // The following ANCS tones just need to be supported in the interface; we will not actually
        // send them to the Tatra and will implement this tone play on our own
        ANCSIncomingCall = 0x97,
        ANCSMissedCall = 0x98,
        ANCSOther = 0x99,
        ANCSVoicemail = 0x9A,
        ANCSSocial = 0x9B,
        ANCSSchedule = 0x9C,
        ANCSEmail = 0x9D,
        ANCSNews = 0x9E,
        ANCSHealthAndFitness = 0x9F,
        ANCSBusinessAndFinance = 0xA0,
        ANCSLocation = 0xA1,
        ANCSEntertainment = 0xA2,

        /// <summary>
        /// Entries after the ANCS block continue upward from 0xA3. Memory6 has an event at 0xA4 and
        /// a voice indicator at 0xA5, rather than the +0x40 pattern.
        /// </summary>
        TruLinkStreamBoost = 0xA3,
        Memory6Event = 0xA4,
        Memory6VoiceIndicator = 0xA5,
        PowerOffIndicator = 0xA6,

        // Alert tones the phone app plays for its own notifications
        App_Repeat = 0xA7,
        App_Repeat_Soft = 0xA8,
        App_LowHigh_Repeat = 0xA9,
        PhoneAlert = 0xAA,
    }
}
