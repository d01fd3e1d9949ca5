using System;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Keeps correction curves (RECD, REUG, MLE, speech spectra ...) by name for the length of one
    /// calculation, so each is built once.
    /// </summary>
    public interface ICorrectionCache
    {
        /// <summary>
        /// The curve kept under the name, built with the given function the first time.
        /// </summary>
        FixedFrequencySetCurve GetAndCacheCorrectionCurve(string correctionName, Func<Curve> getCurveIfNotAlreadyCached);
    }
}
