/*
 * Supplies step-size tapers for the Tesla tinnitus control: two steps {2, 4}, or only {2} when the
 * instrument supports the circuit feature or the digital-rotary name is asked for. The performance
 * strings are two-dB and four-dB labels, chosen from the taper's length alone.
 */
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.TaperLookup;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.TinnitusUserControl.TaperLookup
{
    public class TeslaTinnitusLevelControlStepSizeAdjustmentTaperLookup<I> : TinnitusLevelControlStepSizeAdjustmentTaperLookup<I>
        where I : IAudiologyInstrument
    {
        private readonly IAudiologyInstrument _audiologyInstrument;

        public TeslaTinnitusLevelControlStepSizeAdjustmentTaperLookup(I instrument) : base(instrument)
        {
            _audiologyInstrument = instrument;
        }

        public override Taper GetAdjustmentTaper(TinnitusLevelControlStepSize adjustment)
        {
            if (!_audiologyInstrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.TakeCtlPlcBlkStpSizTaperFromCapp))
                return new Taper(new double[] { 2, 4 });
            return new Taper(new double[] { 2 });
        }

        public override string[] FillPerformanceStringList(TinnitusLevelControlStepSize adjustment, Taper taper)
        {
            // Only the entry count is checked, so a one-entry taper always shows the two-dB label,
            // whatever value it holds.
            if(taper.Count==1)
                return new[] { AudiologyTranslator.GetString(AudiologyStringKeys.TwoDecibels) };

            return new[] { AudiologyTranslator.GetString(AudiologyStringKeys.TwoDecibels), AudiologyTranslator.GetString(AudiologyStringKeys.FourDecibels) };
        }

        public override Taper GetNamedAdjustmentTaper(TinnitusLevelControlStepSize adjustment, string name)
        {
            // Exact, case-sensitive string match; every other name, including null, gets {2, 4}.
            if (name == "TinnitusLevelControlStepSize_DigitalRotary")
                return new Taper(new double[] { 2 });
            return new Taper(new double[] { 2, 4 });
        }
    }
}
