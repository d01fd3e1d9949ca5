/*
 * Holds the data for one generated target: four target curves held by slot, further curves, values
 * and flags, a fixed mapping from an input level in dB to a curve slot, and a plain-text dump. The
 * constructor fills every slot, so a fresh instance never holds a null target curve. Callers read
 * and replace curves either by index or through the live array returned by TargetCurves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal class TargetData
    {
        private readonly Curve[] _targetCurves;

        public TargetData()
        {
            _targetCurves = new Curve[4];
            for (var i = 0; i < _targetCurves.Length; i++)
            {
                // Each slot gets its own Curve built on the default frequency set, so changing one
                // curve does not touch the others.
                _targetCurves[i] = new Curve(Constants.DEFAULT_FREQUENCIES);  
            }
        }

        /// <summary>
        /// <para>Get the Target Curve at the specified index.</para>
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The Target Curve.</returns>
        [ObfuscationAttribute(Exclude = true)]
        public Curve GetTargetCurve(int index)
        {
            // Valid indexes are 0 to 3; any other value throws IndexOutOfRangeException.
            return _targetCurves[index];
        }

        /// <summary>
        /// <para>Set the Target Curve at the specified index.</para>
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="targetCurve">The Target Curve to set.</param>
        public void SetTargetCurve(int index, Curve targetCurve)
        {
            _targetCurves[index] = targetCurve;
        }

        /// <summary>
        /// Bands are inclusive and have gaps, and every level outside them falls to the max slot.
        /// For example, 50 gives the soft slot, 75 the average slot, and 90 the loud slot, while
        /// 58, 77 and 30 all give the max slot.
        /// </summary>
        public static int InputLevelToTargetCurveIndex(int inputLevel)
        {
            if (inputLevel >= 40 
                && inputLevel <= 55)
            {
                return Constants.SOFT_LEVEL_INDEX;
            }

            if (inputLevel >= 60 
                && inputLevel <= 75)
            {
                return Constants.AVERAGE_LEVEL_INDEX;
            }

            if (inputLevel >= 80)
            {
                return Constants.LOUD_LEVEL_INDEX;
            }

            return Constants.MAX_LEVEL_INDEX;
        }

        public bool IsLinear { get; set; }
        /// <summary>
        /// Returns the backing array itself rather than a copy, so writing an element here has the
        /// same effect as SetTargetCurve.
        /// </summary>
        public Curve[] TargetCurves { get { return _targetCurves; } }
        public Curve CompressionRatios { get; set; }
        public Curve ThresholdSPL { get; set; }
        public double[] OCLs { get; set; }
        public Dictionary<int, Curve> Tereo { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other flags, which start false.
        /// </summary>
        public bool EnforceUpperLimits { get; set; } = true;
        public bool CanInterpolate { get; set; }
        public bool HasBinauralCorrection { get; set; }
        public bool HasAirBoneHapCorrection { get; set; }
        public bool IsInputLevelSpecific { get; set; }

        public string TargetDataDump()
        {
            var sb = new StringBuilder();
            // The header stamps the local clock time in the invariant short date and time pattern.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Target Data @ {0}", DateTime.Now.ToString("g", CultureInfo.InvariantCulture)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "IsInputLevelSpecific: {0}", IsInputLevelSpecific));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "IsLinear: {0}", IsLinear));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "EnforceUpperLimits: {0}", EnforceUpperLimits));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CanInterpolate: {0}", CanInterpolate));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "HasBinauralCorrection: {0}", HasBinauralCorrection));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "HasAirBoneHapCorrection: {0}", HasAirBoneHapCorrection));
            
            var index = 0;
            foreach (var targetCurve in _targetCurves)
            {
                // Index is argument {1} and the newline is {0}, so each entry reads "TargetCurve
                // n:" with the curve on the next line.
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "TargetCurve {1}:{0}{2}", Environment.NewLine, index, Curve.DumpFormattedCurve(targetCurve)));
                index++;
            }

            // ThresholdSPL, OCLs and Tereo are not included in the dump.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "CompressionRatios:{0}{1}", Environment.NewLine, Curve.DumpFormattedCurve(CompressionRatios)));
            return sb.ToString();
        }
    }
}
