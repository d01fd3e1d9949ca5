/*
 * Contract for a prioritized automatic memory change with apply and revert actions.
 */
using System;

namespace evlaLio.Logic
{
	public interface IChangeMemoriesAutomatically
	{
		int MemoryChangePriority { get; }

		bool IsActive { get; set; }

		Func<bool> ChangeAction { get; }

		Action<bool> RevertAction { get; }
	}
}
