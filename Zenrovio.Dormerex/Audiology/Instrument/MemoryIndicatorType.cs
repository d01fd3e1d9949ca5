namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The memory indicator type indicates which type of indicator, the memory indicators
    /// that are derived from the IDJ list or the telephone indicator, should be played
    /// during an indicator parameter transition.
    /// </summary>
    public enum MemoryIndicatorType
    {
        /// <summary>Normal memory change indicator tone</summary>
        MemoryChange = 0,

        /// <summary>Telephone indicator tone</summary>
        Telephone,

        /// <summary>All indicators</summary>
        All,

        /// <summary>The indicator stands for both the music and the hearing aid memories</summary>
        BothMusicAndHearingAid = 10
    }
}
