using System.Linq;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Xunit;

namespace Tests
{
    // The steps the HIA instruments give their adjustments (HIATaperLookup): the gain, noise,
    // tinnitus and beep tone tapers, and the labels shown for them.
    public class HiaTaperLookupTests
    {
        [Fact]
        public void TinnitusAndBeepToneLevelsStepBy5dBDownTo60()
        {
            var lookup = new HIATaperLookup();

            // Dynamic, standard and custom receivers start at 135, 110 and 100 dB; each steps down
            // by 5 dB to 60 dB, the same for every indicator of the family.
            foreach (var (suffix, top, steps) in new[] { ("Dynamic", 135.0, 16), ("Standard", 110.0, 11), ("Custom", 100.0, 9) })
            {
                Taper tinnitus = lookup.GetAdjustmentTaper("TinnitusStepIndicatorTonesLevel" + suffix);
                Assert.Equal(steps, tinnitus.Count);
                Assert.Equal(top, tinnitus[0]);
                Assert.Equal(60, tinnitus.Last());
                Assert.All(tinnitus.Zip(tinnitus.Skip(1), (a, b) => a - b), d => Assert.Equal(5, d));
                Assert.Equal(tinnitus, lookup.GetAdjustmentTaper("VolumeControlBeepTonesLevel" + suffix));
            }

            // A tone frequency taper has a single step; the memory change tone offers five
            // frequencies from high to low.
            Assert.Single(lookup.GetAdjustmentTaper("TinnitusHomeIndicatorTonesFrequency"));
            Assert.Equal(new double[] { 3000, 2000, 1500, 1000, 500 }, lookup.GetAdjustmentTaper("MemoryChangeBeepTonesFrequency"));
        }

        [Fact]
        public void GainTapersAreSharedAndNoiseTapersFollowTheProduct()
        {
            var lookup = new HIATaperLookup();

            // Soft, average and loud gain share one 2 dB taper per range; the band taper is kept
            // apart and starts just below 0.
            Taper soft60 = lookup.GetAdjustmentTaper("GSoft60");
            Assert.Same(soft60, lookup.GetAdjustmentTaper("GLoud60"));
            Assert.Equal(31, soft60.Count);
            Assert.Equal(-60, soft60.Last());
            Assert.Equal(41, lookup.GetAdjustmentTaper("GAverage80").Count);
            Taper band60 = lookup.GetAdjustmentTaper("Band60");
            Assert.NotSame(soft60, band60);
            Assert.True(band60[0] < 0 && band60[0] > -0.001);

            // Noise management reduces gain in 0/5/10/20 dB steps; quiet gain reduction and
            // expansion take a deeper taper on RIC and OTE styles.
            Assert.Equal(new double[] { 0, -5, -10, -20 }, lookup.GetAdjustmentTaper("NoiseManagement"));
            Assert.Equal(new double[] { 1, 0.7, 0.4 }, lookup.GetAdjustmentTaper("QuietGainReduction"));
            Assert.Equal(new double[] { 1, 0.4, 0.3 }, lookup.GetAdjustmentTaper("QuietGainReductionRIC"));
            Assert.Equal(new double[] { 0, 7, 14, 21, 30, 60, 90, 120, 180, 335, 365 }, lookup.GetAdjustmentTaper("ReminderDateInterval"));

            // An adjustment the product has no taper for is an error, not a null taper.
            Assert.Throws<AudiologyException>(() => lookup.GetAdjustmentTaper("NoSuchAdjustment"));
        }

        [Fact]
        public void LabelOverridesFillTheLastStepsAndOtherNamesShowTheirValues()
        {
            var lookup = new HIATaperLookup();
            var fiveSteps = new Taper(new double[] { 10, 20, 30, 40, 50 });

            // Overrides take the last steps of the taper; the leading steps stay without label.
            string[] voices = lookup.FillPerformanceStringList("VoiceLanguage", new[] { "English", "German" }, fiveSteps);
            Assert.Equal(new string[] { null, null, null, "English", "German" }, voices);

            // A name with no label rules shows each step's value and ignores the overrides.
            string[] plain = lookup.FillPerformanceStringList("DynamicVolumeControl", new[] { "x" }, new Taper(new double[] { 0, 2, 4 }));
            Assert.Equal(new[] { 0.ToString(), 2.ToString(), 4.ToString() }, plain);
        }
    }
}
