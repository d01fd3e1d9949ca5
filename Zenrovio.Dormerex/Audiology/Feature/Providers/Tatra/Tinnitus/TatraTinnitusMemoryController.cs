using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// Turns one memory's tinnitus stimulus on and off through its TinnitusEnabled adjustment.
	/// </summary>
	public class TatraTinnitusMemoryController : ITinnitusMemoryController
	{
		private readonly IPositionAdjustment _enabledAdjustment;

		public TatraTinnitusMemoryController(IPositionAdjustment enabledAdjustment)
		{
			_enabledAdjustment = enabledAdjustment;
		}

		public bool StimulusEnabled
		{
			get { return _enabledAdjustment.Position == 1; }
			set { _enabledAdjustment.Position = value ? 1 : 0; }
		}
	}
}
