using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Specialized;
using Zenrovio.Dormerex;


namespace Zenrovio.Dormerex.Engineering.Data
{
	/// <summary>
	/// An instance of the DataConfigLoader class is responsible for managing a config file.
	/// </summary>
	///
	/// <remarks>
	/// *Requirements: GenericDataClasses.DataConfig-001
	/// </remarks>

    public class DataConfigLoader : LateBoundConfigLoader
    {

        #region Constants and Readonly Fields

        /// <summary>
        /// The name of the XML config file
        /// </summary>
        public const string CONFIG_FILE = "EngineeringData.Config";


        /// <summary>
        /// The name of the XML schema file
        /// </summary>

        public const string CONFIG_SCHEMA = "EngineeringData.xsd";


        /// <summary>
        /// Name of the root node in the config file.
        /// </summary>
        public const string CONFIG_ROOT_NAME = "EngineeringInterfaces";


        
        /// <summary>
        /// Name of a row in the config file
        /// </summary>
        public const string CONFIG_INTERFACE_ROW = "InterfaceRow";


        /// <summary>
        /// Name of the interface name in the config file
        /// </summary>
        public const string CONFIG_INTERFACENAME = "Name";

        /// <summary>
        /// Name of the OSName in the config file.
        /// </summary>
        public const string CONFIG_OSNAME = "OSName";


        /// <summary>
        /// The additional data
        /// </summary>
        private const string CONFIG_DATA = "AdditionalData";
       

        #endregion Constants and Readonly Fields

        #region Fields

        /// <summary>
        /// Private string to hold Data information.
        /// </summary>
        private string m_sAdditionalData = String.Empty;
        
        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DataConfigLoader class.
        /// </summary>
        public DataConfigLoader(string ConfigName, XmlSchema Schema)
            : base(Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(),ConfigName), Schema)
        {
            // store the default config path for Engineering SDK
            m_sSDKPath = SDKAppSettings.EngineeringSDKConfigPath();
        }

        /// <summary>
        /// Initializes a new instance of the DataConfigLoader class.
        /// </summary>
        /// 
        /// <remarks>
        /// Loads the schema from the SDK assembly
        /// </remarks>
        /// <param name="ConfigName">
        /// The name of the configuration file
        /// </param>
        /// <param name="SchemaName">
        /// The name of the configuration schema file.
        /// </param>
        public DataConfigLoader(string ConfigName, string SchemaName)
            : base(Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(),ConfigName), LocateEmbeddedSchema(Assembly.GetExecutingAssembly(), SchemaName))
        {
            // store the default config path for Engineering SDK
            m_sSDKPath = SDKAppSettings.EngineeringSDKConfigPath();
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// Gets the additional data.
        /// </summary>
        /// <value>A string with the additional data.</value>
        public string AdditionalData
        {
            // Holds the value read by the most recent SelectConfigEntry call, or String.Empty
            // before the first call.
            get { return this.m_sAdditionalData; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Searches the configuration.
        /// </summary>
        /// <param name="baseGroup">Base group interface.</param>
        /// <param name="baseItem">Base item interface.</param>
        /// <param name="Keys">Keys Collection.</param>
        /// <returns>The element with the found information.</returns>
        /// 
        /// <remarks>
        /// Overridden to get the third key to store as information context strings
        /// *Requirements: GenericDataClasses.DataConfig-001
        /// </remarks>
        public override XmlElement SelectConfigEntry(string baseGroup, string baseItem,
           NameValueCollection Keys)
        {
            // do the base find first
            XmlElement oElement = base.SelectConfigEntry(baseGroup, baseItem, Keys);

            // go grab the additional information context
            // we don't want to re-package this into the details by key because of the way the interface works
            if (oElement.Attributes[CONFIG_DATA] != null)
            {
                // The attribute value is taken as written, with no parsing; an attribute present
                // but empty yields an empty string here too.
                this.m_sAdditionalData = oElement.Attributes[CONFIG_DATA].Value;
            }
            else
            {
                // Cleared on every lookup so a value from an earlier entry never carries over to
                // an entry without the attribute.
                this.m_sAdditionalData = String.Empty;
            }

            // oElement is dereferenced above without a null check, so this override relies on the
            // base lookup returning an element or throwing.
            return oElement;

        }

        #endregion Public Methods
    }
}
