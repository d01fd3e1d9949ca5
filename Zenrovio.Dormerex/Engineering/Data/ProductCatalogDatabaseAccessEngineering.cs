using System;
using Zenrovio.Framework.Data;
using System.Reflection;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// This is a thread safe singleton class to handle instantiation of the database
    /// access managers.
    /// 
    /// It is NOT thread safe if called in the constructor of the objects
    /// that do the initialization on the database.
    /// </summary>
    public class ProductCatalogDatabaseAccessEngineering
    {
        /// <summary>
        /// Holds the provider settings. Load sets them from the built-in constants and does not
        /// read ConfigFilename.
        /// </summary>
        public class ConfigData
        {
            public string Provider { get; set; }
            public string AdditionalData { get; set; }

            public void Load()
            {
                Provider = DefaultConfig;
                AdditionalData = DefaultAdditionalData;
            }
       }
        /// <summary>
        /// Written as "resolver class,assembly name". The Instance getter splits it on the comma
        /// and needs exactly two parts.
        /// </summary>
        private const string DefaultConfig = "Zenrovio.Dormerex.Engineering.Data.SQLite.SQLiteClassNameResolver,Zenrovio.Dormerex";
        /// <summary>
        /// {0} is where the database folder goes. The connection opens read-only and fails if the
        /// file is missing.
        /// </summary>
        private const string DefaultAdditionalData = "Data Source={0}ProductCatalogCache_Engineering.db;Version=3;Read Only=True;FailIfMissing=True;";
        const string ConfigFilename = "HiaDataAccess.config";
        

        // this class will be a threadsafe singleton class since we want to have only one instance
        // of the database class (which may have database connections, etc.) running on this machine
        // for one session.
        private static volatile ProductCatalogDatabaseAccessEngineering _instance = null;


        // a lock object to control instantiation of the singleton instance object
        private static Object _lockObject = new Object();


        private string _configValue = String.Empty;
        private Assembly _dataAccessAssembly;
        private IClassNameResolver _classNameResolver;


        private ProductCatalogDatabaseAccessEngineering()
        {
        }

        /// <summary>
        /// Creates one instance of this class that is shared amongst all threads.
        /// </summary>
        /// <returns>An instance of the ProductCatalogDatabaseAccessEngineering class</returns>
        public static ProductCatalogDatabaseAccessEngineering Instance
        {
            get
            {
                // Checked outside the lock, so after creation reads take no lock. Two threads can
                // both pass this check, and the second one inside the lock builds a new instance
                // again.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        try
                        {
                            string strProvider;
                            Assembly daAssembly = null;
                            IClassNameResolver cnResolver = null;
                            var config = new ConfigData();

                            config.Load();
                            strProvider = config.Provider;

                            // split the provider string into two strings - the assembly path
                            // and the class type
                            string[] arrProvider = strProvider.Split(',');
                            // A comma inside the class or assembly part would make more than two
                            // pieces and be rejected here.
                            if (arrProvider.Length != 2)
                            {
                                throw new ArgumentException("The string value specifying Product Catalog database parameters was invalid.");
                            }

                            // attempt to load the assembly that corresponds to the provider string
                            daAssembly = LoadDataAccessAssembly(arrProvider[1]);

                            // if the above fails, exit
                            if (daAssembly == null)
                            {
                                throw new EngineeringDataFactoryException("Could not load the Product Catalog data access assembly.");
                            }

                            // create an instance of the class name resolver object 
                            Object obj = daAssembly.CreateInstance(arrProvider[0]);

                            // see if the object supports the IClassNameResolver interface.
                            if (obj is IClassNameResolver)
                            {
                                cnResolver = obj as IClassNameResolver;
                            }
                            else
                            {
                                // CreateInstance returns null for an unknown type name, and that
                                // ends up here too.
                                throw new EngineeringDataFactoryException("Unable to create the instance of the class name resolver object for Product Catalog data access.");
                            }

                            // create the singleton instance.
                            var newInstance = new ProductCatalogDatabaseAccessEngineering();
                            // The fields are set before _instance is assigned, so another thread
                            // that skips the lock sees only a fully set up instance.
                            newInstance.ConfigValue = strProvider;
                            newInstance.DataAccessAssembly = daAssembly;
                            newInstance.ClassNameResolver = cnResolver;
                            newInstance.AdditionalData = config.AdditionalData;
                            _instance = newInstance;
                        }
                        catch (Exception e_Generic)
                        {
                            // Every failure, including the factory's own exceptions, is wrapped
                            // once more, and the inner exception is kept.
                            throw new EngineeringDataFactoryException(
                                string.Format(CultureInfo.CurrentCulture,
                                "Engineering DataFactory error creating Data Object:  {0}",
                                e_Generic.Message), e_Generic);
                        }
                    }
                }

                // return the singleton instance.
                return _instance;
            }
        }

        
        /// <summary>
        /// Only clears the reference. The next Instance access reloads the assembly and resolver,
        /// while callers still holding the old instance keep using it.
        /// </summary>
        public static void RecreateSingletonInstance()
        {
            lock (_lockObject)
            {
                _instance = null;
            }
        }


        #region Class Properties

        /// <summary>
        /// Get/Set the Config String for the Provider.
        /// </summary>
        public string ConfigValue
        {
            get { return _configValue; }
            private set { _configValue = value; }
        }



        /// <summary>
        /// Get/Set the AdditionalData for the Provider.
        /// </summary>
        public string AdditionalData { get; set; }


        /// <summary>
        /// Gets the assembly that holds the data access code.
        /// </summary>
        public Assembly DataAccessAssembly
        {
            get { return _dataAccessAssembly; }
            private set { _dataAccessAssembly = value; }
        }


        /// <summary>
        /// Gets the class name resolver object for this data access object.
        /// </summary>
        public IClassNameResolver ClassNameResolver
        {
            get { return _classNameResolver; }
            private set { _classNameResolver = value; }
        }

        #endregion Class Properties


        #region Class Methods

        /// <summary>
        /// This method instantiates the class that will work with the data identified
        /// by the interfaceName parameter.
        /// <para/>
        /// Once the interface is instantiated, its Initialize method is called.
        /// </summary>
        /// <param name="interfaceName">
        /// A string identifying the data.
        /// </param>
        /// <returns>
        /// An object that inherits from System.Object and implements the necessary
        /// interface.
        /// </returns>
        /// <exception cref="EngineeringDataFactoryException">
        /// Thrown when an error occurs while attempting to create the object.
        /// </exception>
        public object CreateClass(string interfaceName)
        {
            // Each call creates a new object; nothing is cached per interface name.
            object oResult = null;
            IGenericData igd = null;

            try
            {
                // resolve the interface name into the class name
                string strClassName = this.ClassNameResolver.Resolve(interfaceName);

                // get an instance of the class
                oResult = this.DataAccessAssembly.CreateInstance(strClassName);

                // make sure that it supports the IGenericData interface.
                if (oResult is IGenericData)
                {
                    igd = oResult as IGenericData;
                }
                else
                {
                    throw new EngineeringDataFactoryException(
                       String.Format(
                       CultureInfo.CurrentCulture,
                       "Engineering DataFactory successfully created instance of class '{0}' in assembly '{1}' but it does not support the IGenericData interface.",
                       strClassName,
                       this.DataAccessAssembly.FullName));
                }


                // initialize it
                try
                {
                    // The same AdditionalData connection string is passed to every created object.
                    igd.Initialize(this.AdditionalData);
                }
                catch (Exception e)
                {
                    throw new EngineeringDataFactoryException(
                       String.Format(
                       CultureInfo.CurrentCulture,
                       "Engineering DataFactory successfully created instance of class '{0}' in assembly '{1}' but the Initialize method failed with the following error:\r\n{2}.",
                       strClassName,
                       this.DataAccessAssembly.FullName,
                       e.Message),
                        e);
                }

            }
            catch (Exception e)
            {
                // Rethrown as is, so the messages built above are not wrapped a second time.
                if (e is EngineeringDataFactoryException)
                {
                    throw;
                }

                throw new EngineeringDataFactoryException(
                    String.Format(
                    CultureInfo.CurrentCulture,
                    "Engineering DataFactory error creating Data Object: {0}",
                    e.Message),
                    e);
            }

            // and return the instantiated object.
            return oResult;

        }

        #endregion Class Methods


        #region Private Methods
        /// <summary>
        /// Attempts to load the assembly that will contain the Product Catalog database access
        /// code...
        /// </summary>
        /// <param name="assemblyName">
        /// The name of the assembly to load.
        /// </param>
        /// <returns>An instance of the loaded assembly.</returns>
        private static Assembly LoadDataAccessAssembly(string assemblyName)
        {
            // Throws rather than returning null when the assembly is missing, so that failure
            // reaches the outer catch and not the null check.
            return System.Reflection.Assembly.Load(assemblyName);
        }

        #endregion Private Methods
    }
}
