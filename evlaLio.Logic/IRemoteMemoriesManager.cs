/*
 * Exposes active memory name display, memory list and all-aid memory changes only as events for
 * subscribers.
 */
using System;

namespace evlaLio.Logic
{
	public interface IRemoteMemoriesManager
	{
		event EventHandler<ActiveMemoryNameEventArgs> SetActiveMemoryName;

		event EventHandler StopShowingActiveNameChange;

		event EventHandler<System.EventArgs> MemoriesListChanged;

		event EventHandler AllAidsMemoryChanged;  
	}
}
