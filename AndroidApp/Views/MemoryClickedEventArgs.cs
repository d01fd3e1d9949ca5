using System;
using evlaLio.Data;

namespace AndroidApp.Views
{
	/// <summary>
	/// The memory of a memory list row that was tapped.
	/// </summary>
	public class MemoryClickedEventArgs : EventArgs
	{
		public MemoryClickedEventArgs(int memoryIndex, IGeoMemory memory)
		{
			MemoryIndex = memoryIndex;
			Memory = memory;
		}

		public int MemoryIndex { get; private set; }

		public IGeoMemory Memory { get; private set; }
	}
}
