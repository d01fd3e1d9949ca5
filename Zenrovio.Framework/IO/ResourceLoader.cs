using System;
using System.IO;
using System.Reflection;

namespace Zenrovio.Framework.IO
{
    /// <summary>
    /// Opens embedded resources by a name relative to the assembly's root namespace.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// Returns the stream of the embedded resource whose full name is the given name or ends
        /// with "." and the given name (case ignored); null when the assembly has none.
        /// </summary>
        public static Stream GetResource(Assembly assembly, string resourceName)
        {
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
                return stream;

            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith("." + resourceName, StringComparison.OrdinalIgnoreCase))
                    return assembly.GetManifestResourceStream(name);
            }
            return null;
        }
    }
}
