using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The DSP platforms (FirmwareConfig.PlatformID) of the Allegro family: Roxo, and the five
    /// platforms of the Tatra class of signal processing in the order they came (Mersenne,
    /// Marconi, Morse, Tesla, Turing).
    /// </summary>
    public static class AllegroPlatform
    {
        public const int TATRA1 = 5;

        public const int TATRA2 = 6;

        public const int TATRA3 = 7;

        public const int TATRA4 = 8;

        public const int TATRA5 = 9;

        public const int ROXO = 12;
        /// <summary>
        /// The platform that followed the Tatra class (Faraday).
        /// </summary>
        public const int FARADAY = 11;

        /// <summary>
        /// True for the five Tatra-class platforms.
        /// </summary>
        public static bool IsTatra(int platformID)
        {
            return platformID >= TATRA1 && platformID <= TATRA5;
        }
    }
}
