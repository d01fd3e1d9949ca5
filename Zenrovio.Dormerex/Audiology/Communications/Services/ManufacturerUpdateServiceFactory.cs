using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Services
{
    /// <summary>
    /// Creates the manufacturer update service through reflection, from a library file or from a
    /// fallback assembly.
    /// </summary>
    public class ManufacturerUpdateServiceFactory
    {
        /// <summary>
        /// Never assigned in this class, so the early return below never happens and a new instance
        /// is created on every call.
        /// </summary>
        static IManufacturerUpdateService _mfrUpdateService;

        public static IManufacturerUpdateService GetManufacturerUpdateService()
        {
            if (null != _mfrUpdateService)
            {
                return _mfrUpdateService;
            }

            string dllPath = "Zenrovio.Hia.Audiology.CommunicationsBase.Hia.dll";
            string dllClass = "Zenrovio.Hia.Audiology.CommunicationsBase.Hia.ManufacturerUpdateService";

            // Get location of the file
            var path = SDKAppSettings.ConfigPath;
            // The path is joined with a backslash, so a relative file name is used when no config
            // path is set.
            if (path != null && path != String.Empty)
            {
                dllPath = SDKAppSettings.ConfigPath + @"\" + dllPath;
            }

            Assembly assembly;

            // newer builds using the config loader/resolver service store hia dlls in the same directory, so we use the fallback assembly from the config loader instead of trying to locate it
            if (!System.IO.File.Exists(dllPath) && LateBoundConfigLoader.FallbackAssembly != null)
            {
                assembly = LateBoundConfigLoader.FallbackAssembly;
            }
            else
            {
                assembly = Assembly.LoadFrom(dllPath);
            }

            // The type name is matched ignoring case. If the type is not found, CreateInstance
            // returns null, and that null is returned.
            return (IManufacturerUpdateService)assembly.CreateInstance(dllClass, true, BindingFlags.CreateInstance, null, null, null, null);
        }
    }
}
