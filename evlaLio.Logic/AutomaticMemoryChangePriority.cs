/*
 * Fixed slots for automatic memory changes; a lower number is a higher priority, so an active
 * auto-stream change holds off beacon and geofence changes.
 */
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
	public static class AutomaticMemoryChangePriority
	{
		public static readonly int AutoStreamPriority = 0;
		public static readonly int BeaconPriority = 1;
		public static readonly int CarMemoryPriority = 2;
		public static readonly int GeofencePriority = 3;

		/// <summary>
		/// Sizes the processor's slot array, so it must stay one more than the largest priority.
		/// </summary>
		public static readonly int NumberOfAutoMemoryTypes = 4;
	}
	
}
