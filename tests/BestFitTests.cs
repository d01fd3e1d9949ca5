using System;
using System.Collections.Generic;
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

            Curve mild = FittedGain(30), severe = FittedGain(70);
            foreach (int frequency in new[] { 500, 1000, 2000 })
            {
                Assert.True(severe[frequency] > mild[frequency]);
            }
        }

        // The model's gain for average input after memory 1 is best fit to the NAL-NL2 target of a
        // flat loss.
        private static Curve FittedGain(double loss)
        {
            DemoModeTests.ShippedData();
            IAudiologyInstrument ai = DemoModeTests.DemoInstrument();
            ai.Side = Side.Left;
            var thresholds = new AudiogramCurve();
            foreach (int frequency in new[] { 250, 500, 1000, 2000, 4000, 8000 })
            {
                thresholds.Add(frequency, new AudiogramPoint(loss));
            }
            var audiogram = new Audiogram();
            audiogram.SetATLCurve(Side.Left, thresholds);
            var manager = new TargetManager(false) { Audiogram = audiogram, BinauralCorrection = 0, BirthDate = DateTime.Now.AddYears(-70) };
            manager.SetFittingFormula(Side.Left, FittingFormula.NAL_NL2);
            AudiologyInstrumentConfig config = ai.Definition.AudiologyInstrumentConfig;
            Target target = manager.GetTarget(Side.Left, false, ai.Memories[0].Channels.Count, config.Style, config.FitDepth, config.ProductFamily,
                null, Transducer_Type.TT_NA, ai.Model.FrequencySetProvider, ai.Model.AcousticOptionWithVent, MemoryEnvironment.Default, "");

            new BestFitService().BestFitMemory(ai, target, 0, new BestFitPreferences { TargetFit = true, PediatricGroup = PediatricGroup.Adult });
            return new ModelCalculation(ai.Model, AudiologyModelCalculationType.GAIN, ModelConsumerType.GENERAL, 0, ai.Model.AverageInputLevel)
                .CalculateSingleResult().GetResult();
        }
    }
}
