/*
 * Streaming mode where Automatic is 0 and Manual is 1.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum AudioStreamingMode
	{
		Automatic = 0,
		Manual = 1
	}
}
