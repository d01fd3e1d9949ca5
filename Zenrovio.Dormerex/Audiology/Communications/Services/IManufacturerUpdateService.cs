using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Services
{
    /// <summary>
    /// Defines a service to access product information.  Allows a consumer to update its own
    /// description of a product, based on a product line.
    /// </summary>
    public interface IManufacturerUpdateService : IDisposable
    {
        /// <summary>
        /// Will indicate to the consumer if the product line exists in our own representation.  This
        /// can be useful for connection to a NOAHLink where the information may not be known from
        /// the instrument's product line identification encoding.
        /// </summary>        
        bool IsProductLineBlank(int productLineID);

        /// <summary>
        /// Search the product catalog for valid entries, and send back a good MfgProductLineID
        /// </summary>
        int GetProductLineIdFromProductCatalog(LookupDataForProductLineID lookupData);

        /// <summary>
        /// Will indicate to the consumer if the product line ID (from the Getcode value from the instrment
        /// is valid by being between 3000-9000.
        /// </summary>   
        bool IsProductLineIDValid(int productLineID);

        /// <summary>
        /// Checks to see if the product line has ever been assigned to a consumer.  If the RIC module does not
        /// have data for the productLineID then the entry does not exist.
        /// </summary>
        bool DoesProductLineDataExist(int productLineID);

        /// <summary>
        /// Determines if we are to override the manufacturer change operation
        /// </summary>
        bool OverrideChangeManufacturer { get; }

        /// <summary>
        /// Gets the name of our override file, if required
        /// </summary>
        string OverrideFileName { get; }
    }
}
