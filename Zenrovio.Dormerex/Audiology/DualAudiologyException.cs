/*
 * Wraps one exception per side, left and right, under a single message, optionally with an inner
 * exception passed to the AudiologyException base.
 */
using System;


namespace Zenrovio.Dormerex.Audiology
{
	public class DualAudiologyException : AudiologyException
	{
		public DualAudiologyException(string message, AudiologyException leftException, AudiologyException rightException) : base(message)
		{
			this.LeftException = leftException;
			this.RightException = rightException;
		}
		public DualAudiologyException(string message, AudiologyException leftException, AudiologyException rightException, Exception inner) : base(message, inner)
		{
			this.LeftException = leftException;
			this.RightException = rightException;
		}
		/// <summary>
		/// Either side may be null; the constructors store whatever they are given, and both
		/// properties can be reassigned later.
		/// </summary>
		public AudiologyException LeftException { get; set; }
		public AudiologyException RightException { get; set; }
	}
}
