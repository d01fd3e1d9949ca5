/*
 * Read-only contract, extending IExternalFeatureProvider, that exposes the canvas size, a current
 * memory index and a flag for a simulated instrument.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders
{
	 public interface ISoundPointCurrentFittingVariableProvider : IExternalFeatureProvider
	{
		double CanvasWidth { get; }

		double CanvasHeight { get; }

		int CurrentMemoryIndex { get; }

		bool IsInstrumentSimulated {get;}
	}
}
