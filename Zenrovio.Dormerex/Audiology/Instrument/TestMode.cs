namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various test modes that may be selected in the instrument.
    /// </summary>
    public enum TestMode
    {
        /// <summary>Full on gain</summary>
        FullOnGain = 0,

        /// <summary>User gain</summary>
        UserGain,

        /// <summary>Reference test gain</summary>
        ReferenceTestGain,
        ReadOnly = FullOnGain,
        UserTest = UserGain,
        Reference = ReferenceTestGain,

        /// <summary>
        /// Test modes the Tatra instrument enters.
        /// </summary>
        Normal = 1200,
        ManufacturingTestSeries = 1201,
        Boot = 1202,
    }
}
