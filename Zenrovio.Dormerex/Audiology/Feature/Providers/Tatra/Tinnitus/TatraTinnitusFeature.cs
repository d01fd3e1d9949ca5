using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// The tinnitus stimulus of a Tatra instrument, per memory: on/off and fluctuation speed
	/// through the memory's TinnitusEnabled and TinnitusModulationRate adjustments. A memory
	/// index the instrument lacks, or a memory without the adjustment, gives null.
	/// </summary>
	public class TatraTinnitusFeature : ITinnitusFeature
	{
		private readonly TatraInstrument _instrument;

		public TatraTinnitusFeature(TatraInstrument instrument)
		{
			_instrument = instrument;
		}

		public ITinnitusMemoryController GetMemoryController(int memoryIndex)
		{
			var adjustment = GetMemoryAdjustment(memoryIndex, TinnitusEnabledAdjustment.AdjustmentName);
			return adjustment == null ? null : new TatraTinnitusMemoryController(adjustment);
		}

		public ITinnitusFluctuationController GetFluctuationController(int memoryIndex)
		{
			var adjustment = GetMemoryAdjustment(memoryIndex, TinnitusModulationRateAdjustment.AdjustmentName);
			return adjustment == null ? null : new TatraTinnitusFluctuationController(adjustment);
		}

		private IPositionAdjustment GetMemoryAdjustment(int memoryIndex, string name)
		{
			IMemory memory = _instrument.GetMemory(memoryIndex);
			return memory == null ? null : memory.Adjustments[name] as IPositionAdjustment;
		}
	}
}
