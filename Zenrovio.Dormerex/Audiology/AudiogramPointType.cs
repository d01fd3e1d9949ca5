/*
 * Audiogram point kinds; AC and Air are aliases of Normal, so all three share value 0.
 */
namespace Zenrovio.Dormerex.Audiology
{
    public enum AudiogramPointType
    {
		Normal = 0,
		NoResponse = 1,
		Estimated = 2,
		AC = Normal,
		Air = Normal,
		OutOfRange = 3,
		NonTestPoint = 4,
		UncomfortableLevel = 5,
    }
}
