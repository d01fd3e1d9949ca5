/*
 * Loads a late-bound configuration checked against an XML schema, and remembers the AdditionalData
 * attribute of the entry it last selected. Both constructors pass the config name and a schema to
 * LateBoundConfigLoader: one takes a ready XmlSchema, the other finds a named embedded schema in
 * this assembly. Both then set m_sSDKPath from SDKAppSettings.ConfigPath. Callers run
 * SelectConfigEntry before reading SelectedAdditionalData.
 */
using System.Collections.Specialized;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public class AudiologyDataConfigLoader : LateBoundConfigLoader
    {
        public const string CONFIG_FILE = "";
        public const string CONFIG_SCHEMA = "AudiologyData.xsd";
        public const string CONFIG_ROOT_NAME = "AudiologyInterfaces";
        public const string CONFIG_INTERFACE_ROW = "InterfaceRow";
        public const string CONFIG_INTERFACENAME = "Name";
        public const string CONFIG_OSNAME = "OSName";
        /// <summary>
        /// Attribute name read from each row that SelectConfigEntry returns.
        /// </summary>
        private const string CONFIG_DATA = "AdditionalData";
        string m_sAdditionalData = string.Empty;

        public AudiologyDataConfigLoader(string ConfigName, XmlSchema Schema) : base(ConfigName, Schema)
        {
            m_sSDKPath = SDKAppSettings.ConfigPath;
        }
        //This constructor loads its schema from an embedded resource.
        public AudiologyDataConfigLoader(string ConfigName, string SchemaName) :
            base(ConfigName, LateBoundConfigLoader.LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), SchemaName))
        {
            m_sSDKPath = SDKAppSettings.ConfigPath;
        }

        public override XmlElement SelectConfigEntry(string baseGroup, string baseItem, NameValueCollection Keys)
        {
            XmlElement oRow = base.SelectConfigEntry(baseGroup, baseItem, Keys);

            // Reset to empty when the row lacks the attribute, so a value from an earlier
            // selection never carries over. If the base call returns null, this line throws.
            if (oRow.Attributes[CONFIG_DATA] != null)
                m_sAdditionalData = oRow.Attributes[CONFIG_DATA].Value;
            else
                m_sAdditionalData = string.Empty; 
            
            return oRow;
        }
        /// <summary>
        /// Empty until SelectConfigEntry runs; after that it reflects only the most recent
        /// selection.
        /// </summary>
        public string SelectedAdditionalData
        {
            get { return m_sAdditionalData; }
        }
        
    }

}
