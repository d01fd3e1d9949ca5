/*
 * Keeps the list of active programmers in an XML file in the SDK config folder.
 * GetActiveProgrammers reads it through ReadSettingsFile and turns each Programmer element into a
 * ProgrammerHandle built by ProgrammerHandleFactory. SetActiveProgrammers goes the other way: it
 * reduces each handle to a ProgrammerIdentificationData record and hands the list to
 * WriteToSettingsFile. That method replaces every stored entry with the new list. The two
 * directions share the file name and the element and attribute names, so what one writes the other
 * can read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public class CommunicationSettings
    {
        /// <summary>
        /// One record per Programmer element. It holds the type name, the name of the property that
        /// identifies the device, that property's value, and any further name/value properties.
        /// </summary>
        public struct ProgrammerIdentificationData
        {
            public string programmerType;
            public string programmerTypeID;
            public string programmerTypeValue;
            public StringDictionary programmerProperties;
        }

        /// <summary>
        /// Both ReadSettingsFile and WriteToSettingsFile join this name to
        /// SDKAppSettings.EngineeringSDKConfigPath(), so they work on the same file.
        /// </summary>
        private const string SETTINGS_XML_FILENAME = "CommunicationSettings.xml";

        /// <summary>
        /// CommunicationSettings - Static only class
        /// </summary>
        public CommunicationSettings()
        {
            // Do nothing
        }

        /// <summary>
        /// Use this method to retrieve a list of active programmers
        /// </summary>
        /// <returns></returns>
        public static ProgrammerHandle [] GetActiveProgrammers()
        {
            // A missing settings file gives an empty list here, and the method then returns an
            // empty array.
            List<ProgrammerIdentificationData> activeProgrammerList = ReadSettingsFile();
            List<ProgrammerHandle> programmerHandles = new List<ProgrammerHandle>();

            if (activeProgrammerList.Count > 0)
            {
                foreach (ProgrammerIdentificationData programmerInfo in activeProgrammerList)
                {
                    ProgrammerHandle currentHandle = null;

                    bool keyExists = false;
                    string defaultKey = "";

                    // Matching is on the exact, case-sensitive type string from the file's Type
                    // attribute. SetActiveProgrammers writes that string from the enum name, so
                    // HIPRO is stored as "HIPRO". Two cases each accept two spellings.
                    switch (programmerInfo.programmerType)
                    {
                        case "HIPRO":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("ComPort"))
                            {
                                keyExists = true;
                                defaultKey = "ComPort";
                            }
                            break;
                        case "Noahlink":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("Noahlink"))
                            {
                                keyExists = true;
                                defaultKey = "Noahlink";
                            }
                            break;
                        case "CompactFlash2":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("CompactFlash2"))
                            {
                                keyExists = true;
                                defaultKey = "CompactFlash2";
                            }
                            break;
                        case "USBWirelessProgrammer":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("USBWirelessProgrammer"))
                            {
                                keyExists = true;
                                defaultKey = "USBWirelessProgrammer";
                            }
                            break;
                        case "SpeedPortProgrammer":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("SpeedPortProgrammer"))
                            {
                                keyExists = true;
                                defaultKey = "SpeedPortProgrammer";
                            }
                            break;
                        case "CoreBluetoothProgrammer":
                        case "CBProgrammer":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("CoreBluetoothProgrammer"))
                            {
                                keyExists = true;
                                defaultKey = "Identifier";
                            }
                            break;
                        case "VirtualProgrammer":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("VirtualProgrammer"))
                            {
                                keyExists = true;
                                defaultKey = "VirtualProgrammer";
                            }
                            break;
                        case "BLEDualProgrammer":
                        case "BLEProgrammer":
                            currentHandle = ProgrammerHandleFactory.Create(programmerInfo);
                            if (currentHandle.Properties.ContainsKey("BLEDualProgrammer"))
                            {
                                keyExists = true;
                                defaultKey = "BLEDualProgrammer";
                            }
                            break;
                        default:
                            // One unrecognised type aborts the whole read, so the caller gets no
                            // handles at all. The exception carries the entry's type, ID and value
                            // for diagnosis.
                            EngineeringException SDKExcept = new EngineeringException("Unknown programmer type found");
                            SDKExcept.AdditionalInformation.Add("Programmer type: ", programmerInfo.programmerType);
                            SDKExcept.AdditionalInformation.Add("Programmer typeID: ", programmerInfo.programmerTypeID);
                            SDKExcept.AdditionalInformation.Add("Programmer typeValue: ", programmerInfo.programmerTypeValue);
                            throw SDKExcept;
                    }

                    // When the handle already has the key, the stored TypeValue replaces its
                    // value. For example, a HIPRO entry with TypeValue "COM3" leaves the handle's
                    // ComPort property as "COM3".
                    if (keyExists) { currentHandle.Properties[defaultKey] = programmerInfo.programmerTypeValue; }
                    else { currentHandle.Properties.Add(defaultKey, programmerInfo.programmerTypeValue); }

                    // Stored properties are applied after TypeValue, so an entry with the same key
                    // wins. StringDictionary hands back lowercased keys but looks them up ignoring
                    // case. So a stored Property "comport" = "COM4" overwrites the ComPort value
                    // "COM3" set just above, and the handle ends with "COM4".
                    if (programmerInfo.programmerProperties.Count > 0)
                    {
                        foreach (DictionaryEntry programmerProperty in programmerInfo.programmerProperties)
                        {
                            currentHandle.Properties[programmerProperty.Key.ToString()] = programmerProperty.Value.ToString();
                        }
                    }

                    if (null != currentHandle) { programmerHandles.Add(currentHandle); }
                }
            }

            return programmerHandles.ToArray();
        }

        /// <summary>
        /// Use this method to save a list of active programmers
        /// </summary>
        /// <param name="programmerHandles"></param>
        public static void SetActiveProgrammers(ProgrammerHandle[] programmerHandles)
        {
            // A null or empty array returns without touching the file, so a previously saved list
            // stays in place rather than being cleared.
            if (programmerHandles != null && programmerHandles.Length > 0)
            {
                List<ProgrammerIdentificationData> activeProgrammerList = new List<ProgrammerIdentificationData>();

                foreach (ProgrammerHandle programmerHandle in programmerHandles)
                {
                    ProgrammerIdentificationData currentProgrammer = new ProgrammerIdentificationData();

                    // don't /really/ need this anymore, not enough to display anyways when troubleshooting a broken settings xml
                    currentProgrammer.programmerType = programmerHandle.ProgrammerType.ToString();
                    // This shares the handle's own dictionary instead of copying it. Every handle
                    // property, including the identifying one, is later written out as a Property
                    // element.
                    currentProgrammer.programmerProperties = programmerHandle.Properties;

                    // Chooses the name of the property that identifies the device for each
                    // programmer type. That name is written as the TypeID attribute.
                    switch (programmerHandle.ProgrammerType)
                    {
                        case ProgrammerType.HIPRO:
                        case ProgrammerType.CompactFlash2:
                        case ProgrammerType.BLEProgrammer:
                            currentProgrammer.programmerTypeID = "Comport";
                            break;
                        case ProgrammerType.Noahlink:
                        case ProgrammerType.USBWirelessProgrammer:
                            currentProgrammer.programmerTypeID = "SerialNumber";
                            break;
                        case ProgrammerType.SpeedPortProgrammer:
                            currentProgrammer.programmerTypeID = "DevicePath";
                            break;
                        case ProgrammerType.CBProgrammer:
                            currentProgrammer.programmerTypeID = "Identifier";
                            break;
                        case ProgrammerType.VirtualProgrammer:
                            currentProgrammer.programmerTypeID = "SerialNumber";
                            break;
                        // Any other programmer type throws before WriteToSettingsFile runs, so a
                        // list containing one unsupported handle saves nothing.
                        default:
                            EngineeringException SDKExcept = new EngineeringException("Unknown programmer type found");
                            SDKExcept.AdditionalInformation.Add("Programmer type: ", programmerHandle.ProgrammerType.ToString());
                            throw SDKExcept;
                    }
                    // StringDictionary lookup ignores case, so the ID "Comport" finds a handle key
                    // stored as "ComPort". A HIPRO handle with ComPort = "COM3" therefore gets
                    // TypeValue "COM3".
                    currentProgrammer.programmerTypeValue = programmerHandle.Properties[currentProgrammer.programmerTypeID].ToString();

                    activeProgrammerList.Add(currentProgrammer);
                }

                WriteToSettingsFile(activeProgrammerList);
            }
        }

        /// <summary>
        /// Returns one record per Programmer element directly under the Programmers root, in
        /// document order. It returns an empty list when the file does not exist. Each element is
        /// read through its Type, TypeID and TypeValue attributes.
        /// </summary>
        private static List<ProgrammerIdentificationData> ReadSettingsFile()
        {
            List<ProgrammerIdentificationData> programmerList = new List<ProgrammerIdentificationData>();
            string path = Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), SETTINGS_XML_FILENAME);
            XmlDocument commSettingsDoc = new XmlDocument();

            if (File.Exists(path))
            {
                // read the file
                commSettingsDoc.Load(path);

                XmlNodeList programmerNodes = commSettingsDoc.SelectNodes("/Programmers/Programmer");
                foreach (XmlNode currentProgrammer in programmerNodes)
                {
                    ProgrammerIdentificationData programmerInfo = new ProgrammerIdentificationData();

                    // read the protocol
                    programmerInfo.programmerType = currentProgrammer.Attributes["Type"].Value;
                    programmerInfo.programmerTypeID = currentProgrammer.Attributes["TypeID"].Value;
                    programmerInfo.programmerTypeValue = currentProgrammer.Attributes["TypeValue"].Value;

                    programmerInfo.programmerProperties = new StringDictionary();
                    if (currentProgrammer.ChildNodes.Count > 0)
                    {
                        // Only Property children are read. Any other child nodes of a Programmer
                        // element are ignored.
                        XmlNodeList programmerProperties = currentProgrammer.SelectNodes("./Property");
                        foreach (XmlNode currentProperty in programmerProperties)
                        {
                            // StringDictionary.Add throws ArgumentException for a key it already
                            // holds, comparing without case. So two Property elements whose names
                            // differ only in case, or not at all, stop the read.
                            programmerInfo.programmerProperties.Add(currentProperty.Attributes["Name"].Value, currentProperty.Attributes["Value"].Value);
                        }
                    }

                    programmerList.Add(programmerInfo);
                }
            }

            return programmerList;
        }

        /// <summary>
        /// An empty list returns at once and leaves the file as it was. Otherwise the existing file
        /// is loaded, or an empty Programmers document is created when none exists.
        /// </summary>
        private static void WriteToSettingsFile(List<ProgrammerIdentificationData> programmersData)
        {
            if (programmersData.Count > 0)
            {
                string path = Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), SETTINGS_XML_FILENAME);
                XmlDocument commSettingsDoc = new XmlDocument();

                if (File.Exists(path))
                {
                    // read the file
                    commSettingsDoc.Load(path);
                }
                else
                {
                    // create the file
                    commSettingsDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Programmers></Programmers>");
                }

                // remove all current entries in settings file, as they will likely not be "found programmers" anymore
                XmlNode programmersNode = commSettingsDoc.SelectSingleNode("/Programmers");
                // RemoveAll drops every child and attribute of the Programmers element. The saved
                // file then holds exactly the list passed in: a replacement, not a merge.
                programmersNode.RemoveAll();

                // set the root element of the settings document
                XmlElement root = commSettingsDoc.DocumentElement;

                foreach (ProgrammerIdentificationData programmerData in programmersData)
                {
                    // Each record becomes a Programmer element with Type, TypeID and TypeValue
                    // attributes, plus one Property child per dictionary entry. A HIPRO handle
                    // with ComPort "COM3" is written as Type "HIPRO", TypeID "Comport", TypeValue
                    // "COM3", with a Property named "comport" whose value is "COM3".
                    XmlNode programmerNode = commSettingsDoc.CreateNode(XmlNodeType.Element, @"Programmer", "");

                    XmlAttribute programmerType = programmerNode.Attributes.Append(commSettingsDoc.CreateAttribute("Type"));
                    programmerType.Value = programmerData.programmerType;

                    XmlAttribute programmerTypeID = programmerNode.Attributes.Append(commSettingsDoc.CreateAttribute("TypeID"));
                    programmerTypeID.Value = programmerData.programmerTypeID;

                    XmlAttribute programmerTypeValue = programmerNode.Attributes.Append(commSettingsDoc.CreateAttribute("TypeValue"));
                    programmerTypeValue.Value = programmerData.programmerTypeValue;

                    if (programmerData.programmerProperties.Count > 0)
                    {
                        foreach (DictionaryEntry property in programmerData.programmerProperties)
                        {
                            XmlNode propertyNode = commSettingsDoc.CreateNode(XmlNodeType.Element, @"Property", "");

                            XmlAttribute propertyName = propertyNode.Attributes.Append(commSettingsDoc.CreateAttribute("Name"));
                            propertyName.Value = property.Key.ToString();

                            XmlAttribute propertyValue = propertyNode.Attributes.Append(commSettingsDoc.CreateAttribute("Value"));
                            propertyValue.Value = property.Value.ToString();

                            programmerNode.AppendChild(propertyNode);
                        }
                    }

                    root.AppendChild(programmerNode);
                }

                // Save overwrites the file at the same path that ReadSettingsFile loads, in the
                // shape it selects with "/Programmers/Programmer".
                commSettingsDoc.Save(path);
            }
        }
    }
}
