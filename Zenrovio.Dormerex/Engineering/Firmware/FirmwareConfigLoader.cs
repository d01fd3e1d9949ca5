using System;
using System.IO;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Finds the firmware definition files named by firmware configurations. They sit in the
    /// engineering SDK configuration folder unless a full path is given.
    /// </summary>
    public static class FirmwareConfigLoader
    {
        /// <summary>
        /// Name of the file listing the firmware configurations and their definition files.
        /// </summary>
        public const string FirmwareConfigurationsFile = "FirmwareConfigurations.xml";

        public static string GetFWDefFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || Path.IsPathRooted(fileName))
                return fileName;
            return Path.Combine(SDKAppSettings.EngineeringSDKConfigPath(), fileName);
        }
    }
}
