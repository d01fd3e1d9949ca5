/*
 * Microphone switch where On is 0 and Off is 1, the reverse of AudioStreamingEnabled's numbering.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum AudioStreamingMicrophoneEnabled
	{
		On = 0,
		Off = 1
	}
}
