using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base of the generators that rebuild a competitor's first-fit targets: sinusoid REIG targets
    /// at the competitor's input levels and frequencies, worked out from the air conduction
    /// thresholds by the competitor's fitted formulas. The formulas are written with the helpers
    /// here: the thresholds AC250..AC8000, their 500/1k/2k average PTA512, the degree of loss as
    /// 0/1 numbers (isNormal up to 20 dB HL, isMild up to 40, isModerate up to 70, isSevere above)
    /// and comparisons that give 1 or 0.
    /// </summary>
    public abstract class CompetitiveFirstFitTargetGeneratorBase
    {
        /// <summary>
        /// The soft, average and loud input levels of the competitor's targets, by name.
        /// </summary>
        protected readonly Dictionary<string, int> _TargetInputLevels = new Dictionary<string, int>();

        protected SortedSet<int> _CompetitorTargetFrequencies = new SortedSet<int>();

        /// <summary>
        /// The sinusoid REIG targets by input level, each by frequency.
        /// </summary>
        protected readonly SortedList<int, SortedList<int, double>> _calculatedSinusoidReigTargets = new SortedList<int, SortedList<int, double>>();

        protected readonly AudiogramCurve _internalAudiogram;

        protected CompetitiveFirstFitTargetGeneratorBase(AudiogramCurve audiogramCurve)
        {
            if (audiogramCurve == null)
            {
                throw new ArgumentNullException("audiogramCurve");
            }
            _internalAudiogram = audiogramCurve;
        }

        /// <summary>
        /// The speech REIG targets at the requested input levels and frequencies, by input level.
        /// </summary>
        public abstract SortedList<int, SortedList<int, double>> GetReigSpeechTargetCurves(int[] requestedInputLevels, int[] requestedFrequencies);

        /// <summary>
        /// The competitor's own sinusoid REIG targets, by input level.
        /// </summary>
        public abstract SortedList<int, SortedList<int, double>> GetREIGSinusoidTargets();

        #region Thresholds and targets

        protected double AC250 { get; set; }
        protected double AC500 { get; set; }
        protected double AC1000 { get; set; }
        protected double AC2000 { get; set; }
        protected double AC4000 { get; set; }
        protected double AC8000 { get; set; }

        /// <summary>
        /// The input level the targets being worked out are for.
        /// </summary>
        protected double Level { get; set; }

        protected double REIG250 { get; set; }
        protected double REIG500 { get; set; }
        protected double REIG750 { get; set; }
        protected double REIG1100 { get; set; }
        protected double REIG1500 { get; set; }
        protected double REIG2000 { get; set; }
        protected double REIG3000 { get; set; }
        protected double REIG4000 { get; set; }
        protected double REIG6000 { get; set; }
        protected double REIG8000 { get; set; }

        /// <summary>
        /// The pure tone average of 500 Hz, 1 kHz and 2 kHz.
        /// </summary>
        protected double PTA512
        {
            get { return (AC500 + AC1000 + AC2000) / 3.0; }
        }

        protected double isNormal
        {
            get { return PTA512 <= 20 ? 1 : 0; }
        }

        protected double isMild
        {
            get { return PTA512 > 20 && PTA512 <= 40 ? 1 : 0; }
        }

        protected double isModerate
        {
            get { return PTA512 > 40 && PTA512 <= 70 ? 1 : 0; }
        }

        protected double isSevere
        {
            get { return PTA512 > 70 ? 1 : 0; }
        }

        #endregion

        #region Formula helpers

        protected static double round(double value)
        {
            return Math.Round(value, MidpointRounding.AwayFromZero);
        }

        protected static double floor(double value)
        {
            return Math.Floor(value);
        }

        protected static double ceil(double value)
        {
            return Math.Ceiling(value);
        }

        protected static double min(double a, double b)
        {
            return Math.Min(a, b);
        }

        protected static double max(double a, double b)
        {
            return Math.Max(a, b);
        }

        /// <summary>
        /// The natural logarithm.
        /// </summary>
        protected static double log(double value)
        {
            return Math.Log(value);
        }

        /// <summary>
        /// whenTrue where the condition is not zero, else whenFalse.
        /// </summary>
        protected static double If(double condition, double whenTrue, double whenFalse)
        {
            return condition != 0 ? whenTrue : whenFalse;
        }

        protected static double greater(double a, double b)
        {
            return a > b ? 1 : 0;
        }

        protected static double greater_or_equal(double a, double b)
        {
            return a >= b ? 1 : 0;
        }

        protected static double less(double a, double b)
        {
            return a < b ? 1 : 0;
        }

        protected static double less_or_equal(double a, double b)
        {
            return a <= b ? 1 : 0;
        }

        #endregion

        /// <summary>
        /// True when any target is not a finite number (a formula divided by zero or took the log
        /// of a non-positive value).
        /// </summary>
        protected bool TargetCurvesContainInvalidValues(SortedList<int, SortedList<int, double>> targetCurves)
        {
            return targetCurves.Values.Any(curve => curve.Values.Any(value => double.IsNaN(value) || double.IsInfinity(value)));
        }

        /// <summary>
        /// Puts the sinusoid targets in order at each frequency: the soft target at least the
        /// average one and the loud target at most the average one, taking the lowest three input
        /// levels as soft, average and loud.
        /// </summary>
        protected void CorrectOverlappingTargets()
        {
            if (_calculatedSinusoidReigTargets.Count < 3)
            {
                return;
            }
            SortedList<int, double> soft = _calculatedSinusoidReigTargets.Values[0];
            SortedList<int, double> average = _calculatedSinusoidReigTargets.Values[1];
            SortedList<int, double> loud = _calculatedSinusoidReigTargets.Values[2];
            foreach (int frequency in average.Keys.ToArray())
            {
                soft[frequency] = Math.Max(soft[frequency], average[frequency]);
                loud[frequency] = Math.Min(loud[frequency], average[frequency]);
            }
        }
    }
}
