using System;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Frequency translation state of a memory; consumers should listen to
    /// FrequencyTranslationChanged to refresh.
    /// </summary>
    public interface IFrequencyTranslation
    {
        /// <summary>
        /// Frequency at which translation splits the spectrum.
        /// </summary>
        double SplittingFrequency { get; }
        /// <summary>
        /// Target region as an array of values.
        /// </summary>
        double[] TargetRegion { get; }
        /// <summary>
        /// Modeled S spectra; GetSSpectra returns them as a Curve.
        /// </summary>
        CurveCalculation ModeledSSpectra { get; }

        /// <summary>
        /// Not raised while SuppressFrequencyTranslationChangedEvent is true.
        /// </summary>
        event EventHandler FrequencyTranslationChanged;

        /// <summary>
        /// Allows the event to be suppressed for various low-level algorithm testing purposes. Should not be used normally.
        /// </summary>
        bool SuppressFrequencyTranslationChangedEvent { get; set; }

        Curve GetSSpectra();
    }
}
