namespace Zenrovio.Framework.IO
{
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Schema;
	using System.Reflection;
	using System;
	using System.Globalization;
	using System.IO;

	/// <summary>
	/// Convenience class to load Xml files from embedded resources.  Path should be relative to app
	/// root namespace.  Example loading an xml file: Build Action: 'Embedded Resource'
	/// """
	///    XmlDocument doc;
	///    XmlNamespaceManager nsmgr;
	///    doc = XmlLoader.LoadXmlFile("ParserApp.Infrastructure.CueResponses.xml", out nsmgr);
	///    foreach (XmlNode xmlNode in doc.SelectNodes("/def:Responses/def:Response", nsmgr))
	///        Console.WriteLine(xmlNode.Attributes.GetNamedItem("Type").Value);
	/// """
	/// 
	/// Example with schema: Build Actions both set to: 'Embedded Resource'
	/// """
	///    XmlDocument doc;
	///    XmlNamespaceManager nsmgr;
	///    // Load with schema
	///    doc = XmlLoader.LoadXmlFile("UnitTest.Infrastructure.TestXml.xml",
	///                                null, XmlConstants.XmlMeasureKeyVersionNamespace, out nsmgr);
	///    foreach (XmlNode xmlNode in doc.SelectNodes("/def:TestSpec/def:TestStep", nsmgr))
	///        Console.WriteLine(xmlNode.Attributes.GetNamedItem("TestDescr").Value);
	/// """
	/// 
	/// Xml X Path and Case Insensitivity
	/// In xml 1.0, xml is case sensitive.  Use XmlXPathCaseInsensitiveMatch to construct an xpath snippet.
	/// Example: xpath: "/Measure" 
	/// would become: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='" + XmlXPathCaseInsensitiveMatch("Measure", 0) + "']";
	/// result: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='translate("Measure","abcdefghijklmnopqrstuvwxyz","ABCDEFGHIJKLMNOPQRSTUVWXYZ")']"
	/// </summary>
	public static class XmlLoader
	{
		/// <summary>
		/// Load xml file from embedded resource of calling assembly
		/// </summary>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
		public static XmlDocument LoadXmlFile( string xmlFilename, out XmlNamespaceManager nsMgr )
		{
			// GetCallingAssembly is taken here, in the public overload, so that the caller's
			// assembly is searched rather than this library's. Routing this call through another
			// helper would change which assembly that is.
			return LoadXmlFile(Assembly.GetCallingAssembly(), xmlFilename, out nsMgr);
		}
		/// <summary>
		/// Load xml file from embedded resource of calling assembly
		/// </summary>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
        public static XDocument LoadXmlFile(string xmlFilename, out XNamespace nsMgr)
        {
            // The calling assembly is captured at the public entry point for the same reason as
            // the XmlDocument overload.
            return LoadXmlFile(Assembly.GetCallingAssembly(), xmlFilename, out nsMgr);
        }
		/// <summary>
		/// Load xml file from embedded resource of a containing assembly
		/// </summary>
		/// <param name="xmlContainingAssembly">Assembly containing the xml</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
		public static XmlDocument LoadXmlFile(Assembly xmlContainingAssembly, string xmlFilename, out XmlNamespaceManager nsMgr)
		{
			return LoadXmlFile(xmlContainingAssembly, xmlFilename, null, null, out nsMgr);
		}
		/// <summary>
		/// Load xml file from embedded resource of a containing assembly
		/// </summary>
		/// <param name="xmlContainingAssembly">Assembly containing the xml</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
        public static XDocument LoadXmlFile(Assembly xmlContainingAssembly, string xmlFilename, out XNamespace nsMgr)
        {
            return LoadXmlFile(xmlContainingAssembly, xmlFilename, null, null, out nsMgr);
        }
		/// <summary>
		/// Load xml file from embedded resource of calling assembly
		/// </summary>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
		public static XmlDocument LoadXmlFile(string xmlFilename, string schemaFilename, string schemaNamespace, out XmlNamespaceManager nsMgr)
		{
			return LoadXmlFile(Assembly.GetCallingAssembly(), xmlFilename, schemaFilename, schemaNamespace, out nsMgr);
		}
		/// <summary>
		/// Load xml file from embedded resource of calling assembly
		/// </summary>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
        public static XDocument LoadXmlFile(string xmlFilename, string schemaFilename, string schemaNamespace, out XNamespace nsMgr)
        {
            return LoadXmlFile(Assembly.GetCallingAssembly(), xmlFilename, schemaFilename, schemaNamespace, out nsMgr);
        }
		/// <summary>
		/// Load xml file from an embedded resource in a containing assembly.
		/// </summary>
		/// <param name="containingAssembly">Assembly containing both the Xml file and schema file.</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
		public static XmlDocument LoadXmlFile(Assembly containingAssembly, string xmlFilename, string schemaFilename, string schemaNamespace, out XmlNamespaceManager nsMgr)
		{
			return LoadXmlFile(containingAssembly, xmlFilename, containingAssembly, schemaFilename, schemaNamespace, out nsMgr);
		}
		/// <summary>
		/// Load xml file from an embedded resource in a containing assembly.
		/// </summary>
		/// <param name="containingAssembly">Assembly containing both the Xml file and schema file.</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
        public static XDocument LoadXmlFile(Assembly containingAssembly, string xmlFilename, string schemaFilename, string schemaNamespace, out XNamespace nsMgr)
        {
            return LoadXmlFile(containingAssembly, xmlFilename, containingAssembly, schemaFilename, schemaNamespace, out nsMgr);
        }
		/// <summary>
		/// Load xml file from an embedded resource in a containing assembly.
        /// </summary>
		/// <param name="xmlContainingAssembly">Assembly containing the Xml file.</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="xsdContainingAssembly">Assembly containing the schema file.</param>
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
		public static XmlDocument LoadXmlFile(Assembly xmlContainingAssembly, string xmlFilename, Assembly xsdContainingAssembly, string schemaFilename, string schemaNamespace, out XmlNamespaceManager nsMgr)
		{
			// Load resource
			XmlDocument doc = new XmlDocument(); // Create the XmlDocument.
			using (Stream xmlStrm = ResourceLoader.GetResource(xmlContainingAssembly, xmlFilename))
			using (XmlTextReader reader = new XmlTextReader(xmlStrm))
			{
				// Clearing the resolver stops the reader from fetching external DTDs or entities
				// while loading, so the resource is parsed from its own bytes alone.
				reader.XmlResolver = null;
				// Optionally load schema and set up namespace manager
				if (schemaFilename != null)
				{
					using (Stream schemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, schemaFilename))
					{
						// Set up reader with schema
						XmlReaderSettings settings = new XmlReaderSettings();
						// Without ValidationType.Schema the schemas in the set would be ignored
						// and the document loaded unchecked.
						settings.ValidationType = ValidationType.Schema;
                        new XmlSchemaSet();
				        // A null handler means any error in reading the schema itself throws at
				        // once.
				        XmlSchema xmlSchema = XmlSchema.Read(schemaStrm, null);
                        // handle any referenced schemas, for some reason XML infrastructure wires in
                        // embedded resources
                        foreach (XmlSchemaObject obj in xmlSchema.Includes)
                        {
                            XmlSchemaImport xmlSchemaImport = obj as XmlSchemaImport;
                            XmlSchemaInclude xmlSchemaInclude = obj as XmlSchemaInclude;
                            if (xmlSchemaImport != null)
                            {
                                // Only the file name part of the schema location is kept, so
                                // "../common/Types.xsd" looks up "Types.xsd" in the schema
                                // assembly; imported schemas must therefore live in that assembly
                                // under the name passed to GetResource.
                                using (Stream importedSchemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, Path.GetFileName(xmlSchemaImport.SchemaLocation)))
                                {
                                    // A missing resource throws here instead of failing later
                                    // inside XmlSchema.Read with a less useful message.
                                    if (importedSchemaStrm == null)
                                        throw new NullReferenceException("Unable to load imported schema");
                                    settings.Schemas.Add(XmlSchema.Read(importedSchemaStrm, null));
                                    // The location is blanked after the imported schema is added
                                    // directly, so that when the set is compiled it does not try
                                    // to resolve the original path as a file or URI; the resource
                                    // copy stands in for it.
                                    xmlSchemaImport.SchemaLocation = string.Empty;
                                }
                            }
                            else if (xmlSchemaInclude != null)
                            {
                                // Only the file name is used for the lookup, as with imports, so
                                // included schemas must sit in the schema assembly.
                                using (Stream includedSchemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, Path.GetFileName(xmlSchemaInclude.SchemaLocation)))
                                {
                                    if (includedSchemaStrm == null)
                                        throw new NullReferenceException("Unable to load included schema");
                                    settings.Schemas.Add(XmlSchema.Read(includedSchemaStrm, null));
                                    // Same as for imports: the included schema is already in the
                                    // set, and an empty location keeps compilation from resolving
                                    // the path again.
                                    xmlSchemaInclude.SchemaLocation = string.Empty;
                                }
                            }
                        }
                        // The main schema is added after its imports and includes so that the
                        // types it references are already in the set.
                        settings.Schemas.Add(xmlSchema);

						// Validation wraps the plain reader, so the resolver setting above still
						// applies. There is no validation event handler, so the first schema error
						// is thrown out of doc.Load.
						XmlReader readerWithSchema = XmlReader.Create(reader, settings);

						// Load
						doc.Load(readerWithSchema);
					}
				}
				else
				{
					// Load
					doc.Load(reader);
				}
			}

			// Setup namespace manager
			if (schemaNamespace != null)
			{
                // The manager shares the document's name table, so prefixes resolve against the
                // same atomised names that SelectNodes uses.
                nsMgr = new XmlNamespaceManager(doc.NameTable);
				// Queries must use the "def" prefix for the schema namespace, for example
				// "/def:Responses/def:Response". XPath 1.0 has no default namespace, so a bare
				// name would not match namespaced elements.
				nsMgr.AddNamespace("def", schemaNamespace);
			}
			else
			{
				// With no schema namespace the caller gets null and must query without prefixes.
				nsMgr = null;
			}
			
			return doc;
		}
		/// <summary>
		/// Load xml file from an embedded resource in a containing assembly.
        /// </summary>
		/// <param name="xmlContainingAssembly">Assembly containing the Xml file.</param>
		/// <param name="xmlFilename">Filename including full path relative to app root namespace.</param>  
		/// <param name="xsdContainingAssembly">Assembly containing the schema file.</param>
		/// <param name="schemaFilename">Schema Filename including full path relative 
		/// to app root namespace.</param>        
		/// <param name="schemaNamespace">Name space used in schema if not null - returned via nsMgr</param>        
		/// <param name="nsMgr"></param>
		/// <returns>loaded document</returns>
        public static XDocument LoadXmlFile(Assembly xmlContainingAssembly, string xmlFilename, Assembly xsdContainingAssembly, string schemaFilename, string schemaNamespace, out XNamespace nsMgr)
        {
            // Load resource
            XDocument doc = new XDocument(); // Create the XmlDocument.
            // The same resolver and schema rules apply as in the XmlDocument overload, except that
            // schema locations are not blanked here.
            using (Stream xmlStrm = ResourceLoader.GetResource(xmlContainingAssembly, xmlFilename))
            using (XmlTextReader reader = new XmlTextReader(xmlStrm))
            {
                reader.XmlResolver = null;
                // Optionally load schema and set up namespace manager
                if (schemaFilename != null)
                {
                    using (Stream schemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, schemaFilename))
                    {
                        // Set up reader with schema
                        XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
                        XmlSchema xmlSchema = XmlSchema.Read(schemaStrm, null);
                        // handle any referenced schemas, for some reason XML infrastructure wires in
                        // embedded resources
                        foreach (XmlSchemaObject obj in xmlSchema.Includes)
                        {
                            if (obj is XmlSchemaImport)
                            {
                                // Only the file name of the import location is used to find the
                                // resource in the schema assembly.
                                using (Stream importedSchemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, Path.GetFileName((obj as XmlSchemaImport).SchemaLocation)))
                                {
                                    if (importedSchemaStrm == null)
                                        throw new NullReferenceException("Unable to load imported schema");
                                    // The imported schema goes straight into the set, so Compile
                                    // can see the namespace without following the location.
                                    xmlSchemaSet.Add(XmlSchema.Read(importedSchemaStrm, null));
                                }
                            }
                            else if (obj is XmlSchemaInclude)
                            {
                                using (Stream includedSchemaStrm = ResourceLoader.GetResource(xsdContainingAssembly, Path.GetFileName((obj as XmlSchemaInclude).SchemaLocation)))
                                {
                                    if (includedSchemaStrm == null)
                                        throw new NullReferenceException("Unable to load included schema");
                                    // Included schemas are added to the set directly, alongside
                                    // the main schema.
                                    xmlSchemaSet.Add(XmlSchema.Read(includedSchemaStrm, null));
                                }
                            }
                        }

                        xmlSchemaSet.Add(xmlSchema);

                        // Compile brings together the main schema and its dependencies before the
                        // reader uses them, so unresolved types or conflicts show up here rather
                        // than partway through loading.
                        xmlSchemaSet.Compile();

                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.ValidationType = ValidationType.Schema;
                        settings.Schemas.Add(xmlSchemaSet);
                        // No validation handler is set, so the first validation error is thrown
                        // out of XDocument.Load.
                        doc = XDocument.Load(XmlReader.Create(reader, settings));
                    }
                }
                else
                {
                    // Load
                    doc = XDocument.Load(reader);
                }
            }

            // Setup namespace manager
            if (schemaNamespace != null)
            {
                // An XNamespace is built implicitly from the string. Elements are then found as ns
                // + "Name", for example doc.Root.Elements(ns + "Response").
                nsMgr = schemaNamespace;
            }
            else
            {
                nsMgr = null;
            }

            return doc;
        }
		/// <summary>
		/// Convenience method to make an xpath snippet that is insensitive to the case of the
		/// xmlItemName.  Use the return value in and xpath statement.  In the example below, "{0}" 
		/// is the return value.  In the format returned by XmlXPathCaseInsensitiveMatch, "{0}" is replaced with "{1}"
		/// Example: xpath: "/Measure" 
		/// would become: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='{0}']";
		///    where: fomatted to: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='translate("Measure","abcdefghijklmnopqrstuvwxyz","ABCDEFGHIJKLMNOPQRSTUVWXYZ")']
		/// </summary>
		/// <param name="xmlItemName">Item node name for which to match, ignoring case, in an xpath statement</param>
		/// <param name="formatIndex">place to format the result</param>
		/// <returns>Formatted string to use in xpath.  Replace {formatIndex} with valid item name</returns>
		public static string XmlXPathCaseInsensitiveMatch(string xmlItemName, int formatIndex)
		{
			// The item is upper-cased by translate on both sides. The "{{{1}}}" escapes leave a
			// literal placeholder in the result: index 0 gives translate("{0}",...), which the
			// caller fills in with a later String.Format. Only ASCII letters are folded.
			return String.Format(CultureInfo.InvariantCulture, 
				@"translate({0},""abcdefghijklmnopqrstuvwxyz"",""ABCDEFGHIJKLMNOPQRSTUVWXYZ"")=translate(""{{{1}}}"",""abcdefghijklmnopqrstuvwxyz"",""ABCDEFGHIJKLMNOPQRSTUVWXYZ"")", 
				xmlItemName, 
				formatIndex);
		}
		/// <summary>
		/// Convenience method to make an xpath snippet that is insensitive to the case of the
		/// xmlItemName.  Use the return value in and xpath statement.  In the example below, "{0}" 
		/// is the return value.  
		/// Example: xpath: "/Measure" 
		/// would become: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='{0}']";
		///    where: fomatted to: "/*[translate(name(..),"ABCDEFGHIJKLMNOPQRSTUVWXYZ","abcdefghijklmnopqrstuvwxyz")='translate("Measure","abcdefghijklmnopqrstuvwxyz","ABCDEFGHIJKLMNOPQRSTUVWXYZ")']
		/// </summary>
		/// <param name="xmlItemName">Item node name for which to match, ignoring case, in an xpath statement</param>
		/// <param name="value">value to use in comparison</param>
		/// <returns>Formatted string to use in xpath.  Replace {formatIndex} with valid item name</returns>
		public static string XmlXPathCaseInsensitiveMatch(string xmlItemName, string value)
		{
			// The value is inserted into double quotes as it stands, so a value that contains a
			// double quote breaks the XPath expression. Only the letters A to Z are folded.
			return String.Format(CultureInfo.InvariantCulture, 
				@"translate({0},""abcdefghijklmnopqrstuvwxyz"",""ABCDEFGHIJKLMNOPQRSTUVWXYZ"")=translate(""{1}"",""abcdefghijklmnopqrstuvwxyz"",""ABCDEFGHIJKLMNOPQRSTUVWXYZ"")", 
				xmlItemName, 
				value);
		}
	}
}
