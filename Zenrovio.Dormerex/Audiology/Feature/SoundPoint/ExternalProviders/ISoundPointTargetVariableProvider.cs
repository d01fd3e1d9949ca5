/*
 * Read-only contract that exposes target settings: a supported side, an air-bone gap percentage, a
 * binaural correction, the client type, NAL limiting, a default digital VC range, an experience
 * manager level and a memory index.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders
{
	 public interface ISoundPointTargetVariableProvider : IExternalFeatureProvider
	{
		Side SupportedSide { get; }
		double AirBoneGapPercent { get; }
		int BinauralCorrection { get; }
		Client_Type ClientType { get; }
		NalLimiting NalLimiting { get; }
		int DefaultDigitalVCRange { get; }
		int ExperienceManagerLevel { get; }
		int StarNormalMemoryIndex { get; }
	}
}
