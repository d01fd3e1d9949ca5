#region

using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

using Zenrovio.Framework.Logging;

#endregion

namespace Zenrovio.Dormerex
{
    /// <summary>
    /// LateBoundConfigLoader loads and validates an existing config file and loads it, and finds a specified entry within the config.
    /// </summary>
    /// <remarks>
    /// LateBoundConfigLoader is used to found within the HIASDK and other classes to load override config files.  The LateBoundConfigLoader breaks a typical configuration file down into
    /// groups items and keys.  The form is set up as:
    /// 
    /// %lt;Group[@KeyName='KeyLookup'...]%gt;
    ///   %lt;Item [@KeyName='KeyLookup'...]%gt;
    ///   %lt;/Item%gt;
    /// %lt;/Group%gt;
    /// 
    /// The keys are optional, wild cards can be used by omitting the key for a lookup for example:
    /// To capture all data match data defining with a Group of HiaGroup use:
    ///     SelectConfigEntry("HiaGroup", "Data", keys); // keys should be null to omit the keyname.
    /// 
    /// To lookup an entry that defines a certian key you can use:
    ///  SelectConfigEntry("HiaGroup", "Compatibility", keys);  // keys = new NameVaueConnection("DeviceMMI","DW");
    /// 
    /// Then the contents of the Configuration element is llocated through specifing the version and used to extract an object.
    ///      "<Compatibility DeviceMMI="DW">
    //           <Version Release="1" Development="0" Assembly="TestIt" Class="TestIt.Testing" />
    //        </Compatibility>")
    ///  This allows the SelectSelectedObject() to later dynamically load "testit.dll" and create TestIt.Testing object.
    /// </remarks>
    public class LateBoundConfigLoader
    {
        /// <summary>
        /// Maximum number of schemas to cache
        /// </summary>
        const int _maxCacheSize = 10;

        #region IProvidesSelectedObject Members

        /// <summary>
        /// CreateSelectedObject after selecting an object instantiate an instance of the object and return it as a generic object
        /// </summary>
        /// <returns>an instantiated object generic object </returns>
        public object CreateSelectedObject()
        {
            // m_oDoc is set by every constructor, so this only fails when a subclass clears it.
            if (m_oDoc == null)
                throw new InvalidOperationException("Must call SelectConfigEntry first.");

            // Both names come from the last SelectConfigEntry; a miss there resets them to empty,
            // so this blocks creating an object from a stale selection.
            if (m_sAssemblyName == null || m_sClassName == null || m_sAssemblyName == String.Empty || m_sClassName == String.Empty)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Must call SelectConfigEntry first.  Missing Assembly Name and/or Class Name in config file '{0}'.",
                        m_configPath));
            }
            return CreateObject(m_sAssemblyName, m_sClassName);
        }

        #endregion

        #region IProvidesSDKPath Members

        /// <summary>
        /// SDK Path to the HIASDK the configuration file can be found
        /// </summary>
        public string SDKPath
        {
            // Set only: both constructors write it from the executing assembly's folder, and that
            // replaces the value shared by all loaders.
            set
            {
                // Take off the File Path
                if (value.StartsWith("file:///"))
                {
                    value = value.Substring(8);
                }
                else if (value.StartsWith(@"file:\"))
                {
                    value = value.Substring(6);
                }

                // A path that is not an existing folder is rejected before the static field is
                // touched, so the old value stays.
                if (!Directory.Exists(value)) throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid Path of '{0}'", value));

                m_sSDKPath = value;
            }
        }

        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// LateBoundConfigLoader Constructor
        /// </summary>
        /// <remarks>
        /// The LateBoundConfigLoader is a generic configuration loading object that loads one specific config file, validate it against a schema
        /// and locate a specified configuration entry, then load the object specified.
        /// <example>
        /// To lookup an entry that defines a certain key you can use:
        ///  SelectConfigEntry("HiaGroup", "Compatibility", keys);  // keys = new NameVaueConnection("DeviceMMI","DW");
        ///  
        /// Then the contents of the Configuration element is allocated through specifying the version and used to extract an object.
        ///      "<Compatibility DeviceMMI="DW">
        ///            <Version Release="1" Development="0" Assembly="TestIt" Class="TestIt.Testing" />
        ///        </Compatibility>")
        ///  This allows the SelectSelectedObject() to later dynamically load "testit.dll" and create an instance off TestIt.Testing object.
        ///  </example>
        /// </remarks>
        /// <param name="configPath">
        /// Path and file to the configuration file to be loaded into the loader.
        /// </param>
        /// <param name="schemaName">
        /// A Resource stream to a schema to validate the config file against.
        /// </param>
        /// <exception cref="System.Exception">
        /// An exception will be thrown if the schema is not found or the validation of the config file fails.
        /// </exception>
        public LateBoundConfigLoader(string configPath, string schemaName)
        {
            // CodeBase is a URI, so LocalPath is taken from it before the folder name is read.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            SDKPath = Path.GetDirectoryName(new Uri(executingAssembly.CodeBase).LocalPath);
            // Must run in this constructor so the schema resource is looked up in the assembly
            // that created the loader.
            Assembly callingAssembly = Assembly.GetCallingAssembly();

            StreamReader srSchema = null;
            try
            {
                // A schema name that is not found gives a null stream, the StreamReader then
                // throws, and the catch turns that into an ArgumentException.
                srSchema = new StreamReader(callingAssembly.GetManifestResourceStream(schemaName));
                XmlSchema schema = XmlSchema.Read(srSchema, null);

                LoadAndValidateConfig(configPath, schema);
            }
            catch (Exception ex)
            {
                // Every failure in the try, a bad config file included, comes out as this
                // schema-load message with the real error as the inner exception.
                throw new ArgumentException(
                        String.Format(CultureInfo.InvariantCulture, "Failed to load the schema '{0}' from the caller's resources.", schemaName),
                        ex);
            }
            finally
            {
                if (srSchema != null)
                    srSchema.Close();
            }
        }

        /// <summary>
        /// LateBoundConfigLoader Constructor
        /// </summary>
        /// <remarks>
        /// The LateBoundConfigLoader is a generic configuration loading object that loads one specific config file, validate it against a schema
        /// and locate a specified configuration entry, then load the object specified.e
        /// <example>
        /// To lookup an entry that defines a certain key you can use:
        ///  SelectConfigEntry("HiaGroup", "Compatibility", keys);  // keys = new NameVaueConnection("DeviceMMI","DW");
        /// 
        /// Then the contents of the Configuration element is allocated through specifying the version and used to extract an object.
        ///      "<Compatibility DeviceMMI="DW">
        ///            <Version Release="1" Development="0" Assembly="TestIt" Class="TestIt.Testing" />
        ///        </Compatibility>")
        ///  This allows the SelectSelectedObject() to later dynamically load "testit.dll" and create an instance off TestIt.Testing object.
        ///  </example>
        /// </remarks>
        /// <param name="configPath">
        /// Path and file to the configuration file to be loaded into the loader.
        /// </param>
        /// <param name="schema">
        /// An XMLSchema object to validate the input file against.
        /// </param>
        /// <exception cref="System.Exception">
        /// An exception will be thrown if the schema is not found or the validation of the config file fails.
        /// </exception>
        public LateBoundConfigLoader(string configPath, XmlSchema schema)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            SDKPath = Path.GetDirectoryName(new Uri(executingAssembly.CodeBase).LocalPath);

            LoadAndValidateConfig(configPath, schema);
        }

        /// <summary>
        /// Loads the configuration into a validating XmlDocument, the SDK configuration
        /// file is validated against an XMLSchema and an exception is thrown if the validation fails.
        /// </summary>
        /// <param name="configPath">Path to the config file</param>
        /// <param name="schema">An XMLSchema object to validate against.</param>
        /// <exception cref="System.Exception">
        /// Throws an exception if the validation fails.
        /// </exception>
        private void LoadAndValidateConfig(string configPath, XmlSchema schema)
        {
            // Pull and validate the Configuration Entry using the preferrred tagname/version
            if (!File.Exists(configPath))
                throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, "Could not find config file '{0}'.",
                        configPath));

            // The file exists check runs first, so a missing file gives FileNotFoundException and
            // not a wrapped load error.
            BasicLogManager.GetLogger(GetType()).Debug("LoadAndValidateConfig::ConfigPath: " + configPath);
			
            // The schema is passed to the reader, so the loaded document is checked
            // against it.
            // Loads that share one schema object run one at a time while the document is read.
            lock (schema)
            {
                XmlReader reader = ValidatingReader(configPath, schema);
                try
                {
                    // XmlDocument2 pulls in Import files once the main file is loaded, so the
                    // Import elements resolve against the config file's folder.
                    m_oDoc = new XmlDocument2();
                    m_oDoc.Schemas = new XmlSchemaSet();
                    m_oDoc.Load(reader, configPath);
                }
                catch (Exception ex)
                {
                    throw new HiaException(
                            String.Format(CultureInfo.InvariantCulture, "Failed to load config for file '{0}'.", configPath),
                            ex);
                }
                finally
                {
                    // Closed both on success and on failure, so the file is never left open.
                    reader.Close();
                }
            }
            // Set only after a load succeeds; it is used in later error messages.
            m_configPath = configPath;
        }

        /// <summary>
        /// Generates a validating reader that is hooked up to a schema if one is provided.
        /// </summary>
        /// <param name="configPath">Path of the configuration</param>
        /// <param name="schema">Schema to verify the configuration against or null.</param>
        /// <returns>An XmlReader on the Configuration</returns>
        /// <exception cref="HiaException">
        /// This exception is thrown if validation fails, and a validating reader can<p />
        /// not be returned.
        /// </exception>
        private static XmlReader ValidatingReader(string configPath, XmlSchema schema)
        {
            try
            {
                XmlReaderSettings settings = null;
                if (schema != null)
                {
                    settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, XmlResolver = null };
                    settings.Schemas.Add(schema);
                }
                // XmlResolver is null so that external entities and DTDs are not fetched while
                // reading.
                XmlReader textReader = new XmlTextReader(configPath) { XmlResolver = null };
                return settings == null ? textReader : XmlReader.Create(textReader, settings);
            }
            catch (Exception ex)
            {
                throw new HiaException(
                        String.Format(CultureInfo.InvariantCulture, "Validation Failed for the config file {0}",
                                configPath), ex);
            }
        }

        #endregion

        #region Properties

		/// <summary>
		/// ConfigDocument readon only property which returns a reference to the contained XmlDocument
		/// </summary>
        public XmlDocument2 ConfigDocument
        {
            get { return m_oDoc; }
        }

        /// <summary>
        /// SelectedAssemblyName provides the currently selected assembly that is being referenced.
        /// </summary>
        public string SelectedAssemblyName
        {
            get { return m_sAssemblyName; }
        }

        /// <summary>
        /// SelectedClassName provides the currently selected class that is being referenced.
        /// </summary>
        public string SelectedClassName
        {
            get { return m_sClassName; }
        }

        /// <summary>
        /// Keys provides a NameValueCollection that are optionally used to lookup entries in the configuraion.
        /// </summary>
        public NameValueCollection Keys
        {
            get { return m_oKeys; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// SelectConfigEntry selects an config entry based on the group, item and using the Keys used to construct object.
        /// </summary>
        /// <remarks>
        /// If a Keys is empty in the object loader the group and item are used to lookup the object, otherwise the keys and<p />
        /// the group and object are concatenated and used to lookup an entry in a configuration.
        /// </remarks>
        /// <param name="baseGroup">The configuration group to lookup in.</param>
        /// <param name="baseItem">The next level of grouping the user wants to find.</param>
        /// <returns>An XmlNode which is the XmlNode connected to the config entry.</returns>
        public virtual XmlElement SelectConfigEntry(string baseGroup, string baseItem)
        {
            // Uses the loader's own Keys collection, which starts empty, so with no keys added
            // this matches on group and item only.
            return SelectConfigEntry(baseGroup, baseItem, m_oKeys);
        }

        /// <summary>
        /// SelectConfigEntry selects an config entry based on the group, item and keys.
        /// </summary>
        /// <remarks>
        /// If a Keys is empty in the object loader the group and item are used to lookup the object, otherwise the keys and<p/>
        /// the group and object are concatenated and used to lookup an entry in a configuration.
        /// </remarks>
        /// <param name="baseGroup">The configuration group to lookup in.</param>
        /// <param name="baseItem">The next level of grouping the user wants to find.</param>
        /// <param name="keys">the keys</param>
        /// <returns>An XmlNode which is the XmlNode connected to the config entry.</returns>
        public virtual XmlElement SelectConfigEntry(string baseGroup, string baseItem, NameValueCollection keys)
        {
            // With several matches only the first is used; the rest are ignored.
            XmlNodeList matches = SelectConfigEntries(baseGroup, baseItem, keys);
            XmlElement xnRet = null;

            if (matches.Count > 0)
            {
                if(matches[0].NodeType == XmlNodeType.Element)
                {
                    xnRet = (XmlElement)matches[0];
                    // A missing attribute leaves the old name as it was, so a new match without
                    // Assembly keeps the one from the last selection.
                    if (xnRet.Attributes[CONFIG_ASSEMBLY] != null)
						m_sAssemblyName = xnRet.Attributes[CONFIG_ASSEMBLY].Value;

                    if (xnRet.Attributes[CONFIG_CLASS] != null)
                        m_sClassName = xnRet.Attributes[CONFIG_CLASS].Value;
                }
                else
                {
                    // A first match that is not an element clears both names, so
                    // CreateSelectedObject then refuses to run.
                    m_sAssemblyName = string.Empty;
                    m_sClassName = string.Empty;
                }
            }
            else
            {
                m_sAssemblyName = string.Empty;
                m_sClassName = string.Empty;
            }

            return xnRet;
        }

        /// <summary>
        /// This method returns an XmlNodeList with entries that match the group, item and key lookup.
        /// </summary>
        /// <param name="baseGroup">Group to find</param>
        /// <param name="baseItem">Item to find</param>
        /// <param name="keys">A Key Lookup</param>
        /// <returns>An XmlNodeList with matches of the query.</returns>
        public virtual XmlNodeList SelectConfigEntries(string baseGroup, string baseItem, NameValueCollection keys)
        {
            var configString = new System.Text.StringBuilder();
            // Makes an XPath relative to the document node; "HiaGroup/Data" with no keys matches
            // every Data under a root HiaGroup.
            configString.AppendFormat(CultureInfo.InvariantCulture, "{0}/{1}", baseGroup, baseItem);

            if(keys != null)
            {
                foreach (string key in keys.AllKeys)
                {
                    // Each key becomes an attribute test, so DeviceMMI=DW gives
                    // "[@DeviceMMI='DW']". A value holding a single quote breaks the expression.
                    configString.AppendFormat(CultureInfo.InvariantCulture, "[@{0}='{1}']", key, keys[key]);
                }
            }
            // Throws XPathException when the built path is not valid XPath.
            return m_oDoc.SelectNodes(configString.ToString());
        }

        /// <summary>
        /// CreateObject instantiates a local copy of the object as described by the AssemblyName and ClassName
        /// as defined in the configuration file.
        /// </summary>
        /// <param name="assemblyName">Assembly to load name</param>
        /// <param name="className">ClassName within that assembly.</param>
        /// <returns>the object that is instantiated from the assembly name and class name.</returns>
        public static object CreateObject(string assemblyName, string className)
        {
            if (assemblyName == null || className == null || assemblyName == String.Empty || className == String.Empty)
            {
                throw new ArgumentException("Assembly Name and Class Name can't be null or an empty string");
            }


            // Stays empty, so the failure message below never names the assembly.
            string localFile = String.Empty;

            // Called outside the try, so a load failure comes out as the framework's own exception
            // and not as MissingMemberException.
            Assembly oAssembly = Assembly.Load(assemblyName);

            object oRetObject;
            try
            {
                // CreateInstance returns null and does not throw when the class name is not found,
                // so a null result has to be checked by the caller.
                oRetObject = oAssembly.CreateInstance(className);
            }
            catch (Exception ex)
            {
                throw new MissingMemberException(
                        String.Format(CultureInfo.InvariantCulture,
                                "Failed to instantiate class '{0}' in assembly '{1}' because of the following error:  {2}", className,
                                localFile, ex.Message), ex);
            }

            return oRetObject;
        }

        /// <summary>
        /// Loads an embedded schema for a given assembly, overridable to allow more tightly bound schema/version
        /// control.
        /// </summary>
        public static XmlSchema LocateEmbeddedSchema(string schemaName)
        {
            string schemaUri = String.Empty;
            var asCaller = Assembly.GetCallingAssembly();

            foreach (string resourceName in asCaller.GetManifestResourceNames())
            {
                // Case-insensitive suffix match on resource names, which carry a namespace prefix;
                // the first match wins, so a short name can match more than one resource.
                if (resourceName.ToUpper(CultureInfo.InvariantCulture).EndsWith(schemaName.ToUpper(CultureInfo.InvariantCulture)))
                {
                    schemaUri = resourceName;
                    break;
                }
            }

            if (schemaUri == String.Empty)
            {
                throw new HiaException(
                        String.Format(CultureInfo.InvariantCulture, "Schema {0} is not available in the assembly {1}", schemaName,
                                asCaller.GetName()));
            }

            StreamReader srSchema = null;
            XmlSchema schema = null;
            try
            {
                // A null stream from GetManifestResourceStream makes the StreamReader throw, which
                // is reported as a failed schema load.
                srSchema = new StreamReader(asCaller.GetManifestResourceStream(schemaUri));
            }
            catch (Exception ex)
            {
                throw new HiaException(
                        String.Format(CultureInfo.InvariantCulture, "Failed to load the schema '{0}' from the caller's resources.", schemaName),
                        ex);
            }

            // A parse error thrown here leaves srSchema open, because Close only runs on success.
            schema = XmlSchema.Read(srSchema, null);
            srSchema.Close();

            return schema;
        }

        /// <summary>
        /// Loads a Schema from a Resource hosted within the calling module.
        /// </summary>
		/// <param name="assembly">The assembly from which the schema will be loaded.</param>
		/// <param name="schemaName">The name of the schema.</param>
        /// <remarks>This method caches the loaded schema for reuse.</remarks>
        public static XmlSchema LocateEmbeddedSchema(Assembly assembly, string schemaName)
        {
            // The key holds the assembly's full name so that same-named schemas in different
            // assemblies do not clash.
            string key = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", assembly.FullName, schemaName);

            var schema = (XmlSchema)null;
            // The lock covers only the lookup; two threads can both miss, both read the schema,
            // and the second write wins, which gives the same result either way.
            lock (_schemaCache.SyncRoot)
            {
                schema = _schemaCache[key] as XmlSchema;
            }
            if (schema != null)
            {
                return schema;
            }

			var schemaUri = string.Empty;
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.ToUpper(CultureInfo.InvariantCulture).EndsWith(schemaName.ToUpper(CultureInfo.InvariantCulture)))
                {
                    schemaUri = resourceName;
                    break;
                }
            }

            if (schemaUri == string.Empty)
            {
                throw new HiaException(
                        string.Format(CultureInfo.InvariantCulture, "Schema {0} is not available in the assembly {1}", schemaName,
                                assembly.GetName()));
            }

            var srSchema = (StreamReader)null;
            try
			{
				srSchema = new StreamReader(assembly.GetManifestResourceStream(schemaUri));
            }
            catch (Exception ex)
            {
                throw new HiaException(
						string.Format(CultureInfo.InvariantCulture, "Failed to load the schema '{0}' from the resource.", schemaName),
                        ex);
            }

            schema = XmlSchema.Read(srSchema, null);
            lock (_schemaCache.SyncRoot)
            {
                // When full, the whole cache is dropped and not just the oldest entry; the 11th
                // distinct schema empties it and then starts it again.
                if (_schemaCache.Count >= _maxCacheSize)
                {
                    _schemaCache.Clear();
                }
                _schemaCache[key] = schema;
            }

            srSchema.Close();

            return schema;
        }


        private static void ValidationEventHandle(object sender, ValidationEventArgs args)
        {
        }

        #endregion

		/// <summary>
		/// This path the HiaSDK base directory
		/// </summary>
        protected static string m_sSDKPath = String.Empty;
		/// <summary>
		/// Base path to where the HIASDK assemblies (or packages) are found
		/// </summary>
        protected static string m_sSDKAssemblyPath = String.Empty;

        #region Fields

        private string m_configPath = String.Empty;
        /// <summary>
        /// the name of the assembly that was lookd up.
        /// </summary>
        protected string m_sAssemblyName = String.Empty;
        /// <summary>
        /// the name of the class that was looked up.
        /// </summary>
        protected string m_sClassName = String.Empty;

        /// <summary>
        /// The Loaded configuration document
        /// </summary>
        protected XmlDocument2 m_oDoc;
        /// <summary>
        /// The name value collection of keys that can be optionally used to lookup config entries
        /// </summary>
        protected NameValueCollection m_oKeys = new NameValueCollection();

        /// <summary>
        /// ListDictionary is searched in a straight line, which stays cheap because the cache never
        /// holds more than 10 entries.
        /// </summary>
        private static ListDictionary _schemaCache = new ListDictionary();

        /// <summary>
        /// This fallback assembly used if a configuration fails to read the entry.
        /// </summary>
		/// <value>The fallback assembly.</value>
		public static Assembly FallbackAssembly
		{
			get;
			set;
		}

        /// <summary>
        /// CONFIG_ASSEMBLY constant that is used to lookup Assembly in the config.
        /// This is not part of a schema definition, but used to lookup defaults
        /// if versions can't be found.
        /// </summary>
        protected const string CONFIG_ASSEMBLY = "Assembly";

        /// <summary>
        /// CONFIG_CLASS constant that is used to lookup Class in the config.
        /// This is not part of a schema definition, but used to lookup defaults
        /// if version can't be found.
        /// </summary>
        protected const string CONFIG_CLASS = "Class";

        #endregion Fields
    }
}
