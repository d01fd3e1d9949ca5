namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Identifier for the two digital RMS time constants available in sound calibration.
    /// </summary>

    public enum SoundCalibrationInputLevelTimeConstants
    {    
        /// <summary>
        /// Slow is 0 and is the default value.
        /// </summary>
        Slow,
        Fast
    }

}
