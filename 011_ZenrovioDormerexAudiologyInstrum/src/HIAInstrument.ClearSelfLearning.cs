using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	public abstract partial class HIAInstrument
	{
		/// <summary>
		/// Forgets what the instrument has self-learned: each memory's self-learned volume level
		/// and applied flag go back to 0 in the parameters and in the memory's self-learning state.
		/// Only the instrument's data changes; the caller writes it to the aid.
		/// </summary>
		public void ClearSelfLearning()
		{
			if (!Definition.SupportsAudiologyFeature(AudiologyFeature.VCSelfLearning))
				return;

			foreach (IMemory memory in GetAllMemories())
			{
				if (memory.SelfLearning == null)
					continue;

				var memType = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
				SetParamValue(memType, ParamIdentifier.SelfLearnedVCLevel, 0);
				SetParamValue(memType, ParamIdentifier.SelfLearningApplied, 0);
				SyncSelfLearningWithInstrument(memory.MemoryIndex);
			}
		}
	}
}
