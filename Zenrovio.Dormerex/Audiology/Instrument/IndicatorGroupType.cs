namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Different supported indicator groups with shared characteristics between the
    /// elements.
    /// </summary>
    public enum IndicatorGroupType
    {
        /// <summary>Indicator does not belong to any group</summary>
        Ungrouped = 0,

        /// <summary>Volume control indicator</summary>
        Volume,

        /// <summary>Tinnitus control indicator</summary>
        Tinnitus,

        /// <summary>Balance control indicator</summary>
        Balance,

        /// <summary>Memory control indicator</summary>
        Memory,
        VC = Volume,
        BVC = Balance,
        VolumeControlIndicator = Volume,
    }
}
