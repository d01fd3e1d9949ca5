/*
 * Combines a left and a right memory provider into one provider, so callers can treat a binaural
 * pair as a single one. Reads wrap the matching memories of both sides in a BinauralGeoMemory, and
 * list members pair the two sides by MemoryIndex. Writes and refreshes are forwarded to each side
 * that is set, left first, then right. Several getters return null when a side, or one side's
 * memory, is missing.
 */
using System.Collections.Generic;
using System.Linq;
using evlaLio.Common;
using evlaLio.Data;
using System;
using evlaLio.Audiology;

namespace evlaLio.Logic
{
	/// <summary>
	/// Uses two MemoryProviders to implement itself.
	/// Allows you to use a memory provider for a binaural system.
	/// As an example of how to use this, pass a monaural model into this object and make the App SideConfig Binaural.
	/// </summary>
	public class BinauralMemoryProvider : IMemoryProvider
	{
		/// <summary>
		/// The left provider is the first argument. Either side may be null, and several members
		/// check for that.
		/// </summary>
		public BinauralMemoryProvider(IMemoryProvider l, IMemoryProvider r)
		{
			_r = r;
			_l = l;
		}

		private IMemoryProvider _r, _l;

		// Uses the binaural memory store
		public IMemoryStore GetMemoryStore() { return new BinauralMemoryStore(_l.GetMemoryStore(), _r.GetMemoryStore()); }

		public IGeoMemory ActiveProfessionalMemory
		{
			get { return new BinauralGeoMemory(_l.ActiveProfessionalMemory, _r.ActiveProfessionalMemory); }
		}

		public IGeoMemory ActiveCustomMemory
		{
			get
			{
				// A binaural custom memory is formed only when both sides have an active one.
				if (_l.ActiveCustomMemory == null || _r.ActiveCustomMemory == null) {
					return null;
				}
				return new BinauralGeoMemory (_l.ActiveCustomMemory, _r.ActiveCustomMemory);
			}
		}

		// The active memory might be a professional or the active custom memory.
		public IGeoMemory ActiveMemory
		{
			get { return _l == null || _r == null ? null : new BinauralGeoMemory (_l.ActiveMemory, _r.ActiveMemory); }
		}

		public IGeoMemory CustomOnAid 
		{
			get
			{
				if (_l.CustomOnAid == null || _r.CustomOnAid == null) {
					return null;
				}
				return new BinauralGeoMemory (_l.CustomOnAid, _r.CustomOnAid); 
			}
		}

		public List<IGeoMemory> ProfessionalMemories
		{
			get
			{
				if (_r == null && _l == null) {
					return null;
				}
				if (_r == null) {
					return _l.ProfessionalMemories;
				}
				if (_l == null) {
					return _r.ProfessionalMemories;
				}
				// When the two lists differ in length, the longer list is returned as it is,
				// without pairing. For example, 3 left and 2 right returns the 3 left memories
				// alone.
				if (_l.ProfessionalMemories.Count != _r.ProfessionalMemories.Count) {
					return _l.ProfessionalMemories.Count > _r.ProfessionalMemories.Count ? _l.ProfessionalMemories : _r.ProfessionalMemories;
				}
				// SingleOrDefault gives null as the right half when no right memory matches, and
				// throws if two right memories share an index.
				return _l.ProfessionalMemories.Select(m => new BinauralGeoMemory(m, _r.ProfessionalMemories.SingleOrDefault(a => a.MemoryIndex == m.MemoryIndex))).Cast<IGeoMemory>().ToList();
			}
		}

		public List<IGeoMemory> CustomMemories
		{
			get
			{
				if (_l == null || _r == null)
				{
					return null;
				}
				// Left memories with no right match by MemoryIndex are skipped. With left indexes
				// 5 and 6 and right index 6, only index 6 is merged.
				var merged = new List<IGeoMemory>(_l.CustomMemories.Count);

				// On an exception, both counts are logged and the pairs merged so far are still
				// returned.
				try 
				{
					for (int i = 0; i < _l.CustomMemories.Count; i++)
					{
						var _lcm = _l.CustomMemories[i];
						var rcm = _r.CustomMemories.SingleOrDefault(rm => rm.MemoryIndex == _lcm.MemoryIndex);
						if (rcm != null)
						{
							var m = new BinauralGeoMemory(_lcm, rcm);
							merged.Add(m);
						}
					}
				}
				catch (Exception exception)
				{
					Logger.Error ("in BinauralMemoryProvider.CustomMemories.get " + exception.Message + exception.StackTrace);
					Logger.Debug (string.Format ("left custom memories count {0}, right custom memories count {1}", _l.CustomMemories.Count, _r.CustomMemories.Count));
				}

				return merged;
			}
		}

		public int AllMemoriesCount
		{
			// Reports the larger side's count: 4 left and 3 right gives 4.
			get {return System.Math.Max(_l.AllMemoriesCount, _r.AllMemoriesCount); }
		}

		public bool AreAllMemoryNamesLoaded
		{
			get
			{
				if (_r == null && _l == null)
				{
					return false;
				}
				if (_r == null)
				{
					return _l.AreAllMemoryNamesLoaded;
				}
				if (_l == null)
				{
					return _r.AreAllMemoryNamesLoaded;
				}
				// With both sides present, both must have loaded their names. With one side
				// missing, the other side decides.
				return _l.AreAllMemoryNamesLoaded && _r.AreAllMemoryNamesLoaded;
			}
		}

		public IGeoMemory GetMemory(int memoryIndex)
		{
			return _l == null || _r == null ? null : new BinauralGeoMemory(_l.GetMemory(memoryIndex), _r.GetMemory(memoryIndex));
		}

		public List<IGeoMemory> GetAllMemories()
		{
			// Professional memories come first, then custom ones.
			return ProfessionalMemories.Concat(CustomMemories).ToList();
		}

		// Calls the refresh respective methods on l,r
		public void RefreshActiveCustomMemoryIfNeeded()
		{
			if (_l != null) _l.RefreshActiveCustomMemoryIfNeeded();
			if (_r != null) _r.RefreshActiveCustomMemoryIfNeeded();
		}

		// Calls the refresh respective methods on l,r
		public void RefreshProfessionalMemoryNoiseEnvInModel(IGeoMemory memory)
		{
			if (_l != null) _l.RefreshProfessionalMemoryNoiseEnvInModel(memory);
			if (_r != null) _r.RefreshProfessionalMemoryNoiseEnvInModel(memory);
		}

		/// <summary>
		/// The same memoryIndex is sent to both sides.
		/// </summary>
		public void SetCustomMemoryOnHearingAid(int memoryIndex)
		{
			if (_l != null) _l.SetCustomMemoryOnHearingAid(memoryIndex);
			if (_r != null) _r.SetCustomMemoryOnHearingAid(memoryIndex);
		}
	}
}
