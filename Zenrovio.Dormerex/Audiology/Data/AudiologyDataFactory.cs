/*
 * Thin factory that passes each interface name to the ProductCatalogDatabaseAccess singleton,
 * whose first use loads the data access assembly.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public class AudiologyDataFactory
    {
        public AudiologyDataFactory()
        {

        }
        public string ConfigPath
        {
            get { return string.Empty; }
        }

        public Object Create(string interfaceName)
        {
            return ProductCatalogDatabaseAccess.Instance.CreateClass(interfaceName);
        }

    }
}
