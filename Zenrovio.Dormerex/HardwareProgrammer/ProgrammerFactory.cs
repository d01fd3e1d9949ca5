using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;

using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public class ProgrammerFactory
	{
	    // "Programmer.config" and "Programmer.xsd" MUST be added as an EmbeddedResource in the 
		// HardwareProgrammers C# project or this class will throw a null exception on calls to
		// Create(ProgrammerType.x). The C# project's compiler will named to HardwareProgrammer 
		// in the solution and MUST stay that way or this class will have issues finding the 
		// embedded resources.

	    private static readonly ILog m_log = BasicLogManager.GetLogger(typeof (ProgrammerDetector));

        /// <summary>
        /// Uses the default handle that the programmer builds itself, if it has one. When Handle is
        /// null, the programmer is returned without being configured.
        /// </summary>
        public static IProgrammer Create(ProgrammerType programmer)
		{
			IProgrammer result = Load(programmer);
			if (result.Handle != null)
			{
				result.Configure(result.Handle);
			}

			return result;
		}

        /// <summary>
        /// Configures the programmer with the caller's handle instead of any default one.
        /// </summary>
        public static IProgrammer Create(ProgrammerHandle handle)
		{
			IProgrammer result = Load(handle.ProgrammerType);
			result.Configure(handle);

			return result;
		}

        private static IProgrammer Load(ProgrammerType programmer)
		{
			ProgrammerConfigLoader tempConfigLoader = SelectProgrammerConfigEntryFromLoader(programmer);
			IProgrammer returnIProgrammer = (IProgrammer)tempConfigLoader.CreateSelectedObject();

			return returnIProgrammer;
		}

		/// <summary>
		/// Reads the embedded config again on every call and selects the Programmer element whose
		/// Id equals the enum name, for example "HIPRO".
		/// </summary>
		internal static ProgrammerConfigLoader SelectProgrammerConfigEntryFromLoader(ProgrammerType programmer)
		{
			NameValueCollection nameValueCollection = new NameValueCollection(1);
			ProgrammerConfigLoader tempConfigLoader = new ProgrammerConfigLoader("Programmer.config", "Programmer.xsd");

			nameValueCollection.Add("Id", programmer.ToString());
			tempConfigLoader.SelectConfigEntry("Programmers", "Programmer", nameValueCollection);

			return tempConfigLoader;
		}

	    public static ProgrammerType[] GetSupportedProgrammerTypes()
		{
			List<ProgrammerType> programmerList = new List<ProgrammerType>();
			ProgrammerConfigLoader tempConfigLoader = new ProgrammerConfigLoader("Programmer.config", "Programmer.xsd");
			var xmlList = tempConfigLoader.SelectConfigEntries("Programmers", "Programmer");

			for (int i = 0; i < xmlList.Count; i++)
			{
				// Assumes every Programmer element has an Id attribute, otherwise this throws a
				// NullReferenceException.
				string id = xmlList[i].Attributes["Id"].Value.ToString();  

				// The legacy HiPro entry is left out of detection, and the comparison ignores
				// case.
				if (id.ToLowerInvariant() != "hiprolegacy")
				{
					// An Id that is not a ProgrammerType name throws here, and that stops the
					// whole listing.
					ProgrammerType tempProgrammerType = (ProgrammerType)Enum.Parse(typeof(ProgrammerType), id, true);
					programmerList.Add(tempProgrammerType);
				}
			}

			return programmerList.ToArray();
		}
    }
}
