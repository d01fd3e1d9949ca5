using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Base exception of the audiology layer. It is a HiaException, so its subclasses build their
	/// messages with MessageAppend.
	/// </summary>
	[Serializable]
	public class AudiologyException : HiaException
	{
		public AudiologyException() { }
		public AudiologyException(string message) : base(message) { }
		public AudiologyException(string message, Exception inner) : base(message, inner) { }
		protected AudiologyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
