/*
 * Supplies the application's display name to shared code through IAppInformation, read from
 * StringProvider.
 */
using evlaLio.Common;

namespace AndroidApp
{
    public class AppInformation : IAppInformation
    {
        public AppInformation()
        {
        }

        public string AppName()
        {
            return StringProvider.GetString("ApplicationName");
        }
    }
}
