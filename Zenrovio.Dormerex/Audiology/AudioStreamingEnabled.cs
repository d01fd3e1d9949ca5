/*
 * Streaming switch where Off is 0 and On is 1.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum AudioStreamingEnabled
	{
		Off = 0,
		On = 1
	}
}
