/*
 * Adapts another memory provider into the list of choices for automatic memory settings:
 * GetAllMemories takes the inner provider's memories, adds an off entry when the type is
 * AutoStreaming, and drops the memory at the custom index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
	public class AutostreamingMemoryProvider : IMemoryProvider
	{


		#region Implementation of IMemoryProvider

		private IMemoryProvider _innerProvider;
		private AutomaticMemoryType _memoryType;

		public AutostreamingMemoryProvider(IMemoryProvider innerProvider, AutomaticMemoryType memoryType)
		{
			_innerProvider = innerProvider;
			_memoryType = memoryType;

		}
		public IGeoMemory GetMemory(int memoryIndex)
		{
			throw new NotImplementedException();
		}

		public IMemoryStore GetMemoryStore()
		{
			throw new NotImplementedException();
		}

		public List<IGeoMemory> GetAllMemories()
		{
			List<IGeoMemory> memories = new List<IGeoMemory>();
			// Without an inner provider the method returns null rather than an empty list, so
			// callers must check for null.
			if (_innerProvider != null)
			{
				memories = _innerProvider.GetAllMemories();

				//add the None memory to the list for autostreaming.
				if (_memoryType == AutomaticMemoryType.AutoStreaming)
				{
					// The off entry is appended only for the AutoStreaming type; other types get
					// the inner list with just the custom memory removed.
					memories = AddNoneoption(memories);

				}

				//filter out TruLink(custom) memory for local autostreaming configuration.
				memories = FilterTruLink(memories);

				return memories;
			}
			return null;
		}

		#endregion

		#region Member that are not used
		public IGeoMemory ActiveProfessionalMemory
		{
			get { throw new NotImplementedException(); }
		}

		public IGeoMemory ActiveCustomMemory
		{
			get { throw new NotImplementedException(); }
		}

		public IGeoMemory CustomOnAid
		{
			get { throw new NotImplementedException(); }
		}

		public IGeoMemory ActiveMemory
		{
			get { throw new NotImplementedException(); }
		}

		public List<IGeoMemory> ProfessionalMemories
		{
			get { throw new System.NotImplementedException(); }
		}

		public List<IGeoMemory> CustomMemories
		{
			get { throw new System.NotImplementedException(); }
		}

		public bool AreAllMemoryNamesLoaded
		{
			get { throw new System.NotImplementedException(); }
		}

		public int AllMemoriesCount
		{
			get { throw new System.NotImplementedException(); }
		}

		public void RefreshActiveCustomMemoryIfNeeded()
		{
			throw new NotImplementedException();
		}

		public void RefreshProfessionalMemoryNoiseEnvInModel(IGeoMemory memory)
		{
			throw new NotImplementedException();
		}

		public void SetCustomMemoryOnHearingAid(int memoryIndex)
		{
			throw new NotImplementedException();
		}
		#endregion

		private List<IGeoMemory> AddNoneoption(List<IGeoMemory> memories)
		{
			var offMemory = OffMemory.Instance;
			memories.Add(offMemory);
			// Sorting by a bool puts false before true and keeps the original order within each
			// group: if the off entry's index were 1 and the list held 2, 0, 5, the result would
			// be 0, off, 2, 5.
			return (from d in memories orderby d.MemoryIndex > offMemory.MemoryIndex select d).ToList();
		}

		private List<IGeoMemory> FilterTruLink(List<IGeoMemory> memories)
		{
			// Only the first memory at the custom index is removed; the list is changed in place
			// and returned.
			var memory = (from d in memories where d.MemoryIndex == Constants.CustomMemoryIndex select d).FirstOrDefault();

			if (memory != null)
			{
				memories.Remove(memory);
			}

			return memories;
		}
	}
}
