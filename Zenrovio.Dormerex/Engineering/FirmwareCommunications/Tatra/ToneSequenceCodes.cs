/*
 * Codes tones, events and voice indicators in three groups that share an index from 0 to 12.
 * Events add 64 (0x40) to the index, and voice indicators add 128 (0x80).
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum ToneSequenceCodes
    {
        Slow = 0,
        Normal = 1,
        Fast = 2,
        Quick = 3,
        LowBattWarning = 4,
        Telecoil = 5,
        LowBattShutDown = 6,
        Standby = 7,
        DiagPassedTone = 8,
        DiagFailedTone = 9,
        FollowUpReminderTone = 10,
        CueTone = 11,
        VCBeepTone = 12,
        /// <summary>
        /// For example, Telecoil is 5, TelecoilEvent is 69 = 5 + 64, and TelecoilVoiceIndicator is
        /// 133 = 5 + 128. Slots 0 to 3 pair Slow, Normal, Fast and Quick with the Memory1 to
        /// Memory4 events and indicators.
        /// </summary>
        Memory1Event = 64,
        Memory2Event = 65,
        Memory3Event = 66,
        Memory4Event = 67,
        LowBatteryWarningEvent = 68,
        TelecoilEvent = 69,
        LowBatteryShutdownEvent = 70,
        StandbyEvent = 71,
        SelfDiagPassedEvent = 72,
        SelfDiagFailedEvent = 73,
        FollowUpReminderEvent = 74,
        CueEvent = 75,
        VCUseGainEvent = 76,
        Memory1VoiceIndicator = 128,
        Memory2VoiceIndicator = 129,
        Memory3VoiceIndicator = 130,
        Memory4VoiceIndicator = 131,
        LowBatteryWarningVoiceIndicator = 132,
        TelecoilVoiceIndicator = 133,
        LowBatteryShutdownVoiceIndicator = 134,
        StandbyVoiceIndicator = 135,
        SelfDiagPassedVoiceIndicator = 136,
        SelfDiagFailedVoiceIndicator = 137,
        FollowUpReminderVoiceIndicator = 138,
        CueVoiceIndicator = 139,
        VCUseGainVoiceIndicator = 140
    };
}
