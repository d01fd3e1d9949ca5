using System;
using System.Collections.Generic;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Tests
{
    // The instrument model's rules: the matrix a wearer's thresholds rank for (the RIC matrix
    // recommendation).
    public class InstrumentModelTests
    {
        private static AudiogramCurve Points(params (int Frequency, double Level, AudiogramPointType Type)[] points)
        {
            var curve = new AudiogramCurve();
            foreach (var point in points)
            {
                curve.Add(point.Frequency, new AudiogramPoint(point.Level, point.Type));
            }
            return curve;
        }

        [Fact]
        public void MatrixRankPicksTheMatrixWhoseGainMeetsTheStylesTargetGain()
        {
            string[] matrices = { "110/30", "115/40", "120/50" };
            int index;
            bool appropriate;

            // No usable threshold: an average of 50, times the BTE factor 0.726 is 36.3, met by 40.
            MatrixRank.Rank(null, matrices, Style.BTE, out index, out appropriate);
            Assert.Equal(1, index);
            Assert.True(appropriate);

            // Air 40 and an uncomfortable level (counted as 130) average 85; 0.739 * 85 = 62.8 for
            // the full cosmetics BTE: no gain meets it, the highest below falls short by more than 10.
            var thresholds = Points((500, 40, AudiogramPointType.Air), (1000, 0, AudiogramPointType.UncomfortableLevel),
                (1250, 90, AudiogramPointType.Air));
            MatrixRank.Rank(thresholds, matrices, Style.FullCosmeticsBTE, out index, out appropriate);
            Assert.Equal(2, index);
            Assert.False(appropriate);

            // A BTE average of 87 or more takes 0.8 instead of 0.726: 90 asks 72 (met by 75, not 70).
            MatrixRank.Rank(Points((1000, 90, AudiogramPointType.Air)), new[] { "125/70", "130/75" }, Style.BTE, out index, out appropriate);
            Assert.Equal(1, index);

            // 119/60 is never a candidate, so 30 is taken and is within 10 dB of 36.3.
            MatrixRank.Rank(null, new[] { "119/60", "110/30" }, Style.RIC13, out index, out appropriate);
            Assert.Equal(1, index);
            Assert.True(appropriate);
            // With 119/60 the only one offered, no matrix is a candidate: none is appropriate.
            MatrixRank.Rank(null, new[] { "119/60" }, Style.RIC13, out index, out appropriate);
            Assert.Equal(-1, index);
            Assert.False(appropriate);

            Assert.Throws<ArgumentOutOfRangeException>(() => MatrixRank.Rank(null, new string[0], Style.BTE, out index, out appropriate));
        }

        [Fact]
        public void ClearingTheMeasuredRecdLeavesListenersNoInterpolatedCurve()
        {
            DemoModeTests.ShippedData();
            Model model = DemoModeTests.DemoInstrument().Model;
            var measured = new Curve { { 500, 4 }, { 1000, 6 }, { 1500, 8 }, { 2000, 10 }, { 4000, 12 } };
            model.ModelAdapter = EngineeringInstrumentTests.Fake<IModelAdapter>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["add_ModelChanged"] = a => null,
                ["GetRECDMeasuredCurve"] = a => measured,
                ["ClearRECDAvailableFlag"] = a => null,
            });
            model.LoadRECDMeasuredCurveFromEngineering();
            Curve seen = model.MeasuredRECDInterpolatedCurve;
            Assert.NotNull(seen);
            model.RECDMeasuredCurveChanged += (sender, e) => seen = model.MeasuredRECDInterpolatedCurve;

            model.ClearRECDMeasuredCurve();

            Assert.Null(seen);
        }
    }
}
