/*
 * Adds a ForEach extension that runs an action on each item of a sequence, in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
		{
			foreach (T item in collection) action(item);
		}
	}
}
