namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Input Levels emitted by our current hearing instruments' firmwares in Data Logging implementations.
    /// Not in agreement with Framework's InputLevel enum.
    /// </summary>
    //Needs to be accessible from test Dlls
    [System.Reflection.ObfuscationAttribute(Exclude = true)] public enum FirmwareInputLevel
    {
        /// <summary>
        /// Values follow declaration order starting at zero, matching the firmware's bucket order;
        /// inserting a member shifts every later bucket.
        /// </summary>
        Below40,
        /// <summary>
        /// Each bucket spans 5 dB, so Between40and45 is index 1 and Above90 is index 11.
        /// </summary>
        Between40and45,
        Between45and50,
        Between50and55,
        Between55and60,
        Between60and65,
        Between65and70,
        Between70and75,
        Between75and80,
        Between80and85,
        Between85and90,
        Above90
    }
}
