namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Describes which engineering instrument to build.
    /// </summary>
    public abstract class EngineeringInstrumentConfig
    {
        /// <summary>
        /// The shell geometry of the instrument.
        /// </summary>
        public ShellCode ShellCode { get; set; }
    }
}
