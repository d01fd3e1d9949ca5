/*
 * Exposes a settable FittingSide, so Both and None are valid values.
 */
namespace evlaLio.Common
{
	public interface IDisplaySide
	{
		FittingSide DisplaySide { get; set; }
	}
}
