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
        // Indicators the Tatra adjustments name (values kept apart from the other additions).
        AverageCue = 1200
    }
}
