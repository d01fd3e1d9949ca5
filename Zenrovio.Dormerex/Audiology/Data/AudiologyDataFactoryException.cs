/*
 * Exception raised by the data factory; the two-argument constructor keeps the underlying cause as
 * InnerException.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Data
{
	public class AudiologyDataFactoryException : AudiologyException
	{
		public AudiologyDataFactoryException(string exceptionText) : base(exceptionText) { }
		public AudiologyDataFactoryException(string exceptionText, Exception innerException) : base(exceptionText, innerException) { }
	}
}
