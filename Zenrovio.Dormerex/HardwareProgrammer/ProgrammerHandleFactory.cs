/*
 * Builds ProgrammerHandle objects of the class named in a programmer type's config entry. The type
 * comes either from identification data, whose type string must match one of seven exact names, or
 * from parsing the text that ProgrammerHandle.ToString produces.
 */
using System;

using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public class ProgrammerHandleFactory
	{
		public static ProgrammerHandle Create(CommunicationSettings.ProgrammerIdentificationData data)
		{
            ProgrammerType programmerType = ProgrammerType.Undefined;

            // Matching is case-sensitive, so HiPro rather than HIPRO falls to the default case.
            switch (data.programmerType)
            {
                case "HIPRO":
                    programmerType = ProgrammerType.HIPRO;
                    break;
                case "Noahlink":
                    programmerType = ProgrammerType.Noahlink;
                    break;
                case "CompactFlash2":
                    programmerType = ProgrammerType.CompactFlash2;
                    break;
                case "SpeedPortProgrammer":
                    programmerType = ProgrammerType.SpeedPortProgrammer;
                    break;
                case "USBWirelessProgrammer":
                    programmerType = ProgrammerType.USBWirelessProgrammer;
                    break;
                case "BLEProgrammer":
                    programmerType = ProgrammerType.BLEProgrammer;
                    break;
                case "CBProgrammer":
                    programmerType = ProgrammerType.CBProgrammer;
                    break;
                default:
                    // Unknown names throw, with the raw type, type id and type value attached for
                    // diagnosis.
                    EngineeringException e = new EngineeringException("Unknown programmer type found");
                    e.AdditionalInformation.Add("Programmer type: ", data.programmerType);
                    e.AdditionalInformation.Add("Programmer typeID: ", data.programmerTypeID);
                    e.AdditionalInformation.Add("Programmer typeValue: ", data.programmerTypeValue);
                    throw e;
            }

            return Load(programmerType);
		}

		public static ProgrammerHandle Create(string programmerHandleAsString)
		{
			string[] propertiesList = programmerHandleAsString.Split(new char[] { ',' });
			// The type is taken from the value of the first comma-separated pair whatever its key,
			// and parsed ignoring case; e.g. Type=hipro,comport=3 yields a HIPRO handle.
			string[] propertyParts = propertiesList[0].Split(new char[] { '=' } );
			string key = propertyParts[0];
			string value = propertyParts[1];

            ProgrammerHandle createdProgrammerHandle = Load((ProgrammerType)Enum.Parse(typeof(ProgrammerType), value, true));
			// Drops any properties the config-built handle starts with, so the result holds only
			// what the string lists.
			createdProgrammerHandle.Properties.Clear();
			foreach(string propertyString in propertiesList)
			{
				// A piece without '=' leaves no second part and throws IndexOutOfRangeException.
				string[] currentPropertyParts = propertyString.Split(new char[] { '=' }); 
				key = currentPropertyParts[0];
				value = currentPropertyParts[1];

				// The Type pair is skipped because the type is already set; comport=3 is stored
				// under the key comport.
				if (key != "Type")
					createdProgrammerHandle.Properties.Add(key,value);
			}

			return createdProgrammerHandle;
		}

        private static ProgrammerHandle Load(ProgrammerType programmer)
		{
			ProgrammerConfigLoader tempConfigLoader = ProgrammerFactory.SelectProgrammerConfigEntryFromLoader(programmer);
            ProgrammerHandle handle = (ProgrammerHandle)tempConfigLoader.CreateHandleObject();

			return handle;
		}
	}
}
