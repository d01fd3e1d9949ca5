using System;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// Hands out the logger for a type; the logger is named after the type's full name.
    /// </summary>
    public static class BasicLogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new BasicLog(type.FullName);
        }
    }
}
