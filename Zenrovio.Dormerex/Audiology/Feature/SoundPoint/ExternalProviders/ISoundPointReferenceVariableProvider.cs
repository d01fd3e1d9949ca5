/*
 * Read-only contract that supplies reference data: soft, average and loud curves, plus one coupler
 * and one input stimulus.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders
{
	 public interface ISoundPointReferenceVariableProvider : IExternalFeatureProvider
	{
		Curve SoftReferenceCurve { get; }
		Curve AverageReferenceCurve { get; }
		Curve LoudReferenceCurve { get; }
		Coupler CouplerReference { get; }
		InputStimulus InputStimulusReference { get; }
	}
}
