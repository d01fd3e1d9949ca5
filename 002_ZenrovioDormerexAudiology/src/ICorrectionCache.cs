using System;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Hands out correction curves by name, building a curve with the given function only when
    /// the cache does not hold it yet.
    /// </summary>
    public interface ICorrectionCache
    {
        FixedFrequencySetCurve GetAndCacheCorrectionCurve(string correctionName, Func<Curve> getCurveIfNotAlreadyCached);
    }
}
