/*
 * Keeps a footprint, a parent footprint and a parent memory index for each fitting side, each in
 * its own Pair indexed by FittingSide. Setters write one side only, and the getters read back what
 * was last written for that side.
 */
using evlaLio.Common;

namespace evlaLio.Data
{
	public class SoundpointResults : ISoundpointResults
	{
	    Pair<string> _footprints = new Pair<string>();
        Pair<string> _parentFootprints = new Pair<string>();
        Pair<int> _parentIndexes = new Pair<int>();

	    public void SetFootprint(string footprint, FittingSide side)
	    {
	        _footprints[side] = footprint;
	    }

        
        public void SetParentFootprint(string footprint, FittingSide side)
	    {
	        _parentFootprints[side] = footprint;
	    }

        public void SetParentIndex(int memoryIndex, FittingSide side)
	    {
	        _parentIndexes[side] = memoryIndex;
	    }

        /// <summary>
        /// Reads the same field that SetFootprint writes, although the two methods have different
        /// names.
        /// </summary>
        public string GetSerializedMemory(FittingSide side)
        {
            return _footprints[side];
        }

        public string GetParentSerializedMemory(FittingSide side)
        {
            return _parentFootprints[side];
        }

        public int GetParentIndex(FittingSide side)
        {
            return _parentIndexes[side];
        }
	}
}
