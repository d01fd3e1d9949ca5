/*
 * Periods for starting a new file; Daily is an alias of Day.
 */
namespace evlaLio.Common
{
	public enum NewFilePeriod
	{
		Minute,
		Hour,
		Day,
		Week,
		Month,
		Daily = Day
	}
}
