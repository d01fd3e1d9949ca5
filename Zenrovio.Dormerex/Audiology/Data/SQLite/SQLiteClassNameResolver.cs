/*
 * Looks up an interface name in a fixed table of fifteen SQLite data classes and returns that
 * class's full type name. Every class in the table derives from its Sql counterpart and overrides
 * only the database factory, so all of them share the same SQLite setup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Framework.Data;

namespace Zenrovio.Dormerex.Audiology.Data.SQLite
{
    /// <summary>
    /// Maps an audiology data interface name to the SQLite class that serves it.
    /// </summary>
    public class SQLiteClassNameResolver : IClassNameResolver
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively, and a key need not match its class name,
        /// as ILassenInstrumentBuilderData shows.
        /// </summary>
        private static readonly Dictionary<string, Type> s_classes = new Dictionary<string, Type>
        {
            { "IAudiologyAdapterData", typeof(SQLiteAudiologyAdapterData) },
            { "IAudiologyCatalogItemData", typeof(SQLiteAudiologyCatalogItemData) },
            { "IAudiologyFirmwareData", typeof(SQLiteAudiologyFirmwareData) },
            { "IAudiologyGeneralData", typeof(SQLiteAudiologyGeneralData) },
            { "IAudiologyMemoryEnvironmentData", typeof(SQLiteAudiologyMemoryEnvironmentData) },
            { "IAudiologyNamingData", typeof(SQLiteAudiologyNamingData) },
            { "IAudiologyOptionSelectionData", typeof(SQLiteAudiologyOptionSelectionData) },
            { "IAudiologyParametersData", typeof(SQLiteAudiologyParametersData) },
            { "IAudiologyProductFamilyBrandConversion", typeof(SQLiteAudiologyProductFamilyBrandConversion) },
            { "IAudiologyTargetGenerationData", typeof(SQLiteTargetGenerationData) },
            { "IExpertAssistantData", typeof(SQLiteExpertAssistantData) },
            { "ILassenInstrumentBuilderData", typeof(SQLiteLassen1InstrumentBuilderData) },
            { "IProductSelectionData", typeof(SQLiteProductSelectionData) },
            { "IRecommendData", typeof(SQLiteRecommendData) },
            { "IRepairSelectionData", typeof(SQLiteRepairSelectionData) },
        };

        /// <summary>
        /// For example, IRecommendData resolves to
        /// Zenrovio.Dormerex.Audiology.Data.SQLite.SQLiteRecommendData.
        /// </summary>
        public string Resolve(string interfaceName)
        {
            Type dataClass;
            // A null name makes TryGetValue throw ArgumentNullException before this check is
            // reached.
            if (!s_classes.TryGetValue(interfaceName, out dataClass))
            {
                // An unknown or misspelled name fails here with an ArgumentException naming the
                // parameter, instead of returning null.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "No audiology data class serves the interface '{0}'.", interfaceName), "interfaceName");
            }

            // FullName includes the namespace but not the assembly.
            return dataClass.FullName;
        }
    }
}
