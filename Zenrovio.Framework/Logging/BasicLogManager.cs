using System;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// Hands out loggers named after a type or a category.
    /// </summary>
    public static class BasicLogManager
    {
        public static IBasicLog GetLogger(Type type)
        {
            return new BasicLog(type.FullName);
        }

        public static IBasicLog GetLogger(string name)
        {
            return new BasicLog(name);
        }
    }
}
