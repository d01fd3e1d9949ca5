using System;

namespace Zenrovio.Dormerex
{
    /// <summary>
    /// Where the SDK finds its settings and configuration files.
    /// </summary>
    public static class SDKAppSettings
    {
        /// <summary>
        /// The folder holding the engineering SDK's configuration files: the folder the
        /// application's data files are copied to.
        /// </summary>
        public static string EngineeringSDKConfigPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }
}
