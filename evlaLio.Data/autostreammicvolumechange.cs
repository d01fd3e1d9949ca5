/*
 * Describes the microphone volume changes offered during autostreaming, each pairing a change type
 * with a localized description and a volume multiplier. A fixed static list, built when the class
 * is first used, sets the order that GetAll and the index lookup share.
 */
using System.Collections.Generic;
using evlaLio.Common;

namespace evlaLio.Data
{
	/// <summary>
	/// The list order NoChange, Decrease, Mute gives indexes 0, 1 and 2, so
	/// GetIndexForVolumeChangeType(Decrease) returns 1, and a type not in the list gives -1.
	/// </summary>
	public class AutoStreamMicVolumeChange
	{
		// Member Variables
		private static List<AutoStreamMicVolumeChange> _listOfAllChanges = new List<AutoStreamMicVolumeChange>() 
		{
			AutoStreamMicVolumeChange.Create(AutoStreamMicVolumeChangeType.NoChange),
			AutoStreamMicVolumeChange.Create(AutoStreamMicVolumeChangeType.Decrease),
			AutoStreamMicVolumeChange.Create(AutoStreamMicVolumeChangeType.Mute)
		};

		public string Description { get; private set; }
		public double VolumeMultiplier { get; private set; }
		public AutoStreamMicVolumeChangeType VolumeChangeType { get; private set; }

		// Creators
		public static AutoStreamMicVolumeChange Create(AutoStreamMicVolumeChangeType volumeChangeType) 
		{
			// Any type other than NoChange or Decrease gets the mute text and multiplier 0.0 but
			// keeps the type that was passed in.
			if (volumeChangeType == AutoStreamMicVolumeChangeType.NoChange) 
			{
				return new AutoStreamMicVolumeChange(volumeChangeType, "no_volume_change", 1.0);
			}

			if (volumeChangeType == AutoStreamMicVolumeChangeType.Decrease) 
			{
				return new AutoStreamMicVolumeChange(volumeChangeType, "volume_decrease", 0.5);
			}

			//otherwise return AutoStreamMicVolumeChangeType.Mute
			return new AutoStreamMicVolumeChange (volumeChangeType, "mute_volume_change", 0.0);
		}

		public static IList<AutoStreamMicVolumeChange> GetAll() {
			return _listOfAllChanges;
		}

		public static int GetIndexForVolumeChangeType(AutoStreamMicVolumeChangeType volumeChangeType)
		{
			return _listOfAllChanges.FindIndex(delegate(AutoStreamMicVolumeChange volChange) {
				return volChange.VolumeChangeType == volumeChangeType;
			});
		}

		private AutoStreamMicVolumeChange(AutoStreamMicVolumeChangeType volumeChangeType, string descriptionKey, double volumeMultiplier)
		{
			VolumeChangeType = volumeChangeType;
			Description = evlaLio.Common.StringProvider.GetString(descriptionKey);
			VolumeMultiplier = volumeMultiplier;
		}
	}
}
