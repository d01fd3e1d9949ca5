namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// The indicators whose beep tones can be presented as spoken phrases. Each value is the voice
    /// phrase type (VOICEPHRASETYPE) of the phrases that indicator offers; each name is the
    /// <see cref="Zenrovio.Dormerex.Audiology.Instrument.IndicatorID"/> of the indicator whose
    /// frequency adjustment takes them.
    /// </summary>
    public enum PresentationBeepToneAdjustment
    {
        LowBattery = 1,
        PowerOn = 2,
        MemChange = 3,
        Telephone = 4,
        VCMax = 5,
        VCMin = 6,
        Standby = 7,
        SelfCheckPass = 8,
        SelfCheckFail = 9,
        Reminder = 10,
        SpecialFeature = 11,
        PhoneAlertIndicator = 12,
        NoiseControl = 13
    }
}
