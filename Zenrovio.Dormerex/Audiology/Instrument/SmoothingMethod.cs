namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The smoothing method defines which algorithm to apply when
    /// smoothing a curve.
    /// </summary>
    public enum SmoothingMethod
    {
        /// <summary>The band centers are replaced with a straight line
        /// using the Replace algorithm.</summary>
        ReplaceBandCenters = 0,

        /// <summary>The curve is replaced using the third-octave
        /// moving average algorithm.</summary>
        ThirdOctaveMovingAverage,

        /// <summary>The lower left region of the curve is replaced
        /// with the 200 Hz slop algorithm.</summary>
        Speech200HzSlope,

        /// <summary>The unweighted mean of the frequency points
        /// falling with the speach band region (500 Hz to 1000 Hz)
        /// are used to replace that region.</summary>
        Replace500HzTo1000HzPoints,

        /// <summary>
        /// Smoothings the Tatra model calculations apply.
        /// </summary>
        Third_Octave_Smoothing = ThirdOctaveMovingAverage,
        Low_Slope_Reverse_Smoothing = 1200,
        Low_Pass_Filter = 1201,
    }
}
