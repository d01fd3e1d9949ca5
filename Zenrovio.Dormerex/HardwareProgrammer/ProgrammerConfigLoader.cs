using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.Globalization;
using System.Collections.Specialized;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerConfigLoader class.
    /// </summary>
    public class ProgrammerConfigLoader : LateBoundConfigLoader
    {
        /// <summary>
        /// The config file name.
        /// </summary>
        public const string ConfigFile = "Programmer.config";
        /// <summary>
        /// The config xsd name.
        /// </summary>
        public const string ConfigXsd = "Programmer.xsd";
        /// <summary>
        /// The config base group name.
        /// </summary>
        public const string BaseGroup = "Programmers";
        /// <summary>
        /// The programmer name.
        /// </summary>
        public const string BaseItem = "Programmer";
        /// <summary>
        /// Constant for the Key
        /// </summary>
        public const string KeyId = "Id";

        /// <summary>
        /// Specifies the config detector name.
        /// </summary>
        private const string CONFIG_DETECTOR = "DetectorClass";
        /// <summary>
        /// The config handle class.
        /// </summary>
        private const string CONFIG_HANDLE = "ProgrammerHandleClass";

        /// <summary>
        /// Name of the selected detector class.
        /// </summary>
        private string m_DetectorName = string.Empty;
        /// <summary>
        /// The handle name.
        /// </summary>
        private string m_HandleName = string.Empty;

        /// <summary>
        /// The ProgrammerConfigLoader constructor that takes the name
        /// of the configuration to open and the xml schema.
        /// </summary>
        /// <param name="ConfigName">The name of the config.</param>
        /// <param name="Schema">The xml schema.</param>
        public ProgrammerConfigLoader(string ConfigName, XmlSchema Schema)
            : base(Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), ConfigName), Schema)
        {
            // Loads from the SDK config folder and records that folder in the shared static path
            // used by the base loader.
            ProgrammerConfigLoader.m_sSDKPath = SDKAppSettings.EngineeringSDKConfigPath();

        }

        /// <summary>
        /// The ProgrammerConfigLoader constructor that takes the
        /// name of the config to open and the schema name to use.
        /// </summary>
        /// <param name="ConfigName">The name of the config.</param>
        /// <param name="SchemaName">The schema name.</param>
        public ProgrammerConfigLoader(string ConfigName, string SchemaName)
            : base(Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), ConfigName), LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), SchemaName))
        {
            // Same as the schema-object constructor but loads the schema embedded in this assembly
            // under SchemaName.
            ProgrammerConfigLoader.m_sSDKPath = SDKAppSettings.EngineeringSDKConfigPath();

        }

        /// <summary>
        /// The select config entries() method.
        /// </summary>
        /// <param name="baseGroup">The base group.</param>
        /// <param name="baseItem">The base item.</param>
        /// <returns></returns>
        public XmlNodeList SelectConfigEntries(string baseGroup, string baseItem)
        {
            // Builds a relative XPath such as "Programmers/Programmer", evaluated against the
            // document node.
            StringBuilder sbXPath = new StringBuilder();
            sbXPath.AppendFormat(CultureInfo.InvariantCulture, "{0}/{1}", baseGroup, baseItem);

            // Returns an empty list rather than null when nothing matches.
            return m_oDoc.SelectNodes(sbXPath.ToString());
        }

        /// <summary>
        /// Return the configuration case item node for the specified key, or null
        /// if no match found.
        /// </summary>
        /// <param name="baseGroup">Outer config file group of configuration file</param>
        /// <param name="baseItem">Inner config file node of configuration file</param>
        /// <param name="Keys">Collection of key/value pairs used to locate a specific config item node</param>
        /// <returns>XmlElement for the config item node, else <c>null</c> if not found</returns>
        public override XmlElement SelectConfigEntry(string baseGroup, string baseItem, NameValueCollection Keys)
        {
            XmlElement xmlNode = null;
            // A null result from the base lookup clears the selected names and is returned as is.
            xmlNode = base.SelectConfigEntry(baseGroup, baseItem, Keys);
            if (xmlNode == null)
            {
                m_DetectorName = string.Empty;
                m_HandleName = string.Empty;
                return null;
            }

            // Read the detector class element if there is one, otherwise clear it
            if (xmlNode.Attributes[CONFIG_DETECTOR] != null)
            {
                m_DetectorName = xmlNode.Attributes[CONFIG_DETECTOR].Value;
            }
            else
            {
                // Cleared on every lookup so a detector name from an earlier entry never leaks
                // into this one.
                m_DetectorName = string.Empty;
            }

            if (xmlNode.Attributes[CONFIG_HANDLE] != null)
            {
                m_HandleName = xmlNode.Attributes[CONFIG_HANDLE].Value;
            }
            else
            {
                // Cleared for the same reason as the detector name.
                m_HandleName = string.Empty;
            }
            return xmlNode;
        }

        /// <summary>
        /// The selected detector class property.
        /// </summary>
        public string SelectedDetectorClass
        {
            get
            {
                return m_DetectorName;
            }
        }

        /// <summary>
        /// The selected handle class property.
        /// </summary>
        public string SelectedHandleClass
        {
            get
            {
                return m_HandleName;
            }
        }

        /// <summary>
        /// Create the hardware detector implementation object from the current selected entry of
        /// the configuration loader, assuming that type exists.
        /// </summary>
        /// <returns>Hardware detector</returns>
        public object CreateDetectorObject()
        {
            // Uses the detector name from the latest SelectConfigEntry; call that first, or an
            // empty name is passed.
            return CreateObject(SelectedAssemblyName, m_DetectorName);
        }

        /// <summary>
        /// Create the programmer handle implementation object for the current selected entry of the
        /// configuration loader, assuming that type exists.
        /// </summary>
        /// <returns>Programmer type handle</returns>
        public object CreateHandleObject()
        {
            // Uses the handle class name from the latest SelectConfigEntry; empty if that entry
            // had none.
            return CreateObject(SelectedAssemblyName, m_HandleName);
        }



    }

}
