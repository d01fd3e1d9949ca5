namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
    /// <summary>
    /// The frequency sets of the NAL-NL2 engine.
    /// </summary>
    public static class NL2Constants
    {
        /// <summary>
        /// The 19 third-octave bands (Hz) the engine's per-band results are given at.
        /// </summary>
        public static readonly int[] NALThirdOctaveFrequencies =
        {
            125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000
        };
    }
}
