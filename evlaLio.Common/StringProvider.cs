/*
 * Looks up an Android string resource by its name. When no resource has that name, the name itself
 * is returned; for example, GetString("ApplicationName") falls back to "ApplicationName".
 */
using Android.App;

namespace evlaLio.Common
{
    public static class StringProvider
    {
        public static string GetString(string key)
        {
            var id = Application.Context.Resources.GetIdentifier(key, "string", Application.Context.PackageName);
            if (id == 0)
            {
                return key;
            }

            var value = Application.Context.Resources.GetString(id);
            return value;
        }
    }
}
