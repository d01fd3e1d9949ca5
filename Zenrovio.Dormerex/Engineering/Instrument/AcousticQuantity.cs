namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// What an acoustic parameter measures, which decides how its value is referred to the ear.
    /// </summary>
    public enum AcousticQuantity
    {
        /// <summary>A value with no acoustic reference (a ratio, a time, a relative level, a switch); acoustic and firmware values are the same.</summary>
        Relative = 0,
        /// <summary>An input level in dB SPL (thresholds, knee points).</summary>
        InputLevel = 1,
        /// <summary>An output level in dB SPL (tone, speech and noise levels, maximum output).</summary>
        OutputLevel = 2,
        /// <summary>A gain in dB from input to output.</summary>
        Gain = 3
    }
}
