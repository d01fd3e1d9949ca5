/*
 * Plain exception with an optional message and no other data.
 */
using System;

namespace evlaLio.Audiology
{
	public class HearingAidCommunicationException : Exception
	{
		public HearingAidCommunicationException() {}
		public HearingAidCommunicationException(String message) : base(message) {}
	}
}
