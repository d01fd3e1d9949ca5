/*
 * Event payload holding one boolean, set by the constructor.
 */
using System;

namespace evlaLio.Common.Android
{
	public class BoolEventArgs : EventArgs
	{
		public bool Result;

		public BoolEventArgs(bool result)
		{
			Result = result;
		}
	}
}
