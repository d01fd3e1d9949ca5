namespace Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces
{
	/// <summary>
	/// Whether one memory plays the tinnitus stimulus.
	/// </summary>
	public interface ITinnitusMemoryController
	{
		bool StimulusEnabled { get; set; }
	}
}
