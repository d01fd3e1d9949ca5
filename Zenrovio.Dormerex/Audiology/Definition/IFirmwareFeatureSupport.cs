using System;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Flags for feature generations, used in addition to FirmwareID. IFirmwareConfiguration
    /// inherits this interface, so every firmware configuration must expose these flags.
    /// SupportsFlorenceFeatures is marked obsolete. Its own message says it does not give the
    /// correct value in all cases and points to the extension method that does.
    /// </summary>
    public interface IFirmwareFeatureSupport
    {
        /// <summary>
        /// Hawk ID sets to be represented by the Evanston value.  This is designataed by HiPro 2.4.0 COM3 firmware.
        /// </summary>
        bool SupportsEvanstonFeatures { get; }

        /// <summary>
        /// Hawk ID sets are represented by the Evanston value.  The check for HiPro 2.4.0 COM3 firmware means this won't return us
        /// the correct value in all cases using SupportsEvanstonFeatures
        /// </summary>
        [Obsolete("SupportsFlorenceFeatures is obsolete and will not return the correct value in all cases (The Hawk product).  The correct functionality can be found in the SupportsFlorenceFeatures() extension method on the AudiologyInstrumentDefinition")]
        bool SupportsFlorenceFeatures { get; }

        /// <summary>
        /// Focus V1.2 and Foxglove have Orela feature support as well so tests different than the SupportsOrelaFeatures
        /// </summary>
        bool SupportsOrela2_5Features { get; }

        /// <summary>
        /// Focus V1.2 is a 4-Memory Switchless product that has ATR capability
        /// </summary>
        bool SupportsTatra1_2Features { get; }
    }
}
