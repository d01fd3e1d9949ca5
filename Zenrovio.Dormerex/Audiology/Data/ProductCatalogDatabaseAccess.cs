/*
 * Lazily builds one shared object that creates data-access classes by interface name. On first
 * use, Instance reads a provider string made of a type name and an assembly name, loads that
 * assembly and instantiates the named IClassNameResolver. It stores the resolver with the assembly
 * and an additional data string. CreateClass asks the resolver for a concrete class name, creates
 * it from the stored assembly and calls its Initialize with that data. RecreateSingletonInstance
 * drops the shared object, so the next access repeats the setup.
 */
using System;
using System.Reflection;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public class ProductCatalogDatabaseAccess
    {
        private const string DefaultConfig = "Zenrovio.Dormerex.Audiology.Data.SQLite.SQLiteClassNameResolver,Zenrovio.Dormerex";
        /// <summary>
        /// Instance stores this string as is, {0} placeholder included, and CreateClass passes it
        /// unchanged to each Initialize call.
        /// </summary>
        private const string DefaultAdditionalData = "Data Source={0}ProductCatalogCache_Audiology.db;Version=3;Read Only=True;FailIfMissing=True;";

        private const string ConfigFilename = "HiaDataAccess.config";

        /// <summary>
        /// Volatile, so a thread reading outside the lock sees either null or a fully built
        /// instance.
        /// </summary>
        private static volatile ProductCatalogDatabaseAccess _instance = null;

        private static object _lockObject = new object();

        private Assembly _dataAccessAssembly;

        private IClassNameResolver _classNameResolver;

        private string _configValue = string.Empty;

        private ProductCatalogDatabaseAccess() { }

        public static ProductCatalogDatabaseAccess Instance
        {
            get
            {
                // Double-checked locking: the unlocked check keeps the usual path free of the
                // lock. The second check inside the lock stops a thread that waited from building
                // a second instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance != null)
                        {
                            return _instance;
                        }
                        try
                        {
                            string value = String.Empty;
                            Assembly loadedDataAssembly = null;
                            IClassNameResolver resolver = null;

							ConfigData configData = new ConfigData();
							configData.Load();

							value = configData.Provider;

                            // Exactly one comma is required. The default splits into the resolver
                            // type name and the assembly name "Zenrovio.Dormerex"; any other count
                            // is rejected.
                            string[] values = value.Split(',');
                            if (values.Length != 2)
                            {
                                throw new ArgumentException("The string value specifying Product Catalog database parameters was invalid.");
                            }
                            loadedDataAssembly = LoadDataAccessAssembly(values[1]);
                            if (loadedDataAssembly == null)
                            {
                                throw new AudiologyDataAccessException("Could not load the Product Catalog data access assembly.");
                            }
                            // CreateInstance returns null when the type is not found, and null
                            // then fails the IClassNameResolver check below.
                            object o = loadedDataAssembly.CreateInstance(values[0]);
                            if (o is IClassNameResolver)
                            {
                                resolver = o as IClassNameResolver;
                            }
                            else
                            {
                                throw new AudiologyDataAccessException("Unable to create the instance of the class name resolver object for Product Catalog data access.");
                            }

                            // The instance is filled completely before it is published to
                            // _instance, so readers never see it half set up.
                            ProductCatalogDatabaseAccess newInstance = new ProductCatalogDatabaseAccess();
                            newInstance.ConfigValue = value;
                            newInstance.DataAccessAssembly = loadedDataAssembly;
                            newInstance.ClassNameResolver = resolver;
							newInstance.AdditionalData = configData.AdditionalData;
                            _instance = newInstance;
                        }
						catch (Exception e)
                        {
                            // Every failure, including the data access exceptions thrown above, is
                            // wrapped here. _instance stays null, so the next access tries again.
                            throw new AudiologyDataFactoryException(String.Format(CultureInfo.CurrentCulture, "Audiology DataFactory error creating Data Object:  {0}", e.Message), e);
						}
                    }
                }
                return _instance;
            }//get
        }//Instance

        /// <summary>
        /// Calling this method will set to null the instance of this singleton class, causing
        /// a new instance of the class to be created on the next call of the Instance method.
        /// This may cause the DataFactory to read the Data Access configuration settings again.
        /// </summary>
        public static void RecreateSingletonInstance()
        {
            lock (_lockObject)
            {
                // References already obtained keep working. Because ConfigData.Load assigns fixed
                // defaults, the rebuilt instance gets the same settings.
                _instance = null;
            }//lock
        }//RecreateSingletonInstance

        public string ConfigValue
        {
            get { return _configValue; }
            private set { _configValue = value; }
        }//ConfigValue

        /// <summary>
        /// Unlike the other properties, this has a public setter; a new value applies to objects
        /// created by later CreateClass calls.
        /// </summary>
        public string AdditionalData { get; set; }

        public Assembly DataAccessAssembly
        {
            get { return _dataAccessAssembly; }
            private set { _dataAccessAssembly = value; }
        }//DataAccessAssembly

        public IClassNameResolver ClassNameResolver
        {
            get { return _classNameResolver; }
            private set { _classNameResolver = value; }
        }//ClassNameResolver

        /// <summary>
        /// Throws AudiologyDataFactoryException when resolution or creation throws, when Initialize
        /// throws, or when the object lacks the interface below. The last case includes a resolved
        /// type that is not found, because CreateInstance then returns null.
        /// </summary>
        public Object CreateClass(string interfaceName)
        {
            Object oReturnObject = null;
            Zenrovio.Framework.Data.IGenericData uiGenericData = null;

            try
            {
                string resolvedName = ClassNameResolver.Resolve(interfaceName);
                oReturnObject = DataAccessAssembly.CreateInstance(resolvedName);

                // The check is against Zenrovio.Framework.Data.IGenericData, not this namespace's
                // interface of the same name.
                if (oReturnObject is Zenrovio.Framework.Data.IGenericData)
                {
                    uiGenericData = oReturnObject as Zenrovio.Framework.Data.IGenericData;
                }
                else
                {
                    throw new AudiologyDataFactoryException(String.Format(CultureInfo.CurrentCulture, "Audiology DataFactory successfully created instance of class '{0}' in assembly '{1}' but it does not support the IGenericData interface.", resolvedName, _dataAccessAssembly.FullName));
                }
                try
                {
                    uiGenericData.Initialize(AdditionalData);
                }
                catch (Exception e1)
                {
                    throw new AudiologyDataFactoryException(String.Format(CultureInfo.CurrentCulture, "Audiology DataFactory successfully created instance of class '{0}' in assembly '{1}' but the Initialize method failed with the following error:\r\n{2}.", resolvedName, _dataAccessAssembly.FullName, e1.Message), e1);
                }
            }
            catch (Exception e)
            {
                // Factory exceptions raised above are rethrown unchanged so they are not wrapped
                // twice; anything else is wrapped once.
                if (e is AudiologyDataFactoryException)
                {
                    throw;
                }
                else
                {
                    throw new AudiologyDataFactoryException(String.Format(CultureInfo.CurrentCulture, "Audiology DataFactory error creating Data Object:  {0}", e.Message), e);
                }
            }
            return oReturnObject;
        }//CreateClass

        /// <summary>
        /// Loads the data access assembly by its name.
        /// </summary>
        /// <param name="assemblyName">Assembly name to load.</param>
        /// <returns></returns>
        static Assembly LoadDataAccessAssembly(string assemblyName)
        {
            Assembly result = null;

            // Assembly.Load throws when the assembly cannot be found, and Instance wraps that
            // exception in its catch.
            result = Assembly.Load(assemblyName);

            return result;
        }

		/// <summary>
		/// Supplies the provider and additional data strings; Load assigns the outer class's fixed
		/// defaults.
		/// </summary>
		public class ConfigData
		{
			public String Provider { get; set; }
			public String AdditionalData { get; set; }

			public void Load()
			{
				this.Provider = DefaultConfig;
                this.AdditionalData = DefaultAdditionalData;
			}
		}
    }//ProductCatalogDatabaseAccess
}
