using System;

namespace evlaLio.Logic
{
	public class ActiveMemoryNameEventArgs : EventArgs
	{
		public ActiveMemoryNameEventArgs(string memoryName)
		{
			MemoryName = memoryName;
		}

		public string MemoryName { get; }
	}

	public interface IRemoteMemoriesManager
	{
		event EventHandler<ActiveMemoryNameEventArgs> SetActiveMemoryName;

		event EventHandler StopShowingActiveNameChange;

		event EventHandler<System.EventArgs> MemoriesListChanged;

		event EventHandler AllAidsMemoryChanged;  
	}
}
