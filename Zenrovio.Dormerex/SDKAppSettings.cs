using System;

namespace Zenrovio.Dormerex
{
    /// <summary>
    /// Where the SDK finds its settings and configuration files.
    /// </summary>
    public static class SDKAppSettings
    {
        /// <summary>
        /// The setting of that name from the application settings, or else from the configuration
        /// file; null when neither holds it.
        /// </summary>
        public static string GetAppSettingFromAnywhere(string key)
        {
            string value;
            if (Zenrovio.Framework.ConfigurationManager.AppSettings.TryGetValue(key, out value))
            {
                return value;
            }

            return Zenrovio.Framework.ConfigurationManagerProxy.GetConfigurationValue(key);
        }

        /// <summary>
        /// The folder holding the engineering SDK's configuration files: the folder the
        /// application's data files are copied to.
        /// </summary>
        public static string EngineeringSDKConfigPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// The folder holding the audiology SDK's configuration and data files (the curve data
        /// tables): the folder the application's data files are copied to.
        /// </summary>
        public static string ConfigPath
        {
            get { return EngineeringSDKConfigPath(); }
        }

        /// <summary>
        /// A folder whose configuration files are used in place of those in ConfigPath: the
        /// "ConfigurationOverridePath" application setting, empty when it is not set.
        /// </summary>
        public static string ConfigurationOverridePath
        {
            get
            {
                string value;
                return Zenrovio.Framework.ConfigurationManager.AppSettings.TryGetValue("ConfigurationOverridePath", out value) ? value : string.Empty;
            }
        }

        /// <summary>
        /// Whether CROS/BiCROS systems may be fitted: the "AllowCrosBiCros" application setting,
        /// false when it is not set.
        /// </summary>
        public static bool AllowCrosBiCros
        {
            get { return GetAppSettingBool("AllowCrosBiCros") ?? false; }
        }

        /// <summary>
        /// How often, in milliseconds, the communication agent polls the instruments: the
        /// "AudiologyCommunicationsPollingIntervalInMs" application setting, one second when it is
        /// not set.
        /// </summary>
        public static int AudiologyCommunicationsPollingIntervalInMs
        {
            get
            {
                int result;
                return int.TryParse(GetAppSettingFromAnywhere("AudiologyCommunicationsPollingIntervalInMs"), out result) ? result : 1000;
            }
        }

        /// <summary>
        /// The application setting of that name as a boolean; null when it is not set or is not
        /// true or false.
        /// </summary>
        public static bool? GetAppSettingBool(string key)
        {
            string value;
            bool result;
            if (Zenrovio.Framework.ConfigurationManager.AppSettings.TryGetValue(key, out value) && bool.TryParse(value, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Whether model curves are smoothed for display: the "AudiologyApplyModelDisplaySmoothing"
        /// application setting, true when it is not set.
        /// </summary>
        public static bool AudiologyApplyModelDisplaySmoothing
        {
            get { return GetAppSettingBool("AudiologyApplyModelDisplaySmoothing") ?? true; }
        }

        /// <summary>
        /// Whether the model modifications a product defines are applied to model curves: the
        /// "AudiologyApplyDefinedModelModifications" application setting, true when it is not set.
        /// </summary>
        public static bool AudiologyApplyDefinedModelModifications
        {
            get { return GetAppSettingBool("AudiologyApplyDefinedModelModifications") ?? true; }
        }

        /// <summary>
        /// The folder holding the data units (firmware update and post-processing files): the
        /// "DataUnits" folder under the engineering SDK's configuration folder.
        /// </summary>
        public static string GetProgramDataDataUnitsPath()
        {
            return System.IO.Path.Combine(EngineeringSDKConfigPath(), "DataUnits");
        }
    }
}
