using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Feature.Common;
using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// One memory's tinnitus fluctuation speeds: one option per position of its
	/// TinnitusModulationRate adjustment; selecting an option moves the adjustment there.
	/// </summary>
	public class TatraTinnitusFluctuationController : ITinnitusFluctuationController
	{
		private readonly IPositionAdjustment _modulationRateAdjustment;

		public TatraTinnitusFluctuationController(IPositionAdjustment modulationRateAdjustment)
		{
			_modulationRateAdjustment = modulationRateAdjustment;
		}

		public IEnumerable<AudiologyAdjustmentOption> FluctuationOptions
		{
			get { return _modulationRateAdjustment.Positions.Select(position => new AudiologyAdjustmentOption(position)); }
		}

		public AudiologyAdjustmentOption SelectedFluctuationOption
		{
			get { return new AudiologyAdjustmentOption(_modulationRateAdjustment.Position); }
			set { _modulationRateAdjustment.Position = value.Position; }
		}
	}
}
