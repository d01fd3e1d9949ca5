using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The real-ear measurement data state of an instrument: how good the stored response is and
    /// whether a RECD is available.
    /// </summary>
    public interface IREMDataManager
    {
        int REMResponseQuality { get; set; }

        bool RECDAvailable { get; }

        /// <summary>
        /// Overrides the quality and availability reported; nulls end the override.
        /// </summary>
        void ForceResponseQualityAndAvailability(int? responseQuality, bool? availableByDefault);
    }
}
