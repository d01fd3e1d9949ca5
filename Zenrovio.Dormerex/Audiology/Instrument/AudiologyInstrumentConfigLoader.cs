/*
 * Reads the audiology instrument assembly configuration. The XML file sits under
 * SDKAppSettings.ConfigPath and is validated against an XSD embedded in this assembly.
 * SelectConfigEntry then looks up the matching item under the assemblies group using the inherited
 * Keys.
 */
using System.IO;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class AudiologyInstrumentConfigLoader : LateBoundConfigLoader
    {
        public const string CONFIG_FILE = "AudiologyInstrument.config";
        public const string CONFIG_XSD = "AudiologyInstrument.xsd";
        public const string CONFIG_GROUP = "AudiologyInstrumentAssemblies";
        public const string CONFIG_ITEM = "AudiologyInstrumentAssembly";
        public const string CONFIG_KEY = "ProductFamilyID";

        /// <summary>
        /// The file path is joined onto SDKAppSettings.ConfigPath, and the schema is found by
        /// resource name inside the executing assembly.
        /// </summary>
        public AudiologyInstrumentConfigLoader() : base(Path.Combine(SDKAppSettings.ConfigPath, CONFIG_FILE), LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), CONFIG_XSD))
        {
            // The same config directory is also kept in m_sSDKPath after the base constructor has
            // run.
            m_sSDKPath = SDKAppSettings.ConfigPath;
        }

        /// <summary>
        /// ConfigFile is relative to SDKAppSettings.ConfigPath, and SchemaName must name a resource
        /// embedded in this assembly.
        /// </summary>
        public AudiologyInstrumentConfigLoader(string ConfigFile, string SchemaName)
            : base(Path.Combine(SDKAppSettings.ConfigPath, ConfigFile), LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), SchemaName))
        {
            m_sSDKPath = SDKAppSettings.ConfigPath;
        }

        public System.Xml.XmlElement SelectConfigEntry()
        {
            // Passes this loader's group and item names with the inherited Keys. What comes back
            // when nothing matches is up to the base method.
            return base.SelectConfigEntry(CONFIG_GROUP, CONFIG_ITEM, Keys);
        }
    }
}
