/*
 * Converts objects to strings and back, and string arrays into lists.
 */
using System.Collections.Generic;

namespace evlaLio.Common
{
	public interface ISerialize
	{
		string Serialize<T> (object data);

		T Deserialize<T> (string data);

      List<T> Deserialize<T> (string[] data);
    }
}
