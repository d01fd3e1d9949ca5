using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Feature.Adjustment.Common
{
	/// <summary>
	/// Gives an adjustment of type T its taper and the performance strings that go with it.
	/// </summary>
	public interface ITaperLookup<T>
	{
		Taper GetAdjustmentTaper(T adjustment);

		/// <summary>
		/// The taper for the name the adjustment builds (its name plus a variant suffix).
		/// </summary>
		Taper GetNamedAdjustmentTaper(T adjustment, string name);

		/// <summary>
		/// One string per taper value, in the taper's order.
		/// </summary>
		string[] FillPerformanceStringList(T adjustment, Taper taper);
	}
}
