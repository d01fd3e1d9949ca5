using System;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Chooses between the extended FirmwareData and the standard FirmwareDefinition, and routes
    /// definition changes to whichever one the instance is.
    /// </summary>
    public static class FirmwareDataBuilder
    {
        /// <summary>
        /// Creates an instance of the firmware data based upon the application type and firmware configuration.
        /// </summary>
        /// <param name="applicationType"></param>
        /// <param name="firmwareConfig"></param>
        /// <param name="firmwareDefinitionType"></param>
        /// <returns>IFirmwareData instance</returns>
        public static IFirmwareData CreateFirmwareData(ConsumerApplicationType applicationType, FirmwareConfig firmwareConfig, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Standard)
        {
            // Only Extended builds a FirmwareData; every other value falls through to the standard
            // definition builder.
            if (firmwareDefinitionType == FirmwareDefinitionType.Extended)
                return new FirmwareData(firmwareConfig);

            //Assume standard firmware
            return FirmwareDefinitionBuilder.CreateFirmwareDefinition(applicationType,firmwareConfig);
        }

        /// <summary>
        /// Sets an appended firmware definition file (e.g. "FirmwareDefinition_HK_Appended.cs") for the supplied firmware data
        ///  which allows write access to private parameters.
        /// </summary>
        /// <param name="fwData">Firmware data to set write access enabled on.</param>
        public static void EnablePrivateParameters(IFirmwareData fwData)
        {
            if (fwData == null) 
                throw new NullReferenceException("FirmwareDataBuilder.EnablePrivateParameters: fwData is null");

            // FirmwareDefinition instances go through their own builder; anything else is assumed
            // to be a FirmwareData and would throw on the null cast if not.
            if (fwData as FirmwareDefinition != null)
            {
                FirmwareDefinitionBuilder.EnablePrivateParameters(fwData as FirmwareDefinition);
                return;
            }

            (fwData as FirmwareData).AppendToFirmwareDefinition(fwData.FirmwareSpecification.FirmwareConfigFileEntry.ParameterPrivateDefinitionFile);
            // The wireless definition set is optional and appended only when the config file entry
            // names one.
            if (fwData.FirmwareSpecification.FirmwareConfigFileEntry.WirelessParameterDefinitionFile != null)
                (fwData as FirmwareData).AppendToFirmwareDefinition(fwData.FirmwareSpecification.FirmwareConfigFileEntry.WirelessParameterDefinitionFile);
        }

        /// <summary>
        /// Sets an appended firmware definition file (e.g. "FirmwareDefinition_Monitor.cs") for the
        /// supplied firmware data which reveals monitor parameters.
        /// </summary>
        /// <param name="fwData">Firmware data to reveal access on.</param>
        public static void EnableMonitorParameters(IFirmwareData fwData)
        {
            if (fwData == null)
                throw new NullReferenceException("FirmwareDataBuilder.EnableMonitorParameters: fwData is null");

            if (fwData as FirmwareDefinition != null)
            {
                FirmwareDefinitionBuilder.EnableMonitorParameters(fwData as FirmwareDefinition);
                return;
            }

            (fwData as FirmwareData).AppendToFirmwareDefinition(fwData.FirmwareSpecification.FirmwareConfigFileEntry.MonitorDefinitions);
        }

        public static void AppendToFirmwareDefinition(IFirmwareData fwData, string fileName,string path=null)
        {
            if (fwData == null)
                throw new NullReferenceException("FirmwareDataBuilder.AppendToFirmwareDefinition: fwData is null");
            if (String.IsNullOrEmpty(fileName))
                throw new NullReferenceException("FirmwareDataBuilder.AppendToFirmwareDefinition: fileName is empty");
            
            if (fwData as FirmwareDefinition != null)
            {
                // The standard path needs a full file path, so an empty path falls back to the SDK
                // config folder; the FirmwareData path passes the path through unchanged.
                if (String.IsNullOrEmpty(path))
                    path = SDKAppSettings.EngineeringSDKConfigPath();
                FirmwareDefinitionBuilder.AppendToFirmwareDefinition(System.IO.Path.Combine(path,fileName), fwData as FirmwareDefinition);
            }
            else
                (fwData as FirmwareData).AppendToFirmwareDefinition(fileName,path);
        }

        public static void RemoveFromFirmwareDefinition(IFirmwareData fwData,string fileName)
        {
            // Quietly does nothing for null or standard definitions, since only FirmwareData keeps
            // a removable mask.
            if (fwData == null || fwData as FirmwareDefinition != null)
                return;

            (fwData as FirmwareData).RemoveFirmwareDefinition(fileName);
        }
    }
}
