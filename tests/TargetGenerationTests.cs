/*
 * Builds hearing targets for test audiograms through TargetManager and checks them against the
 * formulas' rules, then reads best fit rules from a temporary XML file. Points, Flat and GetTarget
 * form one chain: points become a curve, a curve becomes both ears' air thresholds (and bone
 * thresholds when given), and a manager set up for the left ear returns that ear's target. Targets
 * are checked as soft, average and loud gain curves indexed by frequency in Hz. The best fit test
 * writes its own file and deletes it before checking that a missing file throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Tests
{
    // Targets for an audiogram through the target manager and its fitting rules (the app's
    // product, a Tesla-firmware Lion, goes through the Tatra generator); the best fit rules a
    // fitting starts from.
    public class TargetGenerationTests
    {
        /// <summary>
        /// Each (frequency in Hz, level in dB) pair becomes one point of the curve.
        /// </summary>
        private static AudiogramCurve Points(params (int Frequency, double Level)[] points)
        {
            var curve = new AudiogramCurve();
            foreach (var point in points)
            {
                curve.Add(point.Frequency, new AudiogramPoint(point.Level));
            }
            return curve;
        }

        /// <summary>
        /// Six octave frequencies from 250 Hz to 8 kHz, all at the same level; for example,
        /// Flat(100) puts 100 dB at each of them.
        /// </summary>
        private static AudiogramCurve Flat(double level)
        {
            return Points((250, level), (500, level), (1000, level), (2000, level), (4000, level), (8000, level));
        }

        /// <summary>
        /// Both ears get the same air curve, but the formula and the target are for the left ear
        /// only. The gain mode, real ear coupler, RIC312 style, LionFlagship family and 8 kHz
        /// frequency set are fixed, and only the channel count varies.
        /// </summary>
        private static Target GetTarget(FittingFormula formula, AudiogramCurve air, AudiogramCurve bone = null, int channels = 8)
        {
            var audiogram = new Audiogram();
            audiogram.SetATLCurve(Side.Left, air);
            audiogram.SetATLCurve(Side.Right, air);
            // With no bone curve, no bone thresholds are set.
            if (bone != null)
            {
                audiogram.SetBoneThresholdCurve(Side.Left, bone);
                audiogram.SetBoneThresholdCurve(Side.Right, bone);
            }
            var manager = new TargetManager();
            manager.SetFittingFormula(Side.Left, formula);
            manager.Audiogram = audiogram;
            manager.Mode = TargetMode.Gain;
            manager.Coupler = Coupler.RealEar;
            return manager.GetTarget(Side.Left, false, channels, Style.RIC312, FitDepth.Aperture, ProductFamily.LionFlagship, null,
                Transducer_Type.Insert_Earphone, new EightkHzBandwidthFrequencySetProvider());
        }

        [Fact]
        public void TheFourPrescriptionsGiveTargetsForAnAudiogram()
        {
            // The DemoModeTests shipped-data setup runs before any target in this test is built.
            DemoModeTests.ShippedData();
            var sloping = Points((250, 30), (500, 40), (1000, 50), (2000, 60), (4000, 70), (8000, 75));
            foreach (FittingFormula formula in new[] { FittingFormula.NAL_NL1, FittingFormula.NAL_NL2, FittingFormula.DSLv5, FittingFormula.DSLIO })
            {
                Target target = GetTarget(formula, sloping);
                // For each formula, soft sounds get more gain than loud ones at 500 Hz to 4 kHz.
                Assert.All(new[] { 500, 1000, 2000, 4000 }, frequency => Assert.True(target.SoftTargetCurve[frequency] > target.LoudTargetCurve[frequency]));
            }

            // The SDK's own NAL-NL1 engine: gain grows with the loss.
            Assert.True(GetTarget(FittingFormula.NAL_NL1, Flat(65)).AverageTargetCurve[1000] > GetTarget(FittingFormula.NAL_NL1, Flat(35)).AverageTargetCurve[1000]);

            // Only one ear at a time gets a target.
            var manager = new TargetManager { Audiogram = new Audiogram() };
            // An audiogram alone is not enough: asking for both sides at once throws
            // AudiologyException.
            Assert.Throws<AudiologyException>(() => manager.GetTarget(new TargetCreationParameters { Side = Side.Both }));
        }

        [Fact]
        public void NalTargetsOfAnAidWithMoreChannelsThanTheEnginesSplitAreThoseOfEighteen()
        {
            // The demo product has 24 channels; the NAL engines split the 19 third octaves into 18
            // channels at most.
            var sloping = Points((250, 30), (500, 40), (1000, 50), (2000, 60), (4000, 70), (8000, 75));
            Target eighteen = GetTarget(FittingFormula.NAL_NL1, sloping, channels: 18);
            Target twentyFour = GetTarget(FittingFormula.NAL_NL1, sloping, channels: 24);
            // 24 channels give the same average curve as 18.
            Assert.Equal(eighteen.AverageTargetCurve.Values, twentyFour.AverageTargetCurve.Values);
            // This guards against two equal but empty or flat curves passing the check above.
            Assert.True(twentyFour.AverageTargetCurve[2000] > twentyFour.AverageTargetCurve[500]);
        }

        [Fact]
        public void NalRTargetFollowsTheNalRFormulaAtEveryLevel()
        {
            // X = 0.05 (H500 + H1k + H2k) = 7.5; gain = X + 0.31 H + the frequency's constant.
            var sloping = Points((250, 30), (500, 40), (1000, 50), (2000, 60), (4000, 70), (8000, 75));
            Target target = GetTarget(FittingFormula.NAL2, sloping);
            // H500 + H1k + H2k = 40 + 50 + 60 = 150, so X = 7.5. At 500 Hz the gain is 7.5 + 12.4
            // - 8 = 11.9; at 1 kHz it is 7.5 + 15.5 + 1 = 24.0; at 2 kHz it is 7.5 + 18.6 - 1 =
            // 25.1.
            Assert.Equal(7.5 + 0.31 * 40 - 8, target.AverageTargetCurve[500], 6);
            Assert.Equal(7.5 + 0.31 * 50 + 1, target.AverageTargetCurve[1000], 6);
            Assert.Equal(7.5 + 0.31 * 60 - 1, target.AverageTargetCurve[2000], 6);
            // NAL-R is linear: the gain does not change with input level.
            Assert.Equal(target.SoftTargetCurve[1000], target.LoudTargetCurve[1000], 6);

            // A 2 kHz threshold of 100 dB adds the profound correction (row 100 dB: +6 at 250 Hz,
            // -3 at 2 kHz) and the steeper slope above a 180 dB sum.
            Target profound = GetTarget(FittingFormula.NAL2, Flat(100));
            // The three-frequency sum is 300, which is 120 above 180, so x = 9 + 13.92 = 22.92.
            double x = 9 + 0.116 * (300 - 180);
            // 22.92 + 31 - 17 (the 250 Hz constant) + 6 (the profound correction) = 42.92.
            Assert.Equal(x + 31 - 17 + 6, profound.AverageTargetCurve[250], 6);
            // 22.92 + 31 - 1 (the 2 kHz constant) - 3 (the profound correction) = 49.92.
            Assert.Equal(x + 31 - 1 - 3, profound.AverageTargetCurve[2000], 6);
        }

        [Fact]
        public void DslTargetsCompressAndFollowTheThresholdsTheyAreFittedTo()
        {
            // The DSL v5 fitting of the target manager fits the partner's bone conduction device
            // to the bone conduction thresholds.
            AudiogramCurve air = Flat(60);
            Target sensorineural = GetTarget(FittingFormula.DSLv5, air, Flat(60));
            // Same air thresholds as the first target, but bone at 20 dB gives a 40 dB air-bone
            // gap.
            Target conductive = GetTarget(FittingFormula.DSLv5, air, Flat(20));
            Assert.True(sensorineural.SoftTargetCurve[2000] > sensorineural.AverageTargetCurve[2000]);
            Assert.True(sensorineural.AverageTargetCurve[2000] > sensorineural.LoudTargetCurve[2000]);
            // Bone thresholds equal to the air ones get more than 10 dB more gain at 1 kHz than 20
            // dB bone thresholds.
            Assert.True(sensorineural.AverageTargetCurve[1000] > conductive.AverageTargetCurve[1000] + 10);
        }

        [Fact]
        public void CompetitiveFitTargetsAreScaledAndKeptInLevelOrder()
        {
            var sloping = Points((250, 30), (500, 40), (1000, 50), (2000, 60), (4000, 70), (8000, 75));
            // The competitive formula through the target manager; levels may tie but never
            // reverse.
            Target target = GetTarget(FittingFormula.Phonak, sloping);
            foreach (int frequency in new[] { 250, 500, 1000, 2000, 4000, 6000 })
            {
                Assert.True(target.SoftTargetCurve[frequency] >= target.AverageTargetCurve[frequency]);
                Assert.True(target.AverageTargetCurve[frequency] >= target.LoudTargetCurve[frequency]);
            }

            // The speech targets are 0.6 of the competitor's own gains, at levels from its 40, 60
            // and 80 dB sinusoid targets.
            var generator = new PhonakTargetGenerator(sloping);
            // The sinusoid targets are keyed by input level.
            SortedList<int, SortedList<int, double>> sinusoid = generator.GetREIGSinusoidTargets();
            Assert.Equal(new[] { 40, 60, 80 }, sinusoid.Keys.ToArray());
            SortedList<int, SortedList<int, double>> speech = generator.GetReigSpeechTargetCurves(new[] { 50, 65, 80 }, new[] { 1000, 2000 });
            // At 2 kHz the 65 dB speech target is below the 60 dB sinusoid target.
            Assert.True(speech[65][2000] < sinusoid[60][2000]);
        }

        [Fact]
        public void CompetitiveFitSpeechTargetsCanBeAskedForOneLevel()
        {
            var sloping = Points((250, 30), (500, 40), (1000, 50), (2000, 60), (4000, 70), (8000, 75));
            SortedList<int, SortedList<int, double>> speech = new PhonakTargetGenerator(sloping).GetReigSpeechTargetCurves(new[] { 65 }, new[] { 1000, 2000 });
            // Only the level asked for comes back.
            Assert.Equal(new[] { 65 }, speech.Keys.ToArray());
        }

        [Fact]
        public void BestFitRulesOfAFamilyAreReadSectionBySectionWithTheirDefaults()
        {
            // The best fit rules come from the configuration folder: Defaults, TargetMatching and
            // Rules sections of the family, each holding memory nodes (no attribute: every
            // memory) whose children are the rules.
            string path = Path.Combine(Path.GetTempPath(), "BestFitRules-" + Guid.NewGuid().ToString("N") + ".xml");
            // An empty ConfigPath falls back to the root of the temp file's path. The file name is
            // made relative to the config folder so the reader finds the temp file from there.
            string configPath = string.IsNullOrEmpty(SDKAppSettings.ConfigPath) ? Path.GetPathRoot(path) : SDKAppSettings.ConfigPath;
            string fileName = Path.GetRelativePath(configPath, path);
            // Family 900 lists Rules before Defaults and has an XML comment inside All; family
            // 901's Memory has no index attribute.
            File.WriteAllText(path,
                "<BestFitRules><ProductFamily ProductFamilyID='900'>" +
                "<Rules><Memory index='2'><SetTargetLevel adjustment='Beep' levelOffsetFromThreshold='15' minimumLevel='40' /></Memory></Rules>" +
                "<Defaults><All><!-- every memory --><SetAdjustment adjustment='Noise' position='3' channelIndex='1' /></All></Defaults>" +
                "</ProductFamily><ProductFamily ProductFamilyID='901'><Rules><Memory><SetAdjustment adjustment='Other' position='1' /></Memory></Rules></ProductFamily></BestFitRules>");
            try
            {
                // The XML comment is not read as a rule, so family 900 yields two.
                Rules rules = BestFitSettings.GetBestFitRules(fileName, 900);
                Assert.Equal(2, rules.Count);
                // Defaults come first even though they follow Rules in the file. A rule under All
                // gets memory index int.MinValue.
                Assert.Equal(("Defaults", "SetAdjustment", int.MinValue, 3, 1), (rules[0].RuleType, rules[0].RuleName, rules[0].MemoryIndex, rules[0].AdjustmentPosition, rules[0].ChannelIndex));
                // The absent maximumLevel reads as int.MaxValue.
                Assert.Equal(("Rules", 2, "Beep", 15, 40, int.MaxValue), (rules[1].RuleType, rules[1].MemoryIndex, rules[1].AdjustmentName, rules[1].LevelOffsetFromThreshold, rules[1].MinimumLevel, rules[1].MaximumLevel));
                // A SetTargetLevel rule has no position, which reads as int.MinValue.
                Assert.Equal(int.MinValue, rules[1].AdjustmentPosition);
                Assert.Equal("Other", BestFitSettings.GetBestFitRules(fileName, 901)[0].AdjustmentName);
                // An unknown family gives an empty list, not an exception.
                Assert.Equal(0, BestFitSettings.GetBestFitRules(fileName, 902).Count);
            }
            finally
            {
                // The file is deleted whether or not the assertions pass.
                File.Delete(path);
            }
            // Once the file is gone the same call throws, so this call is not answered from the
            // earlier reads.
            Assert.Throws<FileNotFoundException>(() => BestFitSettings.GetBestFitRules(fileName, 900));
        }
    }
}
