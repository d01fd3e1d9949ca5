/*
 * Turns the name of an engineering data interface into the full type name of the SQLite class that
 * serves it, by looking it up in a fixed table; a name missing from the table throws
 * ArgumentException instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Framework.Data;

namespace Zenrovio.Dormerex.Engineering.Data.SQLite
{
    /// <summary>
    /// Maps an engineering data interface name to the SQLite class that serves it.
    /// </summary>
    public class SQLiteClassNameResolver : IClassNameResolver
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively, because the dictionary uses the default
        /// string comparer.
        /// </summary>
        private static readonly Dictionary<string, Type> s_classes = new Dictionary<string, Type>
        {
            { "IEngineeringBuilderData", typeof(SQLiteEngineeringBuilderData) },
            { "IEngineeringDataServices", typeof(SQLiteEngineeringDataServicesData) },
            { "IEngineeringFirmwareData", typeof(SQLiteEngineeringFirmwareData) },
            { "IEngineeringParameters", typeof(SQLiteEngineeringParametersData) },
            { "IModelFactoryData", typeof(SQLiteModelFactoryData) },
            { "IVoiceData", typeof(SQLiteVoiceData) },
        };

        public string Resolve(string interfaceName)
        {
            Type dataClass;
            if (!s_classes.TryGetValue(interfaceName, out dataClass))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "No engineering data class serves the interface '{0}'.", interfaceName), "interfaceName");
            }

            // FullName is the namespace-qualified type name and carries no assembly name.
            return dataClass.FullName;
        }
    }
}
