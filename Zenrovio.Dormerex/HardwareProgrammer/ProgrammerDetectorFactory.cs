/*
 * Builds the detector object named in a programmer type's config entry and wraps any failure in
 * creating or casting it as an EngineeringException, which ProgrammerDetector catches to skip that
 * type.
 */
using System;
using System.Globalization;

using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public class ProgrammerDetectorFactory
	{
	    private static readonly ILog m_log = BasicLogManager.GetLogger(typeof (ProgrammerDetectorFactory));

		public static IProgrammerDetector Create(ProgrammerType programmerType)
		{
			return IndirectlyCreateProgrammerDetector(programmerType);
		}

		internal static IProgrammerDetector IndirectlyCreateProgrammerDetector(ProgrammerType programmerType)
		{
			IProgrammerDetector detector = null;
			// Stays outside the try, so errors from loading or selecting the config entry
			// propagate unwrapped.
			ProgrammerConfigLoader tempConfigLoader = ProgrammerFactory.SelectProgrammerConfigEntryFromLoader(programmerType);

			try
			{
				detector = (IProgrammerDetector)tempConfigLoader.CreateDetectorObject();
			}
			catch (Exception ex)
			{
				string exceptionMessage = string.Format(CultureInfo.InvariantCulture, "Could not create ProgrammerDetector for {0}", programmerType.ToString());
				m_log.Debug(exceptionMessage, ex);
				throw new EngineeringException(exceptionMessage, ex);
			}

			return detector;
		}
	}
}
