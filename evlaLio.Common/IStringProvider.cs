/*
 * Looks up a string by its key.
 */
namespace evlaLio.Common
{
	public interface IStringProvider
	{
		string GetString(string key);
	}
}
