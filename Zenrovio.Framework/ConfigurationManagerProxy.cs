/*
 * Every configuration lookup returns null, and AllKeys returns a one-element array holding null.
 */
namespace Zenrovio.Framework
{
    public static class ConfigurationManagerProxy
    {
        public static string GetConfigurationValue(string key)
        {
            return null;
        }

        public static string[] AllKeys
        {
            get
            {
                return new string[1];
            }
        }
    }
}
