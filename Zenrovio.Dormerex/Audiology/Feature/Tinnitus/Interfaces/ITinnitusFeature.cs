namespace Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces
{
	/// <summary>
	/// The instrument's tinnitus stimulus, controlled per memory.
	/// </summary>
	public interface ITinnitusFeature : IFeature
	{
		ITinnitusMemoryController GetMemoryController(int memoryIndex);

		ITinnitusFluctuationController GetFluctuationController(int memoryIndex);
	}
}
