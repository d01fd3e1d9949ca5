/*
 * Picks the soundpoint adapter by runtime type: BinauralGeoMemory gets the binaural wrapper, and
 * any other memory, including null, gets the monaural one.
 */
using System.Linq.Expressions;

using evlaLio.Data;
using evlaLio.Audiology;

namespace evlaLio.Logic
{
	public static class ProviderExtensions
	{
		public static ISoundpointMemoryProvider ToSoundpointProvider(this IGeoMemory memory)
		{
			if (memory is BinauralGeoMemory)
			{
				return new BinauralSoundpointProvider(memory as BinauralGeoMemory);
			}
			return new MonauralSoundpointProvider(memory);
		}
	}
}
