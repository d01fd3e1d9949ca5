/*
 * Holds one process-wide, mutable string-to-string settings dictionary shared by all callers.
 */
using System.Collections.Generic;

namespace Zenrovio.Framework
{
    public static class ConfigurationManager
    {
        public static Dictionary<string, string> AppSettings = new Dictionary<string, string>();
    }
}
