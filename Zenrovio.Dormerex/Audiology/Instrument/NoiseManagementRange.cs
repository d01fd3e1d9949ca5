using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the various ranges the Noise Management parameter is separated into.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum NoiseManagementRange
    {
        /// <summary>Below or equal to 2.0 dB</summary>
        Below2 = 0,

        /// <summary>Great than 2 dB and less than or equal to 4.0 dB</summary>
        Between2and4,

        /// <summary>Great than 4 dB and less than or equal to 6.0 dB</summary>
        Between4and6,

        /// <summary>Great than 6 dB and less than or equal to 8.0 dB</summary>
        Between6and8,

        /// <summary>Great than 8 dB and less than or equal to 10.0 dB</summary>
        Between8and10,

        /// <summary>Great than 10 dB and less than or equal to 12.0 dB</summary>
        Between10and12,

        /// <summary>Great than 12 dB and less than or equal to 14.0 dB</summary>
        Between12and14,

        /// <summary>Great than 14 dB and less than or equal to 16.0 dB</summary>
        Between14and16,

        /// <summary>Great than 16 dB and less than or equal to 18.0 dB</summary>
        Between16and18,

        /// <summary>Great than 18 dB</summary>
        Above18
    }
}
