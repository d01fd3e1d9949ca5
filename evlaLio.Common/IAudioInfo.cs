/*
 * A single query about the current audio output route.
 */
namespace evlaLio.Common
{
	public interface IAudioInfo
	{
		bool IsCurrentRouteBTLEOutput();
   }
}
