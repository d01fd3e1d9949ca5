using System;
using System.IO;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Builds standard firmware definitions and switches their further definition files on.
    /// </summary>
    public static class FirmwareDefinitionBuilder
    {
        public static FirmwareDefinition CreateFirmwareDefinition(ConsumerApplicationType applicationType, FirmwareConfig firmwareConfig)
        {
            return new FirmwareDefinition(firmwareConfig);
        }

        /// <summary>
        /// Switches on the private (and, where the configuration has one, the wireless)
        /// parameter definitions, which makes private parameters writable.
        /// </summary>
        public static void EnablePrivateParameters(FirmwareDefinition firmwareDefinition)
        {
            if (firmwareDefinition == null)
                throw new NullReferenceException("FirmwareDefinitionBuilder.EnablePrivateParameters: firmwareDefinition is null");

            Specification.FirmwareConfigFileEntry entry = firmwareDefinition.FirmwareSpecification.FirmwareConfigFileEntry;
            firmwareDefinition.AppendToFirmwareDefinition(entry.ParameterPrivateDefinitionFile, null);
            if (entry.WirelessParameterDefinitionFile != null)
                firmwareDefinition.AppendToFirmwareDefinition(entry.WirelessParameterDefinitionFile, null);
        }

        /// <summary>
        /// Switches on the monitor parameter definitions.
        /// </summary>
        public static void EnableMonitorParameters(FirmwareDefinition firmwareDefinition)
        {
            if (firmwareDefinition == null)
                throw new NullReferenceException("FirmwareDefinitionBuilder.EnableMonitorParameters: firmwareDefinition is null");

            firmwareDefinition.AppendToFirmwareDefinition(firmwareDefinition.FirmwareSpecification.FirmwareConfigFileEntry.MonitorDefinitions, null);
        }

        /// <summary>
        /// Switches on the definition file at the given full path.
        /// </summary>
        public static void AppendToFirmwareDefinition(string filePath, FirmwareDefinition firmwareDefinition)
        {
            if (firmwareDefinition == null)
                throw new NullReferenceException("FirmwareDefinitionBuilder.AppendToFirmwareDefinition: firmwareDefinition is null");

            if (!firmwareDefinition.AppendToFirmwareDefinition(Path.GetFileName(filePath), Path.GetDirectoryName(filePath)))
                throw new FirmwareDefinitionException("Firmware definition file not found: " + filePath, firmwareDefinition.FirmwareConfig);
        }
    }
}
