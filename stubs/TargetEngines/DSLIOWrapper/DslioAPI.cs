// Stand-in for the DSL[i/o] library's v4.1 engine (DSLIOWrapper.DslioAPI), third-party code that is
// not among the parts; the SDK's DSL[i/o] rule (DSLIORule) calls it. It works the DSL input/output rule
// of DslioData on the record set it is given.
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace DSLIOWrapper
{
    /// <summary>
    /// The DSL[i/o] v4.1 engine: a record set of thresholds (dB HL) and, when measured, the RECD;
    /// GetOutput then gives the real-ear aided response target for a tone of the same level at
    /// every frequency. Where the record set holds no threshold the output is left invalid
    /// (-32767) for the caller to interpolate.
    /// </summary>
    internal class DslioAPI
    {
        /// <summary>
        /// The conversational level (dB SPL) a linear circuit's gain is prescribed for.
        /// </summary>
        private const int LinearPrescriptionLevel = (int)Signal_Level.CONVERSATION;

        private Curve _thresholds = new Curve();
        private Curve _recd = new Curve();
        private TargetInputs _targetInputs;

        /// <summary>
        /// 1 when the hearing aid's response is given by a measured transform (the RECD copied
        /// in); 0 predicts it.
        /// </summary>
        public int HearingAidTransformType { get; set; }

        /// <summary>
        /// 1 when the thresholds are carried to the ear canal by the RECD copied in; 0 uses the
        /// predicted RECD.
        /// </summary>
        public int TransformType { get; set; }

        public short ConstantInputLevel { get; set; }

        public bool UseConstantInputLevel { get; set; }

        public void CopyAudiologyThresholdsToDSLIORecordSet(Curve thresholds)
        {
            _thresholds = thresholds.CloneCurve();
        }

        public void CopyRECDToDSLIORecordSet(Curve recd)
        {
            _recd = recd.CloneCurve();
        }

        /// <summary>
        /// The wearer's UCLs, bone conduction, age, circuit and binaural setting.
        /// </summary>
        public void SetTargetInputs(TargetInputs targetInputs)
        {
            _targetInputs = targetInputs;
        }

        /// <summary>
        /// Fills upper with the real-ear aided response target (ear canal SPL) for the constant
        /// input level (or conversational speech when none is used) and lower with the thresholds
        /// in ear canal SPL, the bottom of the range the target is fitted into. Both curves keep
        /// their frequencies.
        /// </summary>
        public void GetOutput(ref Curve upper, ref Curve lower)
        {
            int[] frequencies = upper.Keys.ToArray();
            int inputLevel = UseConstantInputLevel ? ConstantInputLevel : LinearPrescriptionLevel;
            int ageInMonths = _targetInputs == null ? int.MaxValue : Math.Max(1, _targetInputs.MonthsOld);

            double[] retspl = DslioData.OnGrid(DslioData.Frequencies, DslioData.Retspl(), frequencies);
            double[] recd = HearingAidTransformType == 1 && TransformType == 1 && DslioData.HasData(_recd)
                ? DslioData.OnGrid(DslioData.Frequencies, DslioData.OnGrid(_recd), frequencies)
                : DslioData.OnGrid(DslioData.Frequencies, DslioData.PredictedRecd(ageInMonths), frequencies);
            double[] reug = DslioData.OnGrid(DslioData.Frequencies, DslioData.PredictedReug(ageInMonths), frequencies);
            double[] ucl = MeasuredOn(_targetInputs == null ? null : _targetInputs.UCLThreadHolds, frequencies);
            double[] bone = MeasuredOn(_targetInputs == null ? null : _targetInputs.BoneThreshHolds, frequencies);
            bool linear = _targetInputs != null && _targetInputs.CircuitType == Circuit_Type.LINEAR;
            bool binaural = _targetInputs != null && _targetInputs.BinauralType == Binaural_Type.Binaural;

            foreach (var frequency in frequencies)
            {
                upper[frequency] = Constants.UNUSED_DATA;
                lower[frequency] = Constants.UNUSED_DATA;
            }

            for (int i = 0; i < frequencies.Length; i++)
            {
                double threshold;
                if (!_thresholds.TryGetValue(frequencies[i], out threshold) || threshold == Constants.UNUSED_DATA)
                {
                    continue;
                }

                double toEarCanal = retspl[i] + recd[i];
                double tn = toEarCanal;
                double un = DslioData.PredictedUclInHL(0) + toEarCanal;
                double t = threshold + toEarCanal;
                double u = (ucl[i] > DslioData.NoData ? ucl[i] : DslioData.PredictedUclInHL(threshold)) + toEarCanal;

                // A linear circuit keeps the gain prescribed for conversational speech.
                double prescribedInput = (linear ? LinearPrescriptionLevel : inputLevel) + reug[i];
                double gain = DslioData.MapInputToOutput(prescribedInput, tn, un, t, u) - prescribedInput;
                if (bone[i] > DslioData.NoData)
                {
                    gain += DslioData.AirBoneGapShare * Math.Max(0, threshold - bone[i]);
                }
                if (binaural && gain > 0)
                {
                    gain = Math.Max(0, gain - DslioData.BinauralGainReduction);
                }

                upper[frequencies[i]] = Math.Min(inputLevel + reug[i] + gain, u);
                lower[frequencies[i]] = t;
            }
        }

        private static double[] MeasuredOn(Curve curve, int[] frequencies)
        {
            if (!DslioData.HasData(curve))
            {
                return frequencies.Select(f => DslioData.NoData).ToArray();
            }
            return DslioData.OnGrid(DslioData.Frequencies, DslioData.OnGrid(curve), frequencies);
        }
    }
}
