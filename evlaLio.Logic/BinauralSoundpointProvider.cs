/*
 * Presents a binaural memory as a soundpoint provider, giving each side its own footprint but
 * taking the memory and parent indexes from the left side only.
 */
using evlaLio.Audiology;
using evlaLio.Data;
using evlaLio.Common;

namespace evlaLio.Logic
{
	public class BinauralSoundpointProvider : ISoundpointMemoryProvider
	{
		private BinauralGeoMemory _memory;

		public BinauralSoundpointProvider(BinauralGeoMemory memory)
		{
			_memory = memory;
		}

		public string GetFootprint(FittingSide side)
		{
			// Any side other than Left, including None, gets the right side's footprint.
			return side == FittingSide.Left ? _memory.Left.ParentFootprint : _memory.Right.ParentFootprint;
		}

		public int MemoryIndex { 
			get
			{
				return _memory.Left.MemoryIndex;
			}
		}

		public int ParentIndex { 
			get
			{
				return _memory.Left.ParentIndex;
			}
		}

		public bool IsUserCreated { 
			get
			{
				return _memory.IsUserCreated;
			}
		}
	}
}
