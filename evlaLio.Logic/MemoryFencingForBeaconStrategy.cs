using System;

using evlaLio.Common;
using Logger = evlaLio.Common.Logger;

namespace evlaLio.Logic
{
	/// <summary>
	/// Geofence strategy running at beacon priority that also reports a user override so beacon
	/// ranging can stop.
	/// </summary>
	public class MemoryFencingForBeaconStrategy : MemoryFencingStrategy
	{
		Action<int> _overrideAction;
		
		public MemoryFencingForBeaconStrategy(IBringTheGeoAidsToTheParty dispenser, Action<int> overrideAction)
			: base(dispenser)
		{
			_overrideAction = overrideAction;
		}

		public override int MemoryChangePriority { 
			get {
				return AutomaticMemoryChangePriority.BeaconPriority;
			}
		}

		protected override void WireUpActiveMemoryChangeHandlerToDetectUserOverrides (int memoryIndex)
		{
			_activeMemoryChangeHandler = (sender, args) =>
			{
				// A change counts as an override only while this strategy is active and both sides
				// agree on a memory that differs from the one it set.
				if (_dispenser.GetAid(args.Side.ToFS()).ActiveMemory != null && 
					_dispenser.GetAid(args.Side.ToFS()).ActiveMemory.MemoryIndex != memoryIndex && 
					this.IsActive && !_dispenser.IsTheCurrentMemoryDifferentPerSide())
				{
					// the user overrode the memory while we were in a beacon area 
					// deactivate memory fencing and remove it 
					// owner will remove us from hearing aid instances.
					evlaLio.Common.Logger.Debug("user override of memory while we are in a beacon region, deactivate and remove MemoryFencingStrategy and stop ranging beacon");
					// Remove clears the slot without a revert, so the user's chosen memory is left
					// on the aids.
					AutomaticMemoryChangeProcessor.Remove(this);
					// the override action notifies the beacon memory provider that an override occurred so that 
					// it can stop beacon ranging
					_overrideAction(memoryIndex);
				}
			};
			_dispenser.ActiveMemoryChanged += _activeMemoryChangeHandler;
		}
	}
	
}
