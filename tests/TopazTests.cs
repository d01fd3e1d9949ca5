using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Xunit;

namespace Tests
{
    // The steps the Topaz tiers give their noise and quiet gain reduction (the tapers the Tatra
    // quiet gain reduction reads under "QuietGainReduction" + CUSTOM/RIC [+ _ProAkustik]).
    public class TopazTests
    {
        [Fact]
        public void TopazTiersStepGainReductionsByStyle()
        {
            // Topaz8: gain reductions are on/off; RIC styles reduce deeper than custom ones.
            var topaz8 = new Topaz8TaperLookup();
            Assert.Equal(new[] { 1.0, 0.77 }, topaz8.GetAdjustmentTaper("QuietGainReductionCUSTOM"));
            Assert.Equal(new[] { 1.0, 0.70 }, topaz8.GetAdjustmentTaper("QuietGainReductionRIC_ProAkustik"));

            // Topaz12: four steps (quartiles), the middle two equal.
            var topaz12 = new Topaz12TaperLookup();
            Assert.Equal(new[] { 1.0, 0.70, 0.70, 0.55 }, topaz12.GetAdjustmentTaper("QuietGainReductionRIC"));
            Assert.Equal(new[] { -1.0, -5.0, -10.0, -15.0 }, topaz12.GetAdjustmentTaper("NoiseOnlyGainReduction"));

            // Topaz16: a fifth, strongest step on the same curves.
            var topaz16 = new Topaz16TaperLookup();
            Assert.Equal(new[] { 1.0, 0.70, 0.70, 0.55, 0.55 }, topaz16.GetAdjustmentTaper("QuietGainReductionRIC"));
            Assert.Equal(new[] { -1.0, -5.0, -10.0, -15.0, -20.0 }, topaz16.GetAdjustmentTaper("NoiseOnlyGainReduction"));

            // Names a tier does not step itself come from the Tatra lookup.
            Assert.Equal(new TatraTaperLookup().GetAdjustmentTaper("NoiseManagement"), topaz12.GetAdjustmentTaper("NoiseManagement"));
        }
    }
}
