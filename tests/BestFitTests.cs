using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Lion;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Fake = Tests.EngineeringInstrumentTests;

namespace Tests
{
    // The best fit's rule for which memories it may fit; the best fit of demo mode's aid.
    public class BestFitTests
    {
        private static IMemory Memory(int index, bool enabled, bool indicatorPlayback = false)
        {
            return Fake.Fake<IMemory>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["get_MemoryIndex"] = a => index,
                ["get_Enabled"] = a => enabled,
                ["get_NeedsToBeConfiguredForIndicatorPlayback"] = a => indicatorPlayback,
            });
        }

        [Fact]
        public void ValidBestFitMemoryIsAnEnabledUnlinkedVisibleOrANonVisibleMemory()
        {
            var visible = new Memories();
            var hidden = new Memories();
            IMemory normal = Memory(0, true), linked = Memory(1, true), off = Memory(2, false), playback = Memory(3, false, true), tcoil = Memory(4, true);
            visible.AddRange(new[] { normal, linked, off, playback });
            hidden.Add(tcoil);
            // A chain of two: memory 0 and memory 1 linked
            ((List<IMemory>)visible.LinkedMemories).AddRange(new[] { normal, linked });
            var all = new[] { normal, linked, off, playback, tcoil, Memory(5, true) };
            IAudiologyInstrument instrument = Fake.Fake<IAudiologyInstrument>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["GetMemory"] = a => (int)a[0] < all.Length ? all[(int)a[0]] : null,
                ["get_Memories"] = a => visible,
                ["get_NonVisibleMemories"] = a => hidden,
            });

            Assert.False(BestFitService.IsValidBestFitMemory(null, 0));
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 9));
            // Linked memories are fitted only when the caller allows linked memories
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 1));
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 1, true));
            ((List<IMemory>)visible.LinkedMemories).Remove(normal);
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 1));
            // A disabled memory is not fitted, unless it is set up for indicator playback
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 2, true));
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 3));
            // A memory outside the visible ones counts only when the instrument keeps it as non-visible
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 4));
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 5));
        }

        [Fact]
        public void TheDemoAidIsBestFitToItsTargetWithMoreGainForMoreLoss()
        {
            // The family's best fit service comes from BestFit.config; a family it does not list
            // has none.
            DemoModeTests.ShippedData();
            Assert.IsType<LionFlagshipBestFitService>(BestFitServiceFactory.Create(900));
            Assert.Contains("was not found", Assert.Throws<AudiologyException>(() => BestFitServiceFactory.Create(1)).Message);

            Dictionary<int, Curve> mild = FitNearItsTarget(20, 20, 25, 30, 30, 30), moderate = FitNearItsTarget(30, 40, 50, 60, 70, 75);
            foreach (int frequency in new[] { 500, 1000, 2000, 4000 })
            {
                Assert.True(moderate[65][frequency] > mild[65][frequency]);
            }
        }

        // Memory 1 best fit to the NAL-NL2 target of a loss at 250-8000 Hz. In the terms the best fit matches
        // them in (the 2cc coupler's output for soft, average and loud speech), the fit comes
        // within 5 dB of the target wherever the band is not at an end of its range. Returns the
        // fitted output by input level.
        private static Dictionary<int, Curve> FitNearItsTarget(params double[] loss)
        {
            DemoModeTests.ShippedData();
            IAudiologyInstrument ai = DemoModeTests.DemoInstrument();
            ai.Side = Side.Left;
            var thresholds = new AudiogramCurve();
            int[] frequencies = { 250, 500, 1000, 2000, 4000, 8000 };
            for (int point = 0; point < frequencies.Length; point++)
            {
                thresholds.Add(frequencies[point], new AudiogramPoint(loss[point]));
            }
            var audiogram = new Audiogram();
            audiogram.SetATLCurve(Side.Left, thresholds);
            var manager = new TargetManager(false) { Audiogram = audiogram, BinauralCorrection = 0, BirthDate = DateTime.Now.AddYears(-70) };
            manager.SetFittingFormula(Side.Left, FittingFormula.NAL_NL2);
            AudiologyInstrumentConfig config = ai.Definition.AudiologyInstrumentConfig;
            Target target = manager.GetTarget(Side.Left, false, ai.Memories[0].Channels.Count, config.Style, config.FitDepth, config.ProductFamily,
                null, Transducer_Type.TT_NA, ai.Model.FrequencySetProvider, ai.Model.AcousticOptionWithVent, MemoryEnvironment.Default, "");

            new BestFitService().BestFitMemory(ai, target, 0, new BestFitPreferences { TargetFit = true, PediatricGroup = PediatricGroup.Adult });
            int[] levels = { 50, 65, 80 };
            target.Mode = TargetMode.ResponseTarget;
            target.Coupler = Coupler.Audioscan2CC;
            target.InputStimulus = InputStimulus.Speech;
            target.SetInputLevels(levels);
            target.Refresh();
            Dictionary<int, Curve> output = new ModelCalculation(ai.Model, AudiologyModelCalculationType.COUPLER_RESPONSE, ModelConsumerType.GENERAL, 0, levels)
                { Coupler = Coupler.Audioscan2CC, InputStimulus = InputStimulus.Speech }.Calculate().ToDictionary(result => result.Key, result => result.Value.GetResult());
            Curve[] targets = { target.SoftTargetCurve, target.AverageTargetCurve, target.LoudTargetCurve };
            foreach (int frequency in new[] { 500, 1000, 2000, 4000 })
            {
                IAdjustment band = ai.Memories[0].Bands.First(b => b.LowFrequency <= frequency && frequency < b.HighFrequency).Adjustment;
                if (band.Position == 0 || band.Position == band.MaxPosition)
                {
                    continue;
                }
                for (int index = 0; index < levels.Length; index++)
                {
                    Assert.InRange(output[levels[index]][frequency] - targets[index][frequency], -5, 5);
                }
            }
            return output;
        }
    }
}
