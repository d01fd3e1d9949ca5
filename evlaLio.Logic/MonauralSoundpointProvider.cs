/*
 * Presents a single-sided memory as a soundpoint provider by passing each property straight
 * through.
 */
using evlaLio.Audiology;
using evlaLio.Data;
using evlaLio.Common;

namespace evlaLio.Logic
{
	public class MonauralSoundpointProvider : ISoundpointMemoryProvider
	{
		private IGeoMemory _memory;

		public MonauralSoundpointProvider(IGeoMemory memory)
		{
			_memory = memory;
		}

		#region Implementation of ISoundpointMemoryProvider

		public string GetFootprint(FittingSide side)
		{
			// The side argument is ignored because one memory serves the only side.
			return _memory.ParentFootprint;
		}

		public int MemoryIndex { 
			get
			{
				return _memory.MemoryIndex;
			}
		}

		public int ParentIndex { 
			get
			{
				return _memory.ParentIndex;
			}
		}

		public bool IsUserCreated { 
			get
			{
				return _memory.IsUserCreated;
			}
		}

		#endregion
	}
}
