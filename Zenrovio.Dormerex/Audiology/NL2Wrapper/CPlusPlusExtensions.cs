/*
 * Turns C-style integer flags into bools via an extension method.
 */
namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
	public static class CPlusPlusExtensions
	{
		public static bool Boolify(this int number)
		{
			// Any nonzero value, negatives included, gives true; only 0 gives false.
			return number != 0;
		}
	}
}
