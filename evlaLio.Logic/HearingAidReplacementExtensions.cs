/*
 * Sorts a newly connected aid into one replacement case, checked in order so the first match wins.
 * It returns true when all aids were replaced (after raising the different-aids event) or nothing
 * was replaced, and false when it rewrote stored memories, disconnected both sides and asked for a
 * reconnect.
 */
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Linq.Expressions;

using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Audiology;

namespace evlaLio.Logic
{
	public static class HearingAidReplacementExtensions
	{
		public static bool HandleReplacementScenarioIfNeeded(this HearingAidDispenser dispenser, HearingAid aid)
		{
			if (dispenser.HaveAllHearingAidsBeenReplaced(aid))
			{
				evlaLio.Common.Logger.Debug ("in HandleAidReplacementScenariosIfNeeded() - All hearing aids have been replaced, about to prompt user for delete");
				dispenser.InvokeDifferentAidsConnected ();
				return true;
			}
			else if (dispenser.MonauralAidBecameAPair(aid))
			{
				evlaLio.Common.Logger.Debug ("in HandleAidReplacementScenariosIfNeeded() - A Monaural aid has now become part of a pair, making new database rows for the new side");
				// Copies every stored memory to the ID of the connected aid that is not yet in the
				// database.
				evlaLio.Data.GeoMemoryUtilities.DuplicateAllExistingMemoriesForNewAid(dispenser.GetConnectedAidIDNotInDatabase(aid));
				dispenser.DisconnectFromBothSidesAndStartOver ();
				dispenser.InvokeNeedToReconnect ();
				return false; 
			}
			else if (dispenser.OneSideOfAPairReplaced(aid))
			{
				evlaLio.Common.Logger.Debug ("in HandleAidReplacementScenariosIfNeeded() - One side of a pair has been replaced");
				// Moves stored memories from the orphaned aid's ID to the new aid's ID instead of
				// copying them.
				evlaLio.Data.GeoMemoryUtilities.UpdateMemoriesWithNewAidID(dispenser.GetOrphanedAidIDFromDatabase(aid), dispenser.GetConnectedAidIDNotInDatabase(aid));
				dispenser.DisconnectFromBothSidesAndStartOver ();
				dispenser.InvokeNeedToReconnect ();
				return false;
			}
			else

			{
				evlaLio.Common.Logger.Debug ("in HandleAidReplacementScenariosIfNeeded() - no replacement scenario detected");
				return true;
			}
		}
	}
}
