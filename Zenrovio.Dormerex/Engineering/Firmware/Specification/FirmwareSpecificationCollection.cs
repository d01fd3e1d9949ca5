using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// Finds firmware configurations in the configurations file (FirmwareConfigLoader
    /// .FirmwareConfigurationsFile) and keeps one specification per configuration entry, shared
    /// by every firmware data built on it.
    /// </summary>
    public static class FirmwareSpecificationCollection
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, FirmwareSpecification> _specifications = new Dictionary<string, FirmwareSpecification>();

        /// <summary>
        /// The entry for the configuration, from the configurations file in the engineering SDK
        /// configuration folder; null when the file lists no such configuration.
        /// </summary>
        public static FirmwareConfigFileEntry LoadConfigFileEntry(FirmwareConfig firmwareConfig)
        {
            return LoadConfigFileEntry(firmwareConfig, FirmwareConfigLoader.GetFWDefFile(FirmwareConfigLoader.FirmwareConfigurationsFile));
        }

        /// <summary>
        /// Among the entries with the same five configuration numbers, the one with the
        /// configuration's FirmwareDatabaseVersion, or the highest version when that is -1.
        /// </summary>
        public static FirmwareConfigFileEntry LoadConfigFileEntry(FirmwareConfig firmwareConfig, string configurationsFile)
        {
            if (firmwareConfig == null || string.IsNullOrEmpty(configurationsFile) || !File.Exists(configurationsFile))
                return null;

            FirmwareConfigFileEntry found = null;
            foreach (XElement element in XDocument.Load(configurationsFile).Root.Elements("FirmwareConfig"))
            {
                FirmwareConfigFileEntry entry = FirmwareConfigFileEntry.FromElement(element);
                if (!firmwareConfig.Equals(entry))
                    continue;
                if (firmwareConfig.FirmwareDatabaseVersion != -1 && entry.FirmwareDatabaseVersion != firmwareConfig.FirmwareDatabaseVersion)
                    continue;
                if (found == null || entry.FirmwareDatabaseVersion > found.FirmwareDatabaseVersion)
                    found = entry;
            }
            return found;
        }

        /// <summary>
        /// The specification of the entry, loaded from its parameter definition file the first
        /// time it is asked for.
        /// </summary>
        public static IFirmwareSpecification GetFirmwareSpecification(FirmwareConfigFileEntry configFileEntry)
        {
            if (configFileEntry == null)
                throw new ArgumentNullException("configFileEntry");

            string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", configFileEntry.Serialize(),
                configFileEntry.FirmwareDatabaseVersion, configFileEntry.ParameterDefinitionFile);
            lock (_lock)
            {
                FirmwareSpecification specification;
                if (!_specifications.TryGetValue(key, out specification))
                {
                    specification = new FirmwareSpecification(configFileEntry);
                    _specifications.Add(key, specification);
                }
                return specification;
            }
        }
    }
}
