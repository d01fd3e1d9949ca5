/*
 * Adapts an engineering instrument's model data into tinnitus model input and builds a tinnitus
 * model from it. The adapter reads the color output and hybrid output value sets, plus the
 * hear-clear level adjustments when the model data has them. It wraps the three arrays in Tesla
 * input data and passes that to a Tesla model that it creates itself. The model overrides two band
 * calculations of the base tinnitus model.
 */
using System;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Linq;

namespace Audiology.Feature.Providers.Tesla.Tinnitus.Model
{
    public class TeslaTinnitusModel : Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.TinnitusModel
    {
        public TeslaTinnitusModel(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.ITinnitusModelInputData tinnitusModelData, Zenrovio.Dormerex.Audiology.IFrequencySetProvider frequencySetProvider) : base(tinnitusModelData, frequencySetProvider)
        {
        }

        protected override double CalculateWidthOfTinnitusBand(TinnitusBandDefinition band)
        {
            // Takes the band's width directly, with no further calculation.
            return band.Width;
        }

        protected override double AccountForDoubleWideZerothBand(TinnitusBandDefinition band)
        {
            // Returns zero for every band passed in.
            return 0;
        }
    }

	public class TeslaTinnitusModelEngineeringInstrumentAdapter: Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.TinnitusModelEngineeringInstrumentAdapter
	{
        public TeslaTinnitusModelEngineeringInstrumentAdapter(Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100.TeslaInstrument instrument, IFrequencySetProvider frequencySetProvider) : base(instrument, frequencySetProvider)
        {
        }

        protected override Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.ITinnitusModelInputData GetTinnitusModelInputData(EngineeringInstrument ei)
        {
            double[] colorOutputResponses = ei.Model.ModelData.GetValueSet(Zenrovio.Dormerex.Engineering.ModelDataComponent.ColorOutput).Values.ToArray();
            double[] hybridOutputResponses = ei.Model.ModelData.GetValueSet(Zenrovio.Dormerex.Engineering.ModelDataComponent.HybridOutput).Values.ToArray();
            double[] hearClearOffsets;

            // Engineering Code may not contain this Component
            if (ei.Model.ModelData.Contains(Zenrovio.Dormerex.Engineering.ModelDataComponent.HearClearLevelAdjust))
            {
                hearClearOffsets = ei.Model.ModelData.GetValueSet(Zenrovio.Dormerex.Engineering.ModelDataComponent.HearClearLevelAdjust).Values.ToArray();
            }
            else
            {
                // Without that component, the offsets are zeros, one per color output value. For
                // example, 3 values give {0, 0, 0}, so adding them at each index leaves the
                // combined response unchanged.
                hearClearOffsets = Enumerable.Repeat(0, colorOutputResponses.Length).Select(x => (double)x).ToArray();
            }

            return new Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.Tinnitus.Model.TeslaTinnitusModelInputData(colorOutputResponses, hybridOutputResponses, hearClearOffsets);

        }

		protected override Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.TinnitusModel CreateTinnitusModel(Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model.ITinnitusModelInputData tinnitusModelData, IFrequencySetProvider frequencySetProvider)
		{
			// Returning a Tesla model means the two band overrides above apply to every model this
			// adapter builds.
			return new TeslaTinnitusModel(tinnitusModelData, frequencySetProvider);
		}
    }
	
}
