/*
 * Checks a numeric library and prescription wrappers against values worked out by hand. The checks
 * cover an 8-point FFT against the direct DFT sum, recursive and FIR filtering, complex matrix
 * products, scalar comparisons, clone independence, and both versions of the impulse-response
 * check. The NL1 and NL2 calls get flat or sloping audiograms with 999 in the entries that carry
 * no threshold. Each test stands alone, except that the NL1 tests call InitializeNL1 before their
 * first query.
 */
using System;
using System.Numerics;
using CYNORIA.FenleRel;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Nl1Wrapper;
using Zenrovio.Dormerex.Audiology.NL2Wrapper;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using Zenrovio.Framework.IO;
using TalnomexV1 = CYNORIA.FenleRel.TalnomexVersion1.Talnomex;
using TalnomexV2 = CYNORIA.FenleRel.TalnomexVersion2.Talnomex;

namespace Tests
{
    // The matrix library builds the directional filters; the NAL wrappers give the prescription
    // targets and output limits; target matching scores responses against targets.
    public class MathAndNalTests
    {
        [Fact]
        public void FftFilterAndMatrixProductFollowTheirDefinitions()
        {
            // Eight samples, matching the size passed to Initialize, so the transform covers the
            // whole vector.
            var input = new[] { 1.0, 2.0, 0.5, -1.0, 3.0, 0.0, -2.0, 1.5 };
            ComplexVector spectrum = (DoubleVector)input;
            var fft = new FourierTransform();
            fft.Initialize(8);
            // The forward run works in place on spectrum. Each bin must equal the direct DFT sum
            // to 9 places; bin 0, for example, is the plain sum 1+2+0.5-1+3+0-2+1.5 = 5.
            fft.Run(spectrum, false);
            for (int k = 0; k < 8; k++)
            {
                Complex expected = Complex.Zero;
                for (int n = 0; n < 8; n++)
                    expected += input[n] * Complex.Exp(new Complex(0, -2 * Math.PI * k * n / 8));
                Assert.Equal(expected.Real, spectrum[k].Real, 9);
                Assert.Equal(expected.Imaginary, spectrum[k].Imaginary, 9);
            }
            // The inverse runs in place on the same vector. Getting the samples back unscaled
            // shows this direction already includes the division by 8.
            fft.Run(spectrum, true);
            for (int n = 0; n < 8; n++)
                Assert.Equal(input[n], spectrum[n].Real, 9);

            // y[i] = x[i] + 0.5 y[i-1]: an impulse decays by halves; a scalar denominator is FIR.
            DoubleVector impulse = new[] { 1.0, 0.0, 0.0 };
            Assert.Equal(new[] { 1.0, 0.5, 0.25 }, Filter.Run((DoubleVector)new[] { 1.0 }, (DoubleVector)new[] { 1.0, -0.5 }, impulse).Value);
            // Numerator {2, 3} over 1 gives y[0] = 2·1 and y[1] = 3·1 + 2·0 = 3. The output is cut
            // to the input's three samples.
            Assert.Equal(new[] { 2.0, 3.0, 0.0 }, Filter.Run((DoubleVector)new[] { 2.0, 3.0 }, (DoubleScalar)1.0, impulse).Value);

            // A real matrix and vector take part in the complex product as they are.
            ComplexMatrix matrix = (DoubleMatrix)new[] { new[] { 1.0, 2.0 }, new[] { 3.0, 4.0 } };
            // Row by row: 1·1 + 2·(−1) = −1 and 3·1 + 4·(−1) = −1.
            ComplexVector product = ComplexMatrix.DotProduct(matrix, (DoubleVector)new[] { 1.0, -1.0 });
            Assert.Equal(new Complex(-1, 0), product[0]);
            Assert.Equal(new Complex(-1, 0), product[1]);

            // Scalars compare with raw values from either side.
            DoubleScalar two = 2.0;
            // Each comparison puts the raw double on a different side, so both operand orders of
            // the operators are exercised.
            Assert.True(1.0 < two && two < 3.0 && 2.0 == two && !(3.0 <= two));
        }

        [Fact]
        public void MatrixCloneIsACopy()
        {
            // Writing the clone leaves the original as it was.
            var integers = new IntegerMatrix(2, 2);
            // New matrices start at zero; each clone is written and dropped, so only a shared
            // store could change the originals.
            integers.Clone()[1, 1] = 5;
            var doubles = new DoubleMatrix(2, 2);
            doubles.Clone()[1, 1] = 5;
            var unsigned = new UnsignedIntegerMatrix(2, 2);
            unsigned.Clone()[1, 1] = 5;
            Assert.Equal(0, integers[1, 1]);
            Assert.Equal(0.0, doubles[1, 1]);
            Assert.Equal(0u, unsigned[1, 1]);
        }

        [Fact]
        public void ImpulseResponseIsValidOnlyWhenItPredictsTheResponse()
        {
            DoubleVector stimulus = new[] { 1.0, -1.0, 2.0, 0.5 };
            // A zero impulse response leaves the whole response as error (0 dB): not valid.
            TalnomexV1.EvaluateImpulseResponse(stimulus, stimulus, new[] { 0.0 }, out _, out double valid);
            Assert.Equal(0.0, valid);
            // With stimulus and response equal, a unit impulse predicts the response exactly, so
            // this one is valid.
            TalnomexV1.EvaluateImpulseResponse(stimulus, stimulus, new[] { 1.0 }, out _, out valid);
            Assert.Equal(1.0, valid);
            TalnomexV2.EvaluateImpulseResponse(stimulus, stimulus, new[] { 0.0 }, out _, out valid);
            Assert.Equal(0.0, valid);
            // Nor is one that leaves a silent response all error (the ratio at its floor).
            TalnomexV2.EvaluateImpulseResponse(stimulus, new DoubleVector(4), new[] { 1.0 }, out _, out valid);
            Assert.Equal(0.0, valid);

            // The damper is added once to each band, with the fixed high-frequency offset.
            DoubleVector damper = new DoubleVector(16);
            damper.Set(3.0);
            // All other inputs are zero, so band 0 holds only the damper and the offset: 3.0 −
            // 0.2975 = 2.7025.
            TalnomexV1.CalculateDigitalGain(0, new DoubleVector(16), new DoubleVector(16), new DoubleVector(16), damper, new DoubleVector(16), out DoubleVector gain, out _);
            Assert.Equal(3.0 - 0.2975, gain[0], 9);
        }

        [Fact]
        public void Nl1TargetsFollowAgeLossAndLimiting()
        {
            NalNonLinear.InitializeNL1();
            DateTime born = DateTime.Today.AddDays(-20);
            // The birth date is packed as yyyymmdd, the same form as the literal 19700101 below.
            int baby = born.Year * 10000 + born.Month * 100 + born.Day;
            var adult = NalNonLinear.GetRECD(19700101, 1, 0, 0);
            // Two adult birth dates give identical corrections, while a 20-day-old's differ.
            Assert.Equal(adult.Values, NalNonLinear.GetRECD(19400615, 1, 0, 0).Values);
            Assert.NotEqual(adult.Values, NalNonLinear.GetRECD(baby, 1, 0, 0).Values);
            // The CIC correction is the same whatever the age.
            var babyCic = NalNonLinear.GetRECD(baby, 0, 0, 0);
            var adultCic = NalNonLinear.GetRECD(19700101, 0, 0, 0);
            // For every frequency the difference between the second argument 0 and 1 must match
            // for both ages.
            foreach (int f in adult.Keys)
                Assert.Equal(adultCic[f] - adult[f], babyCic[f] - NalNonLinear.GetRECD(baby, 1, 0, 0)[f], 9);

            // Nine thresholds, the last 999; the output below has 19 bands, and its last entry
            // comes back as 999.
            int[] mild = { 30, 30, 30, 30, 30, 30, 30, 30, 999 };
            int[] severe = { 70, 70, 70, 70, 70, 70, 70, 70, 999 };
            int[] none = new int[9];
            double[] mildGain = new double[19], severeGain = new double[19], limited = new double[19];
            NalNonLinear.RealEarInsertionGain(mildGain, mild, mild, 65, 0, 1, 0, 0, none, 1);
            NalNonLinear.RealEarInsertionGain(severeGain, severe, severe, 65, 0, 1, 0, 0, none, 1);
            // This call differs from the one above only in its fifth argument, and no band may
            // exceed the unlimited gain beyond 1e-9.
            NalNonLinear.RealEarInsertionGain(limited, severe, severe, 65, 1, 1, 0, 0, none, 1);
            Assert.True(severeGain[9] > mildGain[9]);
            Assert.Equal(999, mildGain[18]);
            for (int band = 0; band < 18; band++)
                Assert.True(limited[band] <= severeGain[band] + 1e-9);
        }

        [Fact]
        public void Nl1AidedGainIsAGainNotAnOutputLevel()
        {
            NalNonLinear.InitializeNL1();
            int[] mild = { 30, 30, 30, 30, 30, 30, 30, 30, 999 };
            double[] insertion = new double[2], aided = new double[2];
            NalNonLinear.GainAt(ref insertion, 65, 1, 0, 0, new[] { 0, 9 }, mild, mild, 0, 0, 1, 0, 1, 0, 0, 0);
            // The two calls differ only in their fourth argument. The array {0, 9} asks for two
            // results, and the check is on the second.
            NalNonLinear.GainAt(ref aided, 65, 1, 0, 1, new[] { 0, 9 }, mild, mild, 0, 0, 1, 0, 1, 0, 0, 0);
            // Aided gain is the insertion gain plus the open ear's own gain, a few dB at 1 kHz.
            Assert.InRange(aided[1] - insertion[1], 0, 20);
        }

        [Fact]
        public void Nl2OutputLimitAndCrossoverFollowTheAudiogram()
        {
            double[] ac = { 60, 60, 60, 60, 60, 60, 60, 60, 60 };
            double[] bc = { 999, 999, 999, 999, 999, 999, 999, 999, 999 };
            double[] mpo = new double[19];
            // The last argument is 1 here; the call below sets it to 0, and then every one of the
            // 19 entries reads 999.
            NalNonLinear2.getMPO_NL2(mpo, 0, ac, bc, 1, 1);
            // At 1000 Hz with H = 60 and no gap: max(94.8 + 17.7, 81.2 + 31.5).
            Assert.Equal(112.7, mpo[9], 6);
            NalNonLinear2.getMPO_NL2(mpo, 0, ac, bc, 1, 0);
            Assert.All(mpo, v => Assert.Equal(999.0, v));

            // Two channels split where the audiogram crosses its mean, kept within 700-2000 Hz.
            double[] sloping = { 10, 10, 10, 10, 10, 10, 10, 10, 90 };
            double[] crossovers = new double[19];
            int[] channelOfBand = new int[19];
            // A return of 0 means success. The mean threshold is (8·10 + 90)/9 ≈ 18.9, crossed
            // only near the top, so the split lands on the 2000 Hz ceiling. Channels are numbered
            // from 1: band 0 is in channel 1 and band 18 in channel 2.
            Assert.Equal(0, NalNonLinear2.CrossOverFrequencies_NL2(crossovers, 2, sloping, bc, channelOfBand));
            Assert.Equal(2000.0, crossovers[1], 6);
            Assert.Equal(1, channelOfBand[0]);
            Assert.Equal(2, channelOfBand[18]);
        }

        [Fact]
        public void Nl2EarSimulatorGainAndCouplerCurveCoverTheHighBands()
        {
            double[] ac = { 60, 60, 60, 60, 60, 60, 60, 60, 60 };
            double[] bc = { 999, 999, 999, 999, 999, 999, 999, 999, 999 };
            double[] esg = new double[19], io = new double[100], ioUnlimited = new double[100];
            // A return of 0 means success; entry 12 is the same band the coupler curve below is
            // asked for.
            Assert.Equal(0, NalNonLinear2.EarSimulatorGain_NL2(esg, ac, bc, 65, 0, 0, 1, 1, 0, 0, new double[9], 1, 0, 0, 0, new int[19]));
            Assert.True(esg[12] > 0);
            // The 2 kHz coupler curve, 50 to 90 dB in.
            Assert.Equal(0, NalNonLinear2.TccInputOutputCurve_NL2(io, ioUnlimited, ac, bc, 12, 50, 90, 1, 1, 0, 0, 0, 0, new double[9], 1, 0, 0, 0, new int[100]));
            // The curve has 100 entries starting at the 50 dB input, so entry 40 lies 40 steps up
            // and must give more output than entry 0.
            Assert.True(io[40] > io[0]);
        }

        [Fact]
        public void TargetMatchScoresRmsErrorAndFitsThreeLevelLine()
        {
            var response = new Curve(new[] { 1000, 4000, 8000 }, new[] { 10.0, 20.0, 50.0 });
            var target = new Curve(new[] { 1000, 4000, 8000 }, new[] { 13.0, 16.0, 0.0 });
            TargetMatchService.CalculateRMSError(response, target, out double rms);
            // Squared errors are 9 and 16. The 8000 Hz point, where the target is 0, does not
            // enter, so the result is √12.5 ≈ 3.54.
            Assert.Equal(Math.Sqrt((9.0 + 16.0) / 2), rms, 9);
            TargetMatchService.CalculateRMSError(response, new Curve(new[] { 500 }, new[] { 1.0 }), out rms);
            // With no frequency shared between the curves, the result is −1.
            Assert.Equal(-1, rms);

            new TargetMatchService().CalculatePointOnLine(50, 70, 90, 30, 40, 50, 100, out double y);
            // The points (50,30), (70,40) and (90,50) lie on a line of slope 0.5, so at 100 the
            // value is 50 + 0.5·10 = 55.
            Assert.Equal(55, y, 9);
        }

        [Fact]
        public void TargetMatchLineTakesTheLoudGainByDefault()
        {
            // Soft 30, average 25 and loud 10 dB at 50, 70 and 90 dB: least squares, slope -0.5.
            new TargetMatchService().CalculateTwoPointsUsingBestSlopeAndRecommendedGains(new[] { 30.0 }, new[] { 25.0 }, new[] { 10.0 },
                new[] { 50.0 }, new[] { 90.0 }, 50, 70, 90, out double[] low, out double[] high);
            // Around the mean level 70 and mean gain 21.67, the slope is (−20·8.33 +
            // 20·(−11.67))/800 = −0.5. The values at 50 and 90 therefore differ by 0.5·40 = 20.
            Assert.Equal(20, low[0] - high[0], 9);
        }
    }
}
