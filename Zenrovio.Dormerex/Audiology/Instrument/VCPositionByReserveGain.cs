namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Bands of reserve gain used to place the volume control, from most reserve to least; Invalid
    /// means the band is unknown.
    /// </summary>
    public enum VCPositionByReserveGain
    {
        /// <summary>
        /// Indicates a condition that is invalid or unknown.
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// Indicates a condition where reserve gain is 8 dB or greater.
        /// </summary>
        MaxReserverGain = 0,

        /// <summary>
        /// Indicates a condition where reserve gain is 6 dB to &lt; 8 dB.
        /// </summary>
        HighReserveGain,

        /// <summary>
        /// Indicates a condition where reserve gain is -2 dB to &lt; 6 dB.
        /// </summary>
        NormalReserverGain,

        /// <summary>
        /// Indicates a condition where reserve gain is -5 dB to &lt; -2 db.
        /// </summary>
        LowReserveGain,

        /// <summary>
        /// Indicates a condition where reserve gain is &lt; -5 db.
        /// </summary>
        ZeroReserveGain,
        AboveZeroDb = 1100,
        FullOn = 1101,
        High = 1102,
        Min = 1103,
        NoVC = 1104,
        Norm = 1105,
        OverReservedGain = 1106,
        Power = 1107,
        ReserveGain = 1108,
        Super = 1109,
        UnderReservedGain = 1110,
        UpperNearZeroDb = 1111,
        UsableGainMax = 1112,
        ZeroDb = 1113,
    }
}
