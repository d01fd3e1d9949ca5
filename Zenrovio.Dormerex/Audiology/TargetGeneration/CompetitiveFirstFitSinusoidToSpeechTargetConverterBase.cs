using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base of the converters that turn a competitor's sinusoid REIG targets into speech targets
    /// through one gain-versus-input curve per frequency.
    /// </summary>
    public abstract class CompetitiveFirstFitSinusoidToSpeechTargetConverterBase
    {
        /// <summary>
        /// The sinusoid REIG targets by input level, each by frequency.
        /// </summary>
        protected SortedList<int, SortedList<int, double>> _sinusoidReigTargets;

        /// <summary>
        /// Gain by input level, one curve per frequency.
        /// </summary>
        protected SortedList<int, SortedList<double, double>> _inputGainCurves;

        /// <summary>
        /// The gain-versus-input curves, by frequency.
        /// </summary>
        public SortedList<int, SortedList<double, double>> GetInputGainCurves()
        {
            return _inputGainCurves;
        }
    }
}
