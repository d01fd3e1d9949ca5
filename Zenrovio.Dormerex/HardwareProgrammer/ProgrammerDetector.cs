/*
 * Finds connected programmers by asking a detector for each programmer type in turn and joining
 * their handle arrays in search order. Detectors come from ProgrammerDetectorFactory, which reads
 * the type's config entry. A type whose detector creation throws an EngineeringException, or whose
 * detection throws anything, is logged and skipped. Single-handle detection and installation
 * checks go straight to a fresh detector with no such guard.
 */
using System;
using System.Globalization;

using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public class ProgrammerDetector
	{
	    private static readonly ILog m_log = BasicLogManager.GetLogger(typeof (ProgrammerDetector));
		private static readonly System.Diagnostics.Stopwatch m_Timer = new System.Diagnostics.Stopwatch();
		public static ProgrammerHandle[] Detect()
		{
			// The default search list is every type in the config, minus the hiprolegacy entry
			// that GetSupportedProgrammerTypes drops.
			var allProgrammers = Detect(ProgrammerFactory.GetSupportedProgrammerTypes());
			return allProgrammers;
		}

		public static ProgrammerHandle[] Detect(ProgrammerType[] searchList)
		{
			// Starts empty rather than null so ConcatenateProgrammerLists can always read its
			// Length.
			ProgrammerHandle[] allProgrammers = new ProgrammerHandle[]{};
			
			foreach(ProgrammerType progType in searchList)
			{
				m_log.Info(m_Timer.ElapsedMilliseconds + " - Detect - ProgrammerType in SearchList: " + progType.ToString());
    
				IProgrammerDetector detector = null;
				try
				{
					detector = ProgrammerDetectorFactory.Create(progType);
					m_log.Info(m_Timer.ElapsedMilliseconds + " - Detect - Finished creating programmer detector for: " + progType.ToString());
    
					// A null detector is only logged; the Detect call below then throws, and that
					// catch skips the type.
					if (detector == null)
						m_log.Debug(String.Format(CultureInfo.InvariantCulture, "Unable to create detector for {0}.", progType.ToString()));
				}
				catch (EngineeringException ex)
				{
					m_log.Debug(String.Format(CultureInfo.InvariantCulture,"Unable to create detector for {0}.", progType.ToString()));
					m_log.Debug(ex.Message, ex);

					// Only the factory's EngineeringException is caught here; any other exception
					// from creation leaves this method.
					continue;
				}
				

				ProgrammerHandle[] returnedProgrammers = null;
				try
				{
					m_log.Info(m_Timer.ElapsedMilliseconds + " - Detect - Starting detection for: " + progType.ToString());
					returnedProgrammers = detector.Detect();
					m_log.Info(m_Timer.ElapsedMilliseconds + " - Detect - Finished detection for: " + progType.ToString());
				}
				catch(Exception e)
				{
					m_log.Info("Detect - Finished detection for: " + progType.ToString());
					m_log.Debug(e.Message, e);

					// Swallow the exception. Some detectors will throw errors
					// if it doesn't find any programmers. We don't want these
					// to pop up when the user is just starting fitting software
					// if they aren't even using that type of programmer.
					BasicLogManager.GetLogger(typeof(ProgrammerDetector)).SwallowedExceptionDebug();
					// A null result adds nothing, as ConcatenateProgrammerLists returns the list
					// unchanged.
					returnedProgrammers = null;
				}

				allProgrammers = ConcatenateProgrammerLists(allProgrammers, returnedProgrammers);
			}

			return allProgrammers;
		}

		public static bool Detect(ProgrammerHandle programmerHandle)
		{
			// No catch here, so creation and detection failures reach the caller.
			return ProgrammerDetectorFactory.Create(programmerHandle.ProgrammerType).Detect(programmerHandle);
		}

		/// <summary>
		/// Appends specificProgrammers after allProgrammers; for example 2 and 3 handles give a new
		/// array of 5 in that order. When either side is empty the other array itself is returned,
		/// not a copy.
		/// </summary>
		private static ProgrammerHandle[] ConcatenateProgrammerLists(ProgrammerHandle[] allProgrammers,ProgrammerHandle[] specificProgrammers)
		{
			if (specificProgrammers == null || specificProgrammers.Length < 1)
			{
				return allProgrammers;
			}
			else if (allProgrammers.Length < 1)
			{
				return specificProgrammers;
			}
			else
			{
				var newProgrammerHandleList = new ProgrammerHandle[allProgrammers.Length + specificProgrammers.Length];
				Array.Copy(allProgrammers, 0, newProgrammerHandleList, 0, allProgrammers.Length);
				Array.Copy(specificProgrammers, 0, newProgrammerHandleList, allProgrammers.Length,specificProgrammers.Length);
				return newProgrammerHandleList;
			}
		}

		/// <summary>
		/// This should only be used by automation. Use connected State
		/// to detect programmer presence normally.
		/// </summary>
		public static bool IsProgrammerInstalled(ProgrammerType progType)
		{
			bool isInstalled = ProgrammerDetectorFactory.Create(progType).IsProgrammerInstalled();
            m_log.Info("IsProgrammerInstalled - Programmer " + progType.ToString() + " is installed: " + isInstalled.ToString());

		    return isInstalled;
		}
	}
}
