/*
 * Thrown with the Version that had no firmware record; catch blocks for NullReferenceException
 * also catch it.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public class FirmwareNotFoundException : NullReferenceException
	{
		public FirmwareNotFoundException(Version version)
		{
			Version = version;
		}

		public Version Version
		{
			get;
			private set;
		}
	}
}
