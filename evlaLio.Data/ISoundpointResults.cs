/*
 * Supplies, per fitting side, a serialized memory, its parent's serialized memory and the parent's
 * index.
 */
using evlaLio.Common;

namespace evlaLio.Data
{
	public interface ISoundpointResults
	{
		string GetSerializedMemory(FittingSide side);
		string GetParentSerializedMemory(FittingSide side);
		int GetParentIndex(FittingSide side);
	}
}
