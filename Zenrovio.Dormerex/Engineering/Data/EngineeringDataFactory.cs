using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// An exception class for exceptions that occur in the EngineeringDataFactory class.
    /// </summary>
    /// 
    /// <remarks>
    /// *Requirements: GenericDataClasses.DataFactory-017
    /// </remarks>
    [Serializable]
    public class EngineeringDataFactoryException : EngineeringException
    {
        #region Section: Constructors & Destructors

        /// <summary>
        /// Initializes a new instance of the
        /// Zenrovio.Hia.Engineering.Data.EngineeringDataFactoryException class.
        /// </summary>
        public EngineeringDataFactoryException() : base() { }

        /// <summary>
        /// Initializes a new instance of the
        /// Zenrovio.Hia.Engineering.Data.EngineeringDataFactoryException class.
        /// </summary>
        /// <param name="ExceptionText">
        /// A message describing the exception that occurred.
        /// </param>
        public EngineeringDataFactoryException(string ExceptionText) : base(ExceptionText) {}

        /// <summary>
        /// Initializes a new instance of the
        /// Zenrovio.Hia.Engineering.Data.EngineeringDataFactoryException class.
        /// </summary>
        /// <param name="ExceptionText">
        /// A message describing the exception that occurred.
        /// </param>
        /// <param name="InnerException">
        /// An exception that caused this exception to be thrown.
        /// </param>
        public EngineeringDataFactoryException(string ExceptionText, Exception InnerException) : base(ExceptionText, InnerException) {}

        /// <summary>
        /// Initializes a new instance of the
        /// Zenrovio.Hia.Engineering.Data.EngineeringDataFactoryException class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected EngineeringDataFactoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion Section: Constructors & Destructors
    }

	/// <summary>
	/// Instantiates a data class from textual names.
	/// </summary>
	///
	/// <remarks>
	/// *Requirements: GenericDataClasses.DataFactory-001
    /// </remarks>
    public class EngineeringDataFactory
    {
        #region Section: Constructors & Destructors

        /// <summary>
        /// Initializes a new instance of the
        /// Zenrovio.Hia.Engineering.Data.EngineeringDataFactory class.
        /// </summary>
        public EngineeringDataFactory()
        {
        }

        #endregion Section: Constructors & Destructors

        #region Section: Public Methods

        /// <summary>
        /// Creates an instance of a class to deal with a given interface.
        /// </summary>
        /// <param name="interfaceName">
        /// A textual name of the interface.
        /// </param>
        /// <returns>
        /// An instance of a class that supports the requested interface.
        /// </returns>
        public object Create(string interfaceName)
        {
            // Every call goes through the shared singleton, so the first call also loads the
            // provider assembly and may throw EngineeringDataFactoryException.
            return Zenrovio.Dormerex.Engineering.Data.ProductCatalogDatabaseAccessEngineering.Instance.CreateClass(interfaceName);
        }
        #endregion
    }
}
