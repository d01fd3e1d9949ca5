/*
 * Copies a .NET string dictionary into a JavaDictionary for Android-side calls such as Flurry
 * logging.
 */
using System.Collections.Generic;
using Android.Runtime;

namespace evlaLio.Common
{
    public static class DictionaryMapper
    {
        public static JavaDictionary<string, string> ToPlatformDictionary(Dictionary<string, string> data)
        {
            var result = new JavaDictionary<string, string>();
            // Null or empty input yields a new empty dictionary, so callers never receive null.
            if (data == null || data.Count == 0)
            {
                return result;
            }
            foreach (var key in data.Keys)
            {
                result.Add(key, data[key]);
            }
            return result;
        }
    }
}
