using System.Xml;
using System.IO;
using System.Reflection;
using Zenrovio.Dormerex;

//
// This configuration loader class allows the search-and-invoke-instance
// functionality to be encapsulated inside EngineLoader, which caches the
// provider interfaces for each product.
//

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Provides configuration information for a specific Best Fit assembly.
    /// </summary>
    public class BestFitConfigLoader : LateBoundConfigLoader
    {
        /// <summary>
        /// Initializes the Best Fit configuration.
        /// </summary>
        public BestFitConfigLoader() : 
            base(Path.Combine(SDKAppSettings.ConfigPath, CONFIG_FILE),
                    LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), CONFIG_XSD))
        {
            // Keeps the same folder that the config file path above was combined from, so later
            // lookups resolve against the SDK config directory.
            m_sSDKPath = SDKAppSettings.ConfigPath;
        }

        /// <summary>
        /// The configuration filename.
        /// </summary>
        public const string CONFIG_FILE = @"BestFit.config";

        /// <summary>
        /// The XML schema filename.
        /// </summary>
        public const string CONFIG_XSD = @"BestFit.xsd";

        /// <summary>
        /// The configuration group heading.
        /// </summary>
        public const string CONFIG_GROUP = @"BestFitAssemblies";

        /// <summary>
        /// The configuration item heading.
        /// </summary>
        public const string CONFIG_ITEM = @"BestFitAssembly";

        /// <summary>
        /// The configuration key name.
        /// </summary>
        public const string CONFIG_KEY = @"ProductFamilyID";

        /// <summary>
        /// Selects the first matching provider definition.
        /// </summary>
        public XmlElement SelectConfigEntry()
        {
            // Returns the first BestFitAssembly element under BestFitAssemblies that matches the
            // loader's keys, or whatever the base returns when nothing matches.
            return base.SelectConfigEntry(CONFIG_GROUP, CONFIG_ITEM, base.Keys);
        }
    }
}
