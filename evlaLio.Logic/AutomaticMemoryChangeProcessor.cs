using System;

using evlaLio.Common;

namespace evlaLio.Logic
{
	/// <summary>
	/// Holds at most one automatic memory change per priority slot; a lower index means higher
	/// priority and only one change is active at a time.
	/// </summary>
	public static class AutomaticMemoryChangeProcessor
	{
		#region Fields

		/// <summary>
		/// Indexed by MemoryChangePriority, so every priority must be below NumberOfAutoMemoryTypes
		/// or the array access throws.
		/// </summary>
		static IChangeMemoriesAutomatically[] _memoryChanges = new IChangeMemoriesAutomatically[AutomaticMemoryChangePriority.NumberOfAutoMemoryTypes];
	  
		#endregion

		#region Interface

		public static void ApplyMemoryChangeEventually (IChangeMemoriesAutomatically automaticMemoryChange)
		{
			Logger.Debug("in AutomaticMemoryChangeProcessor.ApplyMemoryChangeEventually");

			LogCurrentAutomaticMemoryChangeList ();

			IChangeMemoriesAutomatically activeMemoryChangeOfHigherPriority = null;
			// Only slots with a lower index than the incoming change are scanned, since these are
			// the ones that outrank it.
			for (int i = 0; i < automaticMemoryChange.MemoryChangePriority; i++) {
				if (_memoryChanges [i] != null && _memoryChanges [i].IsActive) {
					activeMemoryChangeOfHigherPriority = _memoryChanges [i];
				}
			}

			if (activeMemoryChangeOfHigherPriority == null) 
			{
				// memory change of higher priority is not active, check whether the current change is a beacon.
				if (automaticMemoryChange.MemoryChangePriority == AutomaticMemoryChangePriority.BeaconPriority 
					&& _memoryChanges [AutomaticMemoryChangePriority.BeaconPriority] != null
					&& _memoryChanges [AutomaticMemoryChangePriority.BeaconPriority].IsActive) {
					// Only one beacon memory mc can exist at a time.  We do not supersede and replace, so do nothing
					Logger.Debug ("Beacon memory active: Will not replace with a different beacon memory");
				} else {				
					// memory change of higher priority not active
					// deactivate all memory change of lower priority, then save it to the mc collection, active and apply its memory
					for (int i = automaticMemoryChange.MemoryChangePriority; i < _memoryChanges.Length; i++) {
						// Every change at the same or lower priority is deactivated but kept in
						// its slot, so it can resume once the new change is reverted.
						if (_memoryChanges [i] != null) {
							_memoryChanges [i].IsActive = false;
						}
					}

					// Whatever was in this slot before is overwritten, except for an active
					// beacon, which the check above keeps in place.
					_memoryChanges [automaticMemoryChange.MemoryChangePriority] = automaticMemoryChange;
					automaticMemoryChange.IsActive = true;	
					automaticMemoryChange.ChangeAction.Invoke ();
				}
			}
			else 
			{
				// if a memory change of a higher priority is already underway, then just save this memory change
				// for now.  We will handle it soon, when the others memory changes are reverted
				Logger.Debug ("in ApplyMemoryChangeEventually, setting IsActive to False");
				// A change that is outranked is parked inactive; ApplyNextMemoryChange activates
				// it once the slots above it empty.
				automaticMemoryChange.IsActive = false;
				_memoryChanges [automaticMemoryChange.MemoryChangePriority] = automaticMemoryChange;
			}
			Logger.Debug("about to exit AutomaticChangeProcessor.ApplyMemoryChangesEventually");
			LogCurrentAutomaticMemoryChangeList ();
		}


		/// <summary>
		/// Called when a trigger's area is left; reverting the active change hands control to the
		/// highest-priority change still held.
		/// </summary>
		public static void RevertMemoryChange(IChangeMemoriesAutomatically automaticMemoryChange)
		{
			Logger.Debug("in AutomaticMemoryChangeProcessor.RevertMemoryChange");

			LogCurrentAutomaticMemoryChangeList ();
			if (automaticMemoryChange.IsActive) {
				Logger.Debug("about to revert the active automatic memory change");
				// revert it now. No confirmation needed.  Just go back.
				Remove(automaticMemoryChange);

				Logger.Debug("RevertMemoryChangeCompleted, about to ApplyNextMemoryChange()");
				// Remove has already cleared this slot, so an empty array means nothing else is
				// waiting to take over.
				if (QueueEmpty ()) {
					// the reverted action is the last in the queue.
					automaticMemoryChange.RevertAction.Invoke (true);
				} else {
					// False tells the revert action not to write the normal memory, because the
					// next change is about to write its own.
					automaticMemoryChange.RevertAction.Invoke (false);
					// There is another memory in the queue.  Perform the
					// action awaiting in the queue.
					ApplyNextMemoryChange ();
				}
				Logger.Debug("revert action called");
			}
			else
			{
				// just remove the MemoryChange from the queue
				// since it is not active now, and we just exited the region
				if (_memoryChanges [automaticMemoryChange.MemoryChangePriority] == automaticMemoryChange) {
					_memoryChanges [automaticMemoryChange.MemoryChangePriority] = null;
				}
			}

			LogCurrentAutomaticMemoryChangeList ();
		}


		public static void ClearAutomaticMemoryChanges()
		{
			Logger.Debug ("in ClearAutomaticMemoryChanges()");

			// Drops every slot without invoking revert actions, so memories on the aids stay as
			// they are.
			Array.Clear (_memoryChanges, 0, _memoryChanges.Length);
			LogCurrentAutomaticMemoryChangeList ();
		}

		#endregion

		/// <summary>
		/// Clears the slot without a revert action and without promoting a waiting change; used
		/// when the user overrides the memory.
		/// </summary>
		public static void Remove(IChangeMemoriesAutomatically automaticMemoryChange)
		{
			Logger.Debug("In remove, setting IsActive to false");

			automaticMemoryChange.IsActive = false;
			_memoryChanges [automaticMemoryChange.MemoryChangePriority] = null;
		}
	  
		/// <summary>
		/// True only when all slots are null; inactive parked changes count as not empty.
		/// </summary>
		static bool QueueEmpty()
		{
			for (int i = 0; i < _memoryChanges.Length; i++) {
				if (_memoryChanges [i] != null) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Applies chnage action or makes change active with no change action
		/// </summary>
		static void ApplyNextMemoryChange()
		{
			Logger.Debug("in AutomaticMemoryChangeProcessor.ApplyNextMemoryChange()");

			IChangeMemoriesAutomatically memoryChange = null;

			// The first non-null slot has the lowest index and therefore the highest priority.
			for (int i = 0; i < _memoryChanges.Length; i++) {
				if (_memoryChanges [i] != null) {
					memoryChange = _memoryChanges[i];
					break;
				}
			}

			if (memoryChange != null) {
				Logger.Debug("in AutomaticMemoryChangeProcessor.ApplyNextMemoryChange(), setting next memory change to active and invoking change action");
				memoryChange.IsActive = true;
				memoryChange.ChangeAction.Invoke ();
			}
		}

		static void LogCurrentAutomaticMemoryChangeList()
		{
			Logger.Debug("$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");

			for (int i = 0; i < _memoryChanges.Length; i++) {
				if (_memoryChanges[i] != null) {
					Logger.Debug(string.Format("Change: {0} IsActive: {1}", _memoryChanges[i].ToString(), _memoryChanges[i].IsActive.ToString()));
				}
			}

			Logger.Debug("$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");

		}
	}
}
