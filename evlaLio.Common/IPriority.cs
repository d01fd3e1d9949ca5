/*
 * Exposes a read-only integer priority; callers decide how values are ordered.
 */
namespace evlaLio.Common
{
	public interface IPriority
	{
		int Priority {get;}
	}
}
