using System;
using System.Collections.Generic;
using evlaLio.Audiology;
using evlaLio.Data;
using evlaLio.Bluetooth;
using evlaLio.Common;

namespace evlaLio.Logic
{
	/// <summary>
	/// Memory store for a Binaural profile. See remarks, for more on binaural memories.
	/// </summary>
	/// <remarks>
	/// What's a BinauralMemoryStore? Like BinauralGeoMemory, it simulates a single memory store that directs to two lower level ones based on fitting data.
	/// For binaural fittings, this mechanism will help you easily manage left and right models if you wish to do so at the same time.
	/// </remarks>
	public class BinauralMemoryStore : IMemoryStore
	{
		public BinauralMemoryStore(IMemoryStore leftStore, IMemoryStore rightStore)
		{
			_left = leftStore;
			_right = rightStore;
		}

		IMemoryStore _left, _right;

		public int MaxSortOrder
		{
			// Sort order is taken from the left store only.
			get { return _left.MaxSortOrder; }
		}

		/// <summary>
		/// Gets the User Memories of the left store.
		/// </summary>
		public List<IGeoMemory> GetUserMemories()
		{
			// Only the left list is returned; callers get single-side memories, not pairs.
			return _left.GetUserMemories();
		}

		public List<IGeoMemory> GetProfessionalMemories()
		{
			return _left.GetProfessionalMemories();
		}

		public void SaveMemory(IGeoMemory memory)
		{
			// Only paired memories are accepted, because each side copies from its own half.
			var bmemory = memory as BinauralGeoMemory;
			if (bmemory == null)
			{
				throw new Exception("Kind of gross design, but BinauralMemoryStores should only be passed in BinauralMemories");
			}

			// Both originals are fetched before either side is saved, so a missing side throws
			// before anything is written.
			var originalLeft = _left.GetMemory(memory.MemoryIndex);
			var originalRight = _right.GetMemory(memory.MemoryIndex);

			if (originalLeft == null || originalRight == null)
			{
				throw new Exception("originalLeft or originalRight is null, a hearing aid must have disconnected at a very bad time");
			}

			// Left is copied and saved before right; a failure in the right save leaves the left
			// already changed.
			originalLeft.CopyFrom(bmemory.Left);
			_left.SaveMemory(originalLeft);

			originalRight.CopyFrom(bmemory.Right);
			_right.SaveMemory(originalRight);
		}

		public IGeoMemory AddMemory(IGeoMemory memory)
		{
			// The same memory object goes to both stores; the returned pair is reread by index, so
			// it reflects what each store kept.
			_left.AddMemory(memory);
			_right.AddMemory(memory);
			return new BinauralGeoMemory(_left.GetMemory(memory.MemoryIndex), _right.GetMemory(memory.MemoryIndex));
		}

		public void DeleteMemory(IGeoMemory memory)
		{
			_left.DeleteMemory(memory);
			_right.DeleteMemory(memory);
		}

		public IGeoMemory GetMemory(int memoryID)
		{
			// A null on either side is wrapped, not rejected.
			return new BinauralGeoMemory(_left.GetMemory(memoryID), _right.GetMemory(memoryID));
		}

		public void SetAllCustomsToNotOnHearingAid()
		{
			_left.SetAllCustomsToNotOnHearingAid();
			_right.SetAllCustomsToNotOnHearingAid();
		}

		public event EventHandler MemoryEdited
		{
			add
			{
				// A handler is attached to both stores, so it can fire twice for one binaural
				// edit.
				_left.MemoryEdited += value;
				_right.MemoryEdited += value;
			}
			remove
			{
				_left.MemoryEdited -= value;
				_right.MemoryEdited -= value;
			}
		}

		public void SetCarMemory(IGeoMemory carMemory)
		{
			_left.SetCarMemory(carMemory);
			_right.SetCarMemory(carMemory);
		}

		public void ClearCarMemory()
		{
			_left.ClearCarMemory();
			_right.ClearCarMemory();
		}

		public event EventHandler CarMemoryUpdated
		{
			add
			{
				_left.CarMemoryUpdated += value;
				_right.CarMemoryUpdated += value;
			}
			remove
			{
				_left.CarMemoryUpdated -= value;
				_right.CarMemoryUpdated -= value;
			}
		}

		public void SetDefaultMemory(IGeoMemory defaultMemory)
		{
			_left.SetDefaultMemory (defaultMemory);
			_right.SetDefaultMemory (defaultMemory);
		}

		public event EventHandler DefaultMemoryUpdated
		{
			add
			{
				_left.DefaultMemoryUpdated += value;
				_right.DefaultMemoryUpdated += value;
			}
			remove
			{
				_left.DefaultMemoryUpdated -= value;
				_right.DefaultMemoryUpdated -= value;
			}
		}
	}
}
