/*
 * Creates firmware protocol objects by mapping a numeric protocol ID to an assembly file and class
 * name read from FirmwareProtocol.config in the SDK configuration folder, then instantiating that
 * class by late binding. The programmer-aware Create parses the programmer handle to choose
 * between a local instance and one built by a remote factory method. That method is found by
 * reflection on the first remote use and cached in static fields. Both ID-based Create methods
 * stamp the new protocol with its ID, and the programmer-aware one also hands it the programmer.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Zenrovio.Dormerex.HardwareProgrammer;

using System.IO;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Firmware Protocol Factory Class
    /// </summary>
    public class FirmwareProtocolFactory
    {
        /// <summary>
        /// Process-wide cache for the remote factory, filled by LoadRemoteAssembly and shared by
        /// every remote Create call.
        /// </summary>
        private static Assembly _remoteAssembly = null;
        /// <summary>
        /// Set only after the assembly load and method lookup complete without an exception, so a
        /// failed load leaves it false and the next remote Create tries again.
        /// </summary>
        private static bool _remoteAssemblyLoaded = false;
        private static MethodInfo _createRemoteProtocolMethod = null;

        /// <summary>
        /// Creates the specified platform code.
        /// </summary>
        /// <param name="platformCode">The platform code.</param>
        /// <returns></returns>
        public static IFirmwareProtocol Create(byte platformCode)
        {
            // Only platform code 0 maps to a protocol; every other code yields null, so callers
            // must check the result.
            if (platformCode == 0)
            {
                return new NullFirmwareProtocol();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the specified firmware protocol ID.
        /// </summary>
        /// <param name="firmwareProtocolID">The firmware protocol ID.</param>
        /// <returns></returns>
        public static IFirmwareProtocol Create(int firmwareProtocolID)
        {
            string nameSpace = "";
            // The ID becomes attribute text with the invariant culture, so 42 matches Id="42" in
            // any locale; the out value receives the Class attribute.
            string firmwareAssembly = GetFirmwareProtocolAssembly(Convert.ToString(firmwareProtocolID, CultureInfo.InvariantCulture), out nameSpace);
            
            // The config entry gives only a file name, which is resolved against the SDK
            // configuration folder before loading.
            firmwareAssembly = System.IO.Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), firmwareAssembly);

            // Create the target firmware library.
            IFirmwareProtocol firmware = (IFirmwareProtocol)LateBoundConfigLoader.CreateObject(firmwareAssembly, nameSpace);

            // A null from the loader is returned unchanged, with no identifier set.
            if (firmware != null)
            {
                firmware.ProtocolIdentifier = firmwareProtocolID;
            }

            return firmware;
        }

        /// <summary>
        /// Creates a firmware implementation based on the specified Firmware Id and Programmer Handle which is used to determine local/remote.
        /// </summary>
        /// <param name="firmwareProtocolID">Id of the firmware.</param>
        /// <param name="ProgrammerHandle">The programmer handle.</param>
        /// <returns></returns>
        public static IFirmwareProtocol Create(int firmwareProtocolID, IProgrammer ProgrammerHandle)
        {
            // The handle is parsed only to learn whether the programmer is remote.
            ProgrammerHandleInfo handleInfo = ProgrammerHandleParser.ParseHandle(ProgrammerHandle.Handle);
            string typeName = string.Empty;

            // This lookup may pick the WirelessClass entry instead of Class, depending on the
            // programmer.
            string firmwareAssembly = GetFirmwareProtocolAssembly(Convert.ToString(firmwareProtocolID, CultureInfo.InvariantCulture), ProgrammerHandle, out typeName);

            IFirmwareProtocol firmware = null;

            if (handleInfo.IsRemote)
            {
                if (!_remoteAssemblyLoaded)
                {
                    LoadRemoteAssembly();
                }

                // The remote factory is invoked statically with the file name as read from the
                // config and the class name as its two arguments.
                firmware = (IFirmwareProtocol)_createRemoteProtocolMethod.Invoke(null, new string[] { firmwareAssembly, typeName});
            }
            else
            {
                // Create an instance of the local protocol class.
                firmware = (IFirmwareProtocol)LateBoundConfigLoader.CreateObject(firmwareAssembly, typeName);
            }

            if (firmware != null)
            {
                firmware.ProtocolIdentifier = firmwareProtocolID;
                // With the base SetProgrammer, this sets the value that
                // FirmwareProtocolBase.Programmer returns; left unset, that property throws
                // ProgrammerHandleException.
                firmware.SetProgrammer(ProgrammerHandle);
            }
            return firmware;
        }
        private static void LoadRemoteAssembly()
        {
            try
            {
                // The assembly has a fixed file name in the SDK configuration folder; a missing
                // file throws here and is swallowed below.
                _remoteAssembly = Assembly.LoadFrom(SDKAppSettings.EngineeringSDKConfigPath()+"\\Zenrovio.Dormerex.Engineering.FirmwareCommunications.Remote.dll");

                Type factoryType = _remoteAssembly.GetType("Zenrovio.Dormerex.Engineering.FirmwareCommunications.Remote.RemoteFirmwareProtocolFactory");

                // DeclaredOnly limits the lookup to a public static Create declared on the factory
                // type itself.
                _createRemoteProtocolMethod = factoryType.GetMethod("Create", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            }
            catch
            {
                // ignore all exceptions like FileNotFound
                return;
            }

            _remoteAssemblyLoaded = true;
        }

        /// <summary>
        /// Gets the firmware protocol assembly.
        /// </summary>
        /// <param name="hybridId">The hybrid id.</param>
        /// <returns></returns>
        public static string GetFirmwareProtocolAssembly(string hybridId, out string nameSpace)
        {
            string sAssemblyName = "";
            nameSpace = "";



            // The config file is read and parsed again on every lookup; nothing is cached.
            XmlElement rootElement = GetRootXmlElement(SDKAppSettings.EngineeringSDKConfigPath()+"\\FirmwareProtocol.config");

            if (rootElement.HasChildNodes)
            {
                // GetElementsByTagName searches all descendants, not only direct children, and the
                // loop stops at the first HybridFamily whose Id matches.
                XmlNodeList termsList = rootElement.GetElementsByTagName("HybridFamily");
                for (int i = 0; i < termsList.Count; i++)
                {
                    XmlNode subElement = termsList[i];

                    try
                    {
                        XmlAttribute validateId = ((XmlAttribute)subElement.Attributes.GetNamedItem("Id"));

                        if (validateId != null && validateId.Value == hybridId)
                        {
                            // If Assembly is present but Class is missing, the
                            // NullReferenceException is caught after the assembly name is already
                            // set. The scan then continues, and without a later match the method
                            // returns that name with an empty class name.
                            sAssemblyName = subElement.Attributes["Assembly"].Value;
                            nameSpace = subElement.Attributes["Class"].Value;
                            break;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Do nothing, no match on ID.
                    }
                }
            }

            // Verify an assembly was located.
            if (sAssemblyName.Length < 1)
            {
                throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Unable to locate the name of the Firmware dll name for HybridID={0}.", hybridId));
            }

            return sAssemblyName;
        }

        /// <summary>
        /// Gets the firmware protocol assembly.
        /// </summary>
        /// <param name="hybridId">The hybrid id.</param>
        /// <returns></returns>
        public static string GetFirmwareProtocolAssembly(string hybridId, IProgrammer ProgrammerHandle, out string nameSpace)
        {
            string sAssemblyName = "";
            nameSpace = "";

            XmlElement rootElement = GetRootXmlElement(SDKAppSettings.EngineeringSDKConfigPath()+"\\FirmwareProtocol.config");

            if (rootElement.HasChildNodes)
            {
                XmlNodeList termsList = rootElement.GetElementsByTagName("HybridFamily");
                for (int i = 0; i < termsList.Count; i++)
                {
                    XmlNode subElement = termsList[i];

                    try
                    {
                        XmlAttribute validateId = ((XmlAttribute)subElement.Attributes.GetNamedItem("Id"));

                        if (validateId != null && validateId.Value == hybridId)
                        {
                            sAssemblyName = subElement.Attributes["Assembly"].Value;
                            // A non-null wireless command set from the programmer selects
                            // WirelessClass; if that attribute is absent, the exception is
                            // swallowed and nameSpace stays empty.
                            if (ProgrammerHandle.GetWirelessCommands() != null)
                            {
                                try
                                {
                                    nameSpace = subElement.Attributes["WirelessClass"].Value;
                                }
                                catch(Exception)
                                {
                                } 
                            }

                            // Falls back to Class whenever no wireless class was taken.
                            if (nameSpace.Length < 1)
                            {
                                nameSpace = subElement.Attributes["Class"].Value;
                            }
                            
                            break;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Do nothing, no match on ID.
                    }
                }
            }

            // Verify an assembly was located.
            if (sAssemblyName.Length < 1)
            {
                // Unlike the other overload, an unmatched ID raises HybridIdNotFoundException
                // rather than EngineeringException.
                throw new HybridIdNotFoundException(string.Format(CultureInfo.InvariantCulture, "Unable to locate the name of the Firmware dll name for HybridID={0}.", hybridId));
            }

            return sAssemblyName;
        }

        private static XmlElement GetRootXmlElement(string fileRef)
        {
            // Create XML document.
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = false;
            // Null resolvers on both the document and the reader stop the parser from fetching
            // external DTDs or entities referenced by the config file.
            document.XmlResolver = null;

            // Load configuration file.
            XmlTextReader reader = new XmlTextReader(fileRef);
            reader.XmlResolver = null;
            document.Load(reader);
            // The reader is closed once the document has loaded, releasing the file, and the
            // returned root element stays usable.
            reader.Close();

            return document.DocumentElement;
        }
    }
}
