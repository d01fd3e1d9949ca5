/*
 * Wraps a MathNet.Numerics linear spline built from known points, so callers can read values
 * between and beyond those points. The three constructors differ only in converting integer inputs
 * to double before the spline is built.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Interpolation;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    public class LinearInterpolatorExtrapolator
    {
        #region Members

        private LinearSpline _interpolationMethod;

        #endregion

        #region Construction

        public LinearInterpolatorExtrapolator(IEnumerable<double> KnownXValues, IEnumerable<double> KnownYValues)
        {
            // X and y values pair by position, so the nth x goes with the nth y.
            _interpolationMethod = LinearSpline.Interpolate(KnownXValues.ToList(), KnownYValues.ToList());
        }

        public LinearInterpolatorExtrapolator(IEnumerable<int> KnownXValues, IEnumerable<double> KnownYValues)
        {
            var knownXValues = KnownXValues.Select(x => (double)x).ToList();
            _interpolationMethod = LinearSpline.Interpolate(knownXValues, KnownYValues.ToList());
        }

        public LinearInterpolatorExtrapolator(IEnumerable<int> KnownXValues, IEnumerable<int> KnownYValues)
        {
            var knownXValues = KnownXValues.Select(x => (double)x).ToList();
            var knownYValues = KnownYValues.Select(y => (double)y).ToList();
            _interpolationMethod = LinearSpline.Interpolate(knownXValues, knownYValues);
        }
        #endregion

        /// <summary>
        /// Outside the known x range, the nearest end segment's line is continued. For example,
        /// with points (1000, 10) and (2000, 20), an input of 3000 gives 30.
        /// </summary>
        public double InterpolateAndExtrapolate(double NewXValue)
        {
            return _interpolationMethod.Interpolate(NewXValue);
        }
    }
}
