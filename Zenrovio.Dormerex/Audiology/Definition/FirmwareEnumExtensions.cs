namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Extension methods to allow comparison between firmware enum members
    /// </summary>
    public static class FirmwareEnumExtensions
    {
        /// <summary>
        /// Tests whether a firmware is the same or newer than another, for use in firmware ordering tests
        /// </summary>
        /// <param name="baseFirmware">The base firmware</param>
        /// <param name="compareFirmware">The firmware to compare to</param>
        /// <returns>True where the firmware comes on or after the firmware specified for comparison</returns>
        public static bool IsGreaterThanOrEqualTo(this Firmware baseFirmware, Firmware compareFirmware)
        {
            // Ordering rests only on the enum's numeric values, so newer firmware must be declared
            // with higher values.
            return (int)baseFirmware >= (int)compareFirmware;
        }
    }
}
